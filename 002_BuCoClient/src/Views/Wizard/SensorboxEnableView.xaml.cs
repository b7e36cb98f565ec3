/*
 * Wizard page that lists sensorboxes to enable and shows a placeholder text when there are none.
 * Callers assign the IPIOs sequence, which the XAML reaches through the control's own DataContext.
 * The setter raises the change notification for the binding and switches the placeholder on or
 * off. Visible maps to Visible or Collapsed, and Dispatch runs an action on the control's UI
 * thread, either inline or through a blocking Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Views.Wizard
{
    public partial class SensorboxEnableView : UserControl, ISensorboxEnableView, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing store for IPIOs; it may be null.
        /// </summary>
        IEnumerable<IPIOSensorboxes> ipios;

        public SensorboxEnableView()
        {
            InitializeComponent();
            LayoutRoot.DataContext = this;
        }

        #region events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region internalLogic
        void Changed(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion

        #region IView
        public string Header
        {
            get
            {
                return "Enable sensorboxes";
            }
        }
        #endregion IView

        #region ISensorboxEnableView
        public IEnumerable<IPIOSensorboxes> IPIOs
        {
            get
            {
                return ipios;
            }
            set
            {
                ipios = value;
                Changed("IPIOs");

                // Count() enumerates the whole sequence, so a lazily evaluated query is run here.
                // A null or empty sequence both show the placeholder, and one or more items hide
                // it.
                if ((ipios != null) && (ipios.Count() > 0)) 
                {
                    NoSensorboxesText.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    NoSensorboxesText.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        public bool Visible
        {
            get
            {
                return this.Visibility == System.Windows.Visibility.Visible;
            }
            set
            {
                // Collapsed, unlike Hidden, removes the page from layout; the getter reports false
                // for either value.
                if (value)
                    this.Visibility = System.Windows.Visibility.Visible;
                else
                    this.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        #endregion

        public void Dispatch(Action act)
        {
            if (this.Dispatcher.CheckAccess())
            {
                // When the caller is already on the UI thread, the action runs inline instead of
                // going through the dispatcher.
                act();
            }
            else
            {
                this.Dispatcher.Invoke(act);
            }
        }
    }
}
