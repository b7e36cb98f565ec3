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
    public partial class EndlimitsAreSetView : UserControl, IEndlimitsAreSetView, INotifyPropertyChanged
    {
        private TextCatalog Catalog;
        /// <summary>
        /// Backs the PropertyChanged event through explicit add and remove accessors.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;

        private bool endlimitsSet;

        public EndlimitsAreSetView()
        {
            Catalog = (TextCatalog)App.Current.Resources["EndlimitsAreSetCatalog"];

            // Set before InitializeComponent so the XAML bindings resolve against this page from
            // the start.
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
        #region IEndlimitsAreSetView implementation
        public string Header
        {
            get { return Catalog["Header"].Text; }
        }

        public TextCatalog Texts
        {
            get { return Catalog; }
        }
        
        public bool EndlimitsSet 
        {
            get { return endlimitsSet; } 
            // Raises both Changed and EndlimitsSetChanged on every set, even when the value is
            // unchanged; the check box writes here through its two-way binding.
            set 
            { 
                endlimitsSet = value; 
                Changed("EndlimitsSet");
                if (EndlimitsSetChanged != null)
                    EndlimitsSetChanged(this);
            } 
        }

        public event EndlimitsAreSetAction EndlimitsSetChanged;
        #endregion
    }
}
