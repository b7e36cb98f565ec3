/*
 * Contract for the motors window, listing actuators with one selected. It raises ReplaceMotor and
 * DeleteMotor, and ConfirmDelete asks about deleting the given actuator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using BuCoClient.EventHandlers;
using BuCoClient.ViewModel;
using ZalnoTo;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Interfaces {
    public interface IMotorsView : IView {
        IEnumerable<Actuator> Motors { get; set; }
        Actuator SelectedMotor { get; set; }
        IBuCoController Controller { get; set; }

        event EventHandler ReplaceMotor;
        event EventHandler DeleteMotor;

        void Show(IView owner);
        void ShowDialog(IView owner);
        bool ConfirmDelete(Actuator act);
        /// <summary>
        /// Sets whether group-based properties are shown for the motors.
        /// </summary>
        bool ShowGroupBasedProperties { get; set; }
        void Close();
    }
}
