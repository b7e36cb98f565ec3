using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Page before the sensor box pages. The wizard sets ShowSkip and Skip before showing it and
    /// reads Skip after Next; all three live in the view, which exists from construction.
    /// </summary>
    public class SensorBoxWelcomePresenter : WizardPagePresenterBase<ISensorBoxWelcomeView>
    {
        public int NumSensorBoxes
        {
            get { return View.NumSensorBoxes; }
            set { View.NumSensorBoxes = value; }
        }

        public bool ShowSkip
        {
            get { return View.ShowSkip; }
            set { View.ShowSkip = value; }
        }

        public bool Skip
        {
            get { return View.Skip; }
            set { View.Skip = value; }
        }

        public SensorBoxWelcomePresenter(ISensorBoxWelcomeView view)
            : base(view)
        {
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;
        }
    }
}
