/*
 * Turns the installer's text into motor metadata when Next is pressed. NextPressed splits the text
 * into lines and Parse splits each line into fields. The list is published in MotorMetadata only
 * if every line parses. Without ILT2 motors or without data the list is empty, not null.
 */
using System;
using System.Collections.Generic;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Wizard page for the ILT2 motors, which a discover does not find by itself: the installer enters them, one
    /// motor a line as "ID;direction;facade;floor;room;interior" (tabs work as well, so a pasted sheet reads too).
    /// Only the ID is required; an empty field stays unknown.
    /// </summary>
    public class DiscoverActuatorsPresenter : WizardPagePresenterBase<IDiscoverActuatorsView>
    {
        public DiscoverActuatorsPresenter(IDiscoverActuatorsView view) : base(view)
        {
        }

        public bool HasILT2Motors
        {
            get { return View.HasILT2Motors; }
            set { View.HasILT2Motors = value; }
        }

        public List<ILTMotorMetadata> MotorMetadata { get; private set; }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;
        }

        public override bool NextPressed()
        {
            var motors = new List<ILTMotorMetadata>();
            // The flag is cleared first so that an error from an earlier attempt does not stay
            // shown after a retry.
            View.DataParseError = false;

            if (View.HasILT2Motors && View.HasData)
            {
                foreach (string line in View.Data.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // RemoveEmptyEntries drops empty lines, but a line of only spaces survives the
                    // split, so it is skipped here.
                    if (line.Trim().Length == 0)
                        continue;

                    ILTMotorMetadata motor;
                    if (!Parse(line, out motor))
                    {
                        View.DataParseError = true;
                        // Returning before MotorMetadata is assigned keeps the list from the last
                        // successful Next, and the wizard stays on this page.
                        return false;
                    }
                    motors.Add(motor);
                }
            }

            MotorMetadata = motors;
            return true;
        }

        private static bool Parse(string line, out ILTMotorMetadata motor)
        {
            string[] fields = line.Split(';', '\t');
            // Gives the trimmed field, or null when the column is missing or blank. For
            // "A12;;North", field(1) is null, field(2) is "North" and field(5) is null.
            Func<int, string> field = i => i < fields.Length && fields[i].Trim().Length > 0 ? fields[i].Trim() : null;

            motor = new ILTMotorMetadata { ID = field(0), Facade = field(2), Floor = field(3), Room = field(4) };
            if (motor.ID == null)
                return false;

            if (field(1) != null)
            {
                GroupDirection dir;
                // IsDefined is needed because TryParse also accepts numbers such as "99" that name
                // no member.
                if (!Enum.TryParse(field(1), true, out dir) || !Enum.IsDefined(typeof(GroupDirection), dir))
                    return false;
                motor.Dir = dir;
            }

            if (field(5) != null)
            {
                bool interior;
                // "1" and "0" are accepted as well as "true" and "false", which bool.TryParse
                // reads in any case.
                if (field(5) == "1" || field(5) == "0")
                    interior = field(5) == "1";
                else if (!bool.TryParse(field(5), out interior))
                    return false;
                motor.IsInterior = interior;
            }

            return true;
        }
    }
}
