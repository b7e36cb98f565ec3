/*
 * Wizard page for naming a facade's motors. On the first visit for a facade, it gives each
 * opening's actuator a default name and records this in a controller parameter, so later visits
 * leave the names alone.
 */
using ZalnoTo.DomainModel;
using BuCoClient.Views.Wizard.Interfaces;
using Utilities;

namespace BuCoClient.Presenters.Wizard
{
	class NameMotorsPressenter: WizardPagePresenterBase<INameMotorsView>
	{
		public FindActuatorMethod Method { get; set; }
		public Facade Facade { get; set; }

		public NameMotorsPressenter(INameMotorsView view) : base(view) { }

		public override void Show(BuCoClient.Views.Wizard.Interfaces.IWizardView wizard)
		{
			base.Show(wizard);

			Wizard.View = View;
			View.Method = Method;
			Wizard.Header = View.Header;

			if (Facade.BuCo.GetParameter(string.Format("WIZ.{0}.aname",Facade.ID)) != "1")
			{
				Facade.BuCo.SetParameter(string.Format("WIZ.{0}.aname",Facade.ID), "1");
				View.IsAutoRenamed = true;
                foreach (Floor f in Facade.Floors)
                {
					foreach (Opening o in f.Openings)
					{
						if (o.Actuator != null)
						{
                            string name = string.Format("{0} {1}:{2}", Facade.Name, f.Name, o.Column + 1);
                            // Index 1 yields the plain name and any other index appends "_i", e.g.
                            // "North F1:3" then "North F1:3_2". The second lambda matches an
                            // actuator whose name equals a candidate.
                            name = Facade.BuCo.Actuators.GetUniqueID((int i) => { return (i == 1) ? name : name + "_" + i; }, (a, n) => { return a.Name == n; });
							o.Actuator.Name = name;

						}
					}
                }
			}
			else
			{
				View.IsAutoRenamed = false;
			}
			View.Facade = Facade;
		}
	}
}
