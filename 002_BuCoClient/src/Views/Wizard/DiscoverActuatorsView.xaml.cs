using System;
using System.ComponentModel;
using System.Windows.Controls;
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// A Wizard page: the motors a discover does not find, typed or pasted by the installer.
    /// </summary>
    public partial class DiscoverActuatorsView : UserControl, IDiscoverActuatorsView
    {
        private bool hasILT2Motors, dataParseError;
        private string data;

        public DiscoverActuatorsView()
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

        #region IDiscoverActuatorsView implementation
        public string Header
        {
            get { return "Motors - Motors that are not discovered"; }
        }

        public bool HasILT2Motors
        {
            get { return hasILT2Motors; }
            set { hasILT2Motors = value; Changed("HasILT2Motors"); }
        }

        public bool HasData
        {
            get { return !String.IsNullOrWhiteSpace(data); }
        }

        public string Data
        {
            get { return data; }
            set { data = value; Changed("Data"); Changed("HasData"); }
        }

        public bool DataParseError
        {
            get { return dataParseError; }
            set { dataParseError = value; Changed("DataParseError"); }
        }
        #endregion
    }
}
