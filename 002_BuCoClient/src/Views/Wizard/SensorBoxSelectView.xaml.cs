/*
 * Wizard page for selecting a sensor box, showing a header from its own text catalog and offering
 * visibility switching, UI thread dispatch and PropertyChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using I18n;
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Views.Wizard
{
    public partial class SensorBoxSelectView : UserControl, ISensorBoxSelectView
    {
        private TextCatalog Catalog;
        public SensorBoxSelectView()
        {
            // Fetched before InitializeComponent; a resource of another type throws an invalid
            // cast.
            Catalog = (TextCatalog)App.Current.Resources["SensorBoxSelectCatalog"];
            InitializeComponent();
        }

        public string Header
        {
            get { return Catalog["Header"].Text; }
        }

        #region IView
        
        public bool Visible
        {
            get { return Visibility == System.Windows.Visibility.Visible; }
            set
            {
                // Collapsed, not Hidden, so the page gives up its layout space.
                if (value)
                    Visibility = System.Windows.Visibility.Visible;
                else
                    Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        public void Dispatch(Action act)
        {
            // The action runs inline on the UI thread; from another thread Invoke waits for the
            // dispatcher to run it.
            if (Dispatcher.CheckAccess())
            {
                act();
            }
            else
            {
                Dispatcher.Invoke(act, null);
            }
        }
        #endregion

        #region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        void Changed(string property)
        {
            // No listeners means no event to raise.
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }
        #endregion
    }
}
