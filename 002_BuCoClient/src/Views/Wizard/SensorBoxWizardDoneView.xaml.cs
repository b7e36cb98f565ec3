/*
 * Backs a final wizard page whose header comes from the SensorBoxWizardDoneCatalog resource;
 * unlike the other pages, it sets no DataContext, and it is marked Obsolete.
 */
using System;
using I18n;
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views.Wizard
{
    [Obsolete]
    public partial class SensorBoxWizardDoneView : ViewBase, ISensorBoxWizardDoneView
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
    }
}
