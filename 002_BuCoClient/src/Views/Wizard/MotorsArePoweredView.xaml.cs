/*
 * Backs a one-question WPF wizard page: the Powered flag is bound from XAML and read by the
 * controller. Every assignment raises both PropertyChanged and PoweredChanged so the view and the
 * controller stay in step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using I18n;
using BuCoClient.Views.Wizard.Interfaces;
using System.ComponentModel;
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// A Wizard page
    /// </summary>
    public partial class MotorsArePoweredView : UserControl, IMotorsArePoweredView
    {
        private TextCatalog Catalog;
        /// <summary>
        /// Explicit delegate behind the custom PropertyChanged accessors; Changed invokes it
        /// directly.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;

        private bool powered;

        public MotorsArePoweredView()
        {
            Catalog = (TextCatalog)App.Current.Resources["MotorsArePoweredCatalog"];

            // DataContext is set before InitializeComponent, so the XAML bindings resolve against
            // this instance from the start.
            this.DataContext = this;

            InitializeComponent();
        }

        #region IView implementation
        public bool Visible
        {
            get { return Visibility == System.Windows.Visibility.Visible; }
            set
            {
                if (value)
                    Visibility = System.Windows.Visibility.Visible;
                else
                    Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        public void Dispatch(Action act)
        {
            if (Dispatcher.CheckAccess())
                act(); //the dispatcher thread IS the current thread
            else
                Dispatcher.Invoke(act); //we are not in the dispatcher thread, have it invoke on our behalf
        }
        #endregion


        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                propertyChanged += value;
            }
            remove
            {
                propertyChanged -= value;
            }
        }
        private void Changed(string property)
        {
            if (propertyChanged == null)
                return;
            propertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion
        #region IMotorsArePoweredView implementation
        public string Header
        {
            // Read from the catalog on each access, so it follows the catalog's current text.
            get { return Catalog["Header"].Text; }
        }
        
        public bool Powered 
        {
            get { return powered; } 
            set 
            { 
                // There is no equality check, so every assignment raises both events even when the
                // value is unchanged. PropertyChanged fires before PoweredChanged.
                powered = value; 
                Changed("Powered");
                if (PoweredChanged != null)
                    PoweredChanged(this);
            } 
        }

        public event MotorsArePoweredAction PoweredChanged;
        #endregion
    }
}
