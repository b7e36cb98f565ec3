using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using I18n;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// Interaction logic for RemoteMetadataView.xaml; the fields edit the remote directly.
    /// </summary>
    public partial class RemoteMetadataView : UserControl, IRemoteMetadataView, INotifyPropertyChanged
    {
        private TextCatalog Catalog;
        private Remote remote;
        private IEnumerable<string> existingFloorNames;

        public RemoteMetadataView()
        {
            Catalog = (TextCatalog)App.Current.Resources["RemoteMetadataCatalog"];
            InitializeComponent();
            LayoutRoot.DataContext = this;
        }

        public string Header
        {
            get { return Catalog["Header"].Text; }
        }

        public string NextButtonText
        {
            get { return Catalog["NextButtonText"].Text; }
        }

        public string FloorFormat
        {
            get { return Catalog["DefaultFloorFormat"].Text; }
        }

        public Remote Remote
        {
            get { return remote; }
            set
            {
                remote = value;
                Changed("Remote");
            }
        }

        public IEnumerable<string> ExistingFloorNames
        {
            get { return existingFloorNames; }
            set
            {
                existingFloorNames = value;
                Changed("ExistingFloorNames");
            }
        }

        #region IView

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

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
