using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// Interaction logic for RemoteSwitchSelectView.xaml
    /// </summary>
    public partial class RemoteSwitchSelectView : UserControl, IRemoteSwitchSelectView
    {
        private IEnumerable<Sensor> switches;
        private Sensor selectedSwitch;

        public RemoteSwitchSelectView()
        {
            InitializeComponent();
            LayoutRoot.DataContext = this;
        }

        public string Header
        {
            get { return "Select switch"; }
        }

        public IEnumerable<Sensor> Switches
        {
            get { return switches; }
            set
            {
                switches = value;
                Changed("Switches");
            }
        }

        public Sensor SelectedSwitch
        {
            get { return selectedSwitch; }
            set
            {
                selectedSwitch = value;
                Changed("SelectedSwitch");
            }
        }

        #region IView interface

        public bool Visible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public void Dispatch(Action act)
        {
            if (Dispatcher.CheckAccess()) act();
            else Dispatcher.Invoke(act);
        }

        #endregion

        #region INotifyPropertyChanged interface

        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(string property)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
