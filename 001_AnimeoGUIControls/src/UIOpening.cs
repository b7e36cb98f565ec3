/*
 * Wraps an Opening as a bindable, selectable cell whose background brush is derived from its
 * determined, selected and hovering flags. The static Select applies a click or hover to one
 * opening and spreads the same state to related openings in the supplied set. It reaches all of
 * them when both zone flags are set, otherwise those whose actuator belongs to the chosen security
 * or comfort zone, and also those sharing the actuator when the opening is linked. Each setter
 * re-announces the derived properties, so BGBrush and DeterminedEmpty stay current in bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalnoTo.DomainModel;
using System.ComponentModel;
using System.Windows.Media;

namespace AnimeoGUIControls
{
    public class UIOpening : INotifyPropertyChanged
    {

        #region Selection
        /// <summary>
        /// One generator is shared by every instance and seeded from the current millisecond
        /// (0–999), so successive instances draw from a single sequence.
        /// </summary>
        private static Random randomIndexer = new Random(DateTime.Now.Millisecond);

        private Opening opening = null;
        private bool selected = false;
        private bool determined = false;
        private bool hovering = false;
        private bool isReadOnly = false;
        private int openingNbr = 0;

        private bool secZoneHighlighted = false;
        private bool comZoneHighlighted = false;
        private bool highlighted = false;



        public static void Select(UIOpening selected, IEnumerable<UIOpening> available, bool selSecZone, bool selComfZone, bool hoverIn, bool hoverOut)
        {
            // A hover in or out counts as hovering; anything else is a click that toggles
            // selection.
            bool isHovering = hoverIn || hoverOut;

            if (isHovering)
            {
                selected.Hovering = hoverIn;
            }
            else
            {
                // The other openings receive this new value instead of toggling each on its own,
                // so the group ends in one state even if it was mixed before.
                selected.Selected = !selected.Selected;
            }
            Actuator actuator = selected.Opening.Actuator;
            // Zone propagation needs an actuator. The linked pass further down runs either way.
            if (actuator != null)
            {
                Group selZone = null;
                // This is true only when both zone flags are set.
                if (selComfZone && selSecZone != false)
                {
                    // Both zones selected
                    foreach (var uiOpening in available)
                    {
                        if (isHovering)
                        {
                            uiOpening.Hovering = hoverIn;
                        }
                        else
                        {
                            uiOpening.Selected = selected.Selected;
                        }
                    }
                }
                else if (selSecZone)
                {
                    selZone = actuator.SecurityZone;
                }
                else if (selComfZone)
                {
                    selZone = actuator.ComfortZone;
                }
                if (selZone != null)
                {
                    // For each actuator in the zone, every opening in available that it drives is
                    // updated. Openings outside available are not touched.
                    foreach (var actOfZone in selZone.Actuators)
                    {
                        foreach (var uiOpening in available.Where(ui => ui.Opening.Actuator == actOfZone))
                        {
                            if (isHovering)
                            {
                                uiOpening.Hovering = hoverIn;
                            }
                            else
                            {
                                uiOpening.Selected = selected.Selected;
                            }
                        }
                    }
                }
            }
            // Linked openings that share the clicked opening's actuator follow it too. They may
            // already have been set by the zone pass, which only repeats the same value.
            if (selected.Opening.IsLinked)
            {
                foreach (var uiOpening in available)
                {
                    if (uiOpening.Opening.Actuator == selected.Opening.Actuator)
                    {
                        if (isHovering)
                        {
                            uiOpening.Hovering = hoverIn;
                        }
                        else
                        {
                            uiOpening.Selected = selected.Selected;
                        }
                    }
                }
            }
        }

        public Opening Opening
        {
            get { return opening; }
            set { 
                opening = value;
                Changed("Opening");
                // DeterminedEmpty and BGBrush both read Opening, so they are re-announced here.
                Changed("DeterminedEmpty");
                Changed("BGBrush");
            }
        }

        public bool Selected
        {
            get { return selected; }

            set
            {
                selected = value;
                Changed("Selected");
                Changed("BGBrush");
            }
        }

        public bool Determined
        {
            get { return determined; }

            set
            {
                determined = value;
                Changed("Determined");
                Changed("DeterminedEmpty");
                Changed("BGBrush");
            }
        }

        public bool Hovering
        {
            get { return hovering; }

            set
            {
                hovering = value;
                Changed("Hovering");
                Changed("BGBrush");
            }
        }

        public bool IsReadOnly
        {
            get { return isReadOnly; }

            set
            {
                isReadOnly = value;
                Changed("IsReadOnly");
            }
        }

        public int OpeningNbr
        {
            get { return openingNbr; }

            set
            {
                openingNbr = value;
                Changed("OpeningNbr");
            }
        }

        public bool DeterminedEmpty
        {
            // Example: a determined slot whose opening has no actuator gives true. An undetermined
            // slot always gives false.
            get { return Determined && (Opening == null || Opening.Actuator == null); }
        }

        public Brush BGBrush
        {
            get
            {
                // Priority order is determined, then selected, then empty slot, then assigned.
                // Example: selected and hovering gives CornflowerBlue whatever the actuator. Not
                // selected, no actuator and not hovering gives White.
                if (Determined)
                {
                    return Brushes.GreenYellow;
                }
                if (selected)
                {
                    if (hovering)
                    {
                        return Brushes.CornflowerBlue;
                    }
                    return Brushes.SteelBlue;
                }
                if (Opening.Actuator == null)
                {
                    if (hovering)
                    {
                        return Brushes.AliceBlue;
                    }
                    return Brushes.White;
                }
                if (hovering)
                {
                    return Brushes.LightBlue;
                }
                return Brushes.SkyBlue;
            }
        }

        public int RandomPicSelected { get; private set; }

        public bool SecZoneHighlighted
        {
            get { return secZoneHighlighted; }

            set
            {
                secZoneHighlighted = value;
                Changed("SecZoneHighlighted");
            }
        }

        public bool ComZoneHighlighted {
            get { return comZoneHighlighted; }

            set {
                comZoneHighlighted = value;
                Changed("ComZoneHighlighted");
            }
        }

        public bool Highlighted {
            get { return highlighted; }

            set {
                highlighted = value;
                Changed("Highlighted");
            }
        }

        public UIOpening(Opening opening)
        {
            // Assigning through the property raises notifications, though nothing is subscribed
            // yet.
            this.Opening = opening;
            RandomPic();
        }

        public override string ToString()
        {
            if (Opening == null)
            {
                return "Opening: null";
            }
            return Opening.ToString();
        }

        private void RandomPic()
        {
            // The upper bound is exclusive, so the index is 1 through 11.
            RandomPicSelected = randomIndexer.Next(1, 12);
        }

        #endregion

        #region Interface Impl
        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(string property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null) return;
            handler(this, new PropertyChangedEventArgs(property));
        }
        #endregion

     
    }
}
