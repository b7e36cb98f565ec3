/*
 * Hosts a tool window for keeping two lists of positions: generic positions and suntrack
 * positions, each with add, rename and remove actions on its own tab. The owner assigns the
 * Positions and SuntrackPositions collections, and assigning either one selects its first item;
 * each property setter calls Changed so the bound controls follow along. Adding and renaming go
 * through a name prompt that repeats until the name is unique, ignoring case. Removal is left to
 * the PositionDelete and SunTrackPositionDelete callbacks. The Show methods pick the tab, attach
 * the owner window and then display the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using System.Collections;
using System.Windows.Interop;
using System.Windows.Threading;
using System.ComponentModel;
using BuCoClient.Properties;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;
using AnimeoGUIControls;

namespace BuCoClient.Views
{
    public partial class PositionGenericCreateView : ToolWindowBase, IPositionGenericCreateView
    {
        /// <summary>
        /// Holds the selected generic position. The setter calls Changed so that controls bound to
        /// Position pick up a new selection.
        /// </summary>
        private GenericPosition position;
        public GenericPosition Position { 
            get { 
                return position; 
            }
            set {
                position = value;
                Changed("Position");
            }
        }
        private SuntrackPosition suntrackPosition;
        public SuntrackPosition SuntrackPosition
        {
            get
            {
                return suntrackPosition;
            }
            set
            {
                suntrackPosition = value;
                Changed("SuntrackPosition");
            }
        }

        private ICollection<GenericPosition> positions;
        public ICollection<GenericPosition> Positions
        {
            get
            {
                return positions;
            }
            set
            {
                // A null collection leaves the current selection as it was. An empty collection
                // selects null, because FirstOrDefault returns null there. Position is changed
                // before Changed("Positions") is called.
                positions = value;
                if (positions != null)
                {
                    Position = positions.FirstOrDefault();
                }
                Changed("Positions");
            }
        }

        private ICollection<SuntrackPosition> suntrackPositions;
        public ICollection<SuntrackPosition> SuntrackPositions
        {
            get
            {
                return suntrackPositions;
            }
            set
            {
                suntrackPositions = value;
                if (suntrackPositions != null)
                {
                    SuntrackPosition = suntrackPositions.FirstOrDefault();
                }
                Changed("SuntrackPositions");
            }
        }

        /// <summary>
        /// Runs when the location button is clicked. If no handler is assigned, the click does
        /// nothing.
        /// </summary>
        public Action LocationClicked { get; set; }

        /// <summary>
        /// Returns true when the deletion went ahead. The view never removes the item from
        /// Positions itself. On true it only moves the selection back to the first remaining item.
        /// </summary>
        public Func<GenericPosition, bool> PositionDelete { get; set; }

        public Func<SuntrackPosition, bool> SunTrackPositionDelete { get; set; }

        public PositionGenericCreateView()
        {
            InitializeComponent();
            // The binding context is set on LayoutRoot, so bindings inside the layout resolve
            // against this view's properties.
            LayoutRoot.DataContext = this;
        }

        private void LocationButton_Click(object sender, RoutedEventArgs e)
        {
            if (LocationClicked != null)
            {
                LocationClicked();
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            string newName = Properties.Resources.strDefaultPositionName;
            if (NamePositionDialog(this, Properties.Resources.strInputPositionNameTitle, Properties.Resources.strInputPositionName, ref newName, true))
            {
                GenericPosition newPos = new GenericPosition(newName);
                // Positions must already be assigned here, and NamePositionDialog also reads it.
                Positions.Add(newPos);
                Position = newPos;
            }
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            if (Position != null && PositionDelete != null && PositionDelete(Position))
            {
                Position = Positions.FirstOrDefault();
            }
        }

        /// <summary>
        /// Asks for a name repeatedly until it is accepted or the prompt is cancelled. The ref name
        /// changes only on success. When newPos is true, any case-insensitive match is rejected.
        /// For a rename, only a match with a different position is rejected. For example, with
        /// "Hall" and "Kitchen", renaming Hall to "hall" is accepted, but adding "hall" is refused.
        /// </summary>
        private bool NamePositionDialog(Window owner, string title, string text, ref string name, bool newPos)
        {
            string newName = name;
            while (InputDialog.QueryInput(owner, title, text, ref newName))
            {
                if (Positions.Any(p => p.Name.Equals(newName, StringComparison.CurrentCultureIgnoreCase) && 
                    (newPos || p != Position)))
                {
                    MessageBox.Show(Properties.Resources.strNameAlreadyExist, title);
                }
                else
                {
                    name = newName;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Applies the same repeat-and-check loop as NamePositionDialog to SuntrackPositions, using
        /// SuntrackPosition as the item being renamed.
        /// </summary>
        private bool NameSunTrackPositionDialog(Window owner, string title, string text, ref string name, bool newPos)
        {
            string newName = name;
            while (InputDialog.QueryInput(owner, title, text, ref newName))
            {
                if (SuntrackPositions.Any(p => p.Name.Equals(newName, StringComparison.CurrentCultureIgnoreCase) &&
                    (newPos || p != SuntrackPosition)))
                {
                    MessageBox.Show(Properties.Resources.strNameAlreadyExist, title);
                }
                else
                {
                    name = newName;
                    return true;
                }
            }
            return false;
        }

        private void RenameButton_Click(object sender, RoutedEventArgs e)
        {
            if (position != null)
            {
                string newName = Position.Name;
                // newPos is false here, so the selected position may keep its own name or change
                // only its case.
                if (NamePositionDialog(this, Properties.Resources.strInputPositionNameTitle, Properties.Resources.strInputNewPositionName, ref newName, false))
                {
                    // Renames the selected object in place. No new position is created and the
                    // collection is not touched.
                    Position.Name = newName;
                }
            }
        }

        private void AddSuntrackButton_Click(object sender, RoutedEventArgs e)
        {
            string newName = Properties.Resources.strDefaultSuntrackPositionName;
            if (NameSunTrackPositionDialog(this, Properties.Resources.strInputSuntrackPositionNameTitle, Properties.Resources.strInputSuntrackPositionName, ref newName, true))
            {
                SuntrackPosition newPos = new SuntrackPosition(newName);
                SuntrackPositions.Add(newPos);
                SuntrackPosition = newPos;
            }
        }

        private void RemoveSuntrackButton_Click(object sender, RoutedEventArgs e)
        {
            if (SuntrackPosition != null && SunTrackPositionDelete != null && SunTrackPositionDelete(SuntrackPosition))
            {
                // Once the callback confirms the deletion, the first remaining suntrack position
                // is selected, or null if none remain.
                SuntrackPosition = SuntrackPositions.FirstOrDefault();
            }
        }

        private void RenameSuntrackButton_Click(object sender, RoutedEventArgs e)
        {
            if (SuntrackPosition != null)
            {
                string newName = SuntrackPosition.Name;
                if (NameSunTrackPositionDialog(this, Properties.Resources.strInputSuntrackPositionNameTitle, Properties.Resources.strInputNewSuntrackPositionName, ref newName, false))
                {
                    SuntrackPosition.Name = newName;
                }
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Brings the application's main window forward while this tool window is closing.
            App.Current.MainWindow.Activate();
            base.OnClosing(e);
        }

        public void Show(IView owner)
        {
            // Index 0 is the generic tab. The owner must be a Window, or the cast throws.
            TypeTab.SelectedIndex = 0;
            Owner = (Window)owner;
            Show();
        }

        public bool? ShowDialog(IView owner)
        {
            TypeTab.SelectedIndex = 0;
            Owner = (Window)owner;
            return ShowDialog();
        }

        /// <summary>
        /// Returns whatever suntrack position is selected when the modal window closes, whatever
        /// the dialog result was.
        /// </summary>
        public SuntrackPosition ShowSuntrackDialog(IView owner)
        {
            TypeTab.SelectedIndex = 1;
            Owner = (Window)owner;
            ShowDialog();
            return this.SuntrackPosition;
        }

        /// <summary>
        /// Asks for the name before the window appears, using the owner as parent. If the prompt is
        /// cancelled, it returns null and never shows the view. Otherwise it adds and selects the
        /// new position, shows the view modally and then returns that position.
        /// </summary>
        public GenericPosition ShowAddDialog(IView owner)
        {
            TypeTab.SelectedIndex = 0;
            Owner = (Window)owner;
            string newName = Properties.Resources.strDefaultPositionName;
            if (NamePositionDialog(Owner, Properties.Resources.strInputPositionNameTitle, Properties.Resources.strInputPositionName, ref newName, true))
            {
                GenericPosition newPos = new GenericPosition(newName);
                Positions.Add(newPos);
                Position = newPos;
                ShowDialog();
                return newPos;
            }
            return null;
        }

        /// <summary>
        /// Works like ShowAddDialog, but for the suntrack list and the suntrack tab.
        /// </summary>
        public SuntrackPosition ShowAddSuntrackDialog(IView owner)
        {
            TypeTab.SelectedIndex = 1;
            Owner = (Window)owner;
            string newName = Properties.Resources.strDefaultSuntrackPositionName;
            if (NameSunTrackPositionDialog(Owner, Properties.Resources.strInputSuntrackPositionNameTitle, Properties.Resources.strInputSuntrackPositionName, ref newName, true))
            {
                SuntrackPosition newPos = new SuntrackPosition(newName);
                SuntrackPositions.Add(newPos);
                SuntrackPosition = newPos;
                ShowDialog();
                return newPos;
            }
            return null;
        }

        public bool AskDeletePosition(IEnumerable<ZalnoTo.DomainModel.Function> affectedFunctions)
        {
            // Builds one "group->function" line per affected function. With no functions, an empty
            // string is placed into the confirmation text.
            string affected = "";
            foreach (var function in affectedFunctions)
            {
                affected += string.Format("{0}->{1}\n", function.OwnerGroup.Name, function.FullName);
            }
            // Returns true only when the user answers Yes.
            return MessageBox.Show(string.Format(Properties.Resources.strConfirmDeletePosition, affected), Properties.Resources.strConfirmDeleteTitle, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Forwards subscriptions on the interface's Closed event to the window's own Closed event.
        /// </summary>
        event EventHandler IPositionGenericCreateView.Closed
        {
            add
            {
                base.Closed += value;
            }
            remove
            {
                base.Closed -= value;
            }
        }

    }
}
