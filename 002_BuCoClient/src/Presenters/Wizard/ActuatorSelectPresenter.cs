using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Page choosing an actuator: the one to replace (from the configuration), or with
    /// SelectType Unassigned its replacement (from what discovery found, else the configuration),
    /// offering only actuators that are not in a facade or zone yet. Next is enabled once one is
    /// selected.
    /// </summary>
    public class ActuatorSelectPresenter : WizardPagePresenterBase<IActuatorSelectView>
    {
        public ActuatorSelectType SelectType { get; set; }
        public BuCo Discovered { get; set; }
        public Actuator OldActuator { get; set; }
        public IEnumerable<Actuator> HideActuators { get; set; }

        public Actuator SelectedActuator
        {
            get { return View.SelectedActuator; }
        }

        public ActuatorSelectPresenter(IActuatorSelectView view)
            : base(view)
        {
            View.PropertyChanged += new PropertyChangedEventHandler(View_PropertyChanged);
        }

        void View_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedActuator" && Wizard != null)
                Wizard.NextEnabled = View.SelectedActuator != null;
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;

            // Discovery, when it ran, lists what is on the bus now; else the configuration's own.
            BuCo source = Discovered ?? Configuration.BuCo;
            IEnumerable<Actuator> actuators = source.Actuators;
            if (SelectType == ActuatorSelectType.Unassigned)
            {
                actuators = actuators.Where(a =>
                {
                    Actuator known = Configuration.BuCo.Actuators.FirstOrDefault(c => c.ID == a.ID);
                    return known == null || !known.IsUsed;
                });
            }
            if (HideActuators != null)
                actuators = actuators.Except(HideActuators, ActuatorIDEqual.Default);

            var list = actuators.ToList();
            var selected = View.SelectedActuator;
            View.OldActuator = OldActuator;
            View.SelectNewActuator = SelectType == ActuatorSelectType.Unassigned;
            View.Actuators = list;
            View.SelectedActuator = list.Contains(selected) ? selected : null;
            Wizard.NextEnabled = View.SelectedActuator != null;
        }
    }
}
