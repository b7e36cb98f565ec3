/*
 * Wizard page where the user sets how many openings each facade floor has. The view is seeded from
 * the facade's existing floors, or with three floors when it has none. NextPressed checks the
 * totals against the motors available and against fixed limits, and Close writes the layout and
 * floor names back to the facade.
 */
using System;
using System.Linq;
using ZalnoTo.DomainModel;
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Presenters.Wizard
{
	class MotorsPerFloorPressenter : WizardPagePresenterBase<IMotorsPerFloorView>
	{
		private const int MAX_MOTORS_PER_FLOOR = 20;
		private const int MAX_NUM_FLOORS = 10;

		public Facade Facade { get; set; }
		public int MotorsLeftToConfigure { get; set; }

		public MotorsPerFloorPressenter(IMotorsPerFloorView view) : base(view) 
		{
			// int.MinValue means "not set", so NextPressed skips the too-few-motors check until a
			// caller assigns a real count.
			MotorsLeftToConfigure = int.MinValue;
		}

		public override void Show(BuCoClient.Views.Wizard.Interfaces.IWizardView wizard)
		{
			base.Show(wizard);
			Wizard.View = View;
			Wizard.Header = View.Header;

			View.Buco = Facade.BuCo;
			View.FacadeName = Facade.Name;

			if (Facade.Floors.Count > 0)
			{
				int[] numPerFloor = new int[Facade.Floors.Count];
				string[] floorNames = new string[Facade.Floors.Count];
				int j = 0;
				foreach (Floor f in Facade.Floors)
				{
					numPerFloor[j] = f.Openings.Count;
					floorNames[j] = f.Name;
					j++;
				}
				View.NumPerFloor = numPerFloor;
				View.FloorNames = floorNames;
			}
			else
			{
				View.NumFloors = 3;
			}
		}

		public override bool NextPressed()
		{
			int max = 0;
			int n = 0;
			int na = Facade.Actuators.Count();
			foreach (int j in View.NumPerFloor)
			{
				n += j;
				if (max < j) max = j;
			}

			// Example: 5 left plus 3 existing actuators against 10 requested openings asks the
			// user, and declining keeps the page open.
			if (MotorsLeftToConfigure != int.MinValue && MotorsLeftToConfigure + na < n)
			{
				if (!View.ShowTooFewMotorsToConfigure(MotorsLeftToConfigure, n)) return false;
			}

			// Exceeding either limit only warns, and the warning's answer decides whether the page
			// may advance.
			if (max > MAX_MOTORS_PER_FLOOR || View.NumPerFloor.Count() > MAX_NUM_FLOORS)
			{
				return View.ShowLimitsWarning();
			}
			else
			{
				return true;
			}
		}

		public override void Close()
		{
			Facade.FacadeLayout = View.NumPerFloor;
			Facade.FacadeLayoutNames = View.FloorNames;
			base.Close();
		}
	}
}
