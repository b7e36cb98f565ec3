/*
 * Contract for a view with a toggled design mode and a settable layout mode flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace BuCoClient.Views {
    public interface IDesignView {
        bool CanToggleDesignMode { get; }
        void ToggleDesignMode();
        bool IsLayoutMode { get; set; }
    }
}
