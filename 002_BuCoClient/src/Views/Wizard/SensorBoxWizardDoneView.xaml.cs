using System;
using System.Windows;
using System.Windows.Controls;
using I18n;
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views.Wizard
{
    [Obsolete]
    public partial class SensorBoxWizardDoneView : UserControl, ISensorBoxWizardDoneView
    {
        private TextCatalog Catalog;
        public SensorBoxWizardDoneView()
        {
            Catalog = (TextCatalog)App.Current.Resources["SensorBoxWizardDoneCatalog"];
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
                if (value)
                    Visibility = System.Windows.Visibility.Visible;
                else
                    Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        public void Dispatch(Action act)
        {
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
    }
}
