using System.ComponentModel;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// First page of the replace wizard: what is replaced, and whether the bus is searched for the
    /// new device. Next is enabled once a type is chosen.
    /// </summary>
    public class ReplaceTypePresenter : WizardPagePresenterBase<IReplaceTypeView>
    {
        public ReplaceType Type
        {
            get { return View.Type; }
            set { View.Type = value; }
        }

        public bool SkipDiscover
        {
            get { return View.SkipDiscover; }
        }

        public ReplaceTypePresenter(IReplaceTypeView view)
            : base(view)
        {
            View.PropertyChanged += new PropertyChangedEventHandler(View_PropertyChanged);
        }

        void View_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Type" && Wizard != null)
                Wizard.NextEnabled = Type != ReplaceType.None;
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;

            // Searching the bus needs the controller; offline the devices are picked from the
            // configuration.
            View.IsOnline = Configuration.Controller is BuCoController;
            if (!View.IsOnline)
                View.SkipDiscover = true;
            Wizard.NextEnabled = Type != ReplaceType.None;
        }
    }
}
