using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// A Wizard page: a grid of all motors of the configuration with their metadata.
    /// </summary>
    public partial class MotorsMetadataView : UserControl, IMotorsMetadataView, INotifyPropertyChanged
    {
        private Configuration configuration;

        public MotorsMetadataView()
        {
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
        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion

        #region IMotorsMetadataView implementation
        public Configuration Configuration
        {
            get { return configuration; }
            set { configuration = value; Changed("Configuration"); }
        }

        /// <summary>
        /// A grid column is not in the visual tree, so it is shown or hidden from here rather than by a binding.
        /// </summary>
        public bool IsUseUnassignedVisible
        {
            get { return UnassignedColumn.Visibility == Visibility.Visible; }
            set { UnassignedColumn.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
        #endregion
    }
}
