using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Page choosing an IPIO of the configuration, leaving out IgnoreIPIOs: the one to replace, or
    /// with ShowsReplacing its replacement. Next is enabled once one is selected.
    /// </summary>
    public class IPIOSelectPresenter : WizardPagePresenterBase<IIPIOSelectView>
    {
        public bool ShowsReplacing { get; set; }
        public IEnumerable<IPIO> IgnoreIPIOs { get; set; }

        public IPIO SelectedIPIO
        {
            get { return View.SelectedIPIO; }
        }

        public IPIOSelectPresenter(IIPIOSelectView view)
            : base(view)
        {
            View.PropertyChanged += new PropertyChangedEventHandler(View_PropertyChanged);
        }

        void View_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedIPIO" && Wizard != null)
                Wizard.NextEnabled = View.SelectedIPIO != null;
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;

            // Compared by ID (IPIO.Equals): the ignored ones may come from another BuCo.
            var ignore = (IgnoreIPIOs ?? Enumerable.Empty<IPIO>()).ToList();
            var ipios = Configuration.BuCo.IPIOs.Where(i => !ignore.Contains(i)).ToList();
            var selected = View.SelectedIPIO;
            View.ShowsReplacing = ShowsReplacing;
            View.IPIOs = ipios;
            View.SelectedIPIO = ipios.Contains(selected) ? selected : null;
            Wizard.NextEnabled = View.SelectedIPIO != null;
        }
    }
}
