/*
 * A WPF wizard page where the user enters a floor count and a motor count per floor for one
 * facade. Typing a number, or setting NumFloors, NumPerFloor or FloorNames, goes through
 * RebuildFloors, which grows or shrinks the bound FloorMotors collection. The getters read the
 * rows back as arrays, in collection order. Every text comes from a TextCatalog resource, and a
 * catalog change re-raises the NumFloors notification. Floors gives a floor-name combo box the
 * names already used on the Buco's facades plus those typed here, so Buco must be set before
 * Floors is read.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using System.ComponentModel;
using I18n;
using System.Collections.Generic;
using System.Linq;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard
{
    public partial class MotorsPerFloorView : UserControl, IMotorsPerFloorView, INotifyPropertyChanged
    {
        private TextCatalog Catalog;

        private string facadeName;

        public ObservableCollection<FloorMotors> MotorsPerFloor { get; set; }

        /// <summary>
        /// The collection and catalog are created before InitializeComponent, so bindings on
        /// LayoutRoot find them when the DataContext is set to this control.
        /// </summary>
        public MotorsPerFloorView()
        {
            MotorsPerFloor = new ObservableCollection<FloorMotors>();
            Catalog = (TextCatalog)App.Current.Resources["MotorsPerFloorCatalog"];
            InitializeComponent();
            LayoutRoot.DataContext = this;
            Catalog.CatalogUpdated += CatalogUpdated;
        }

        // For the Catalog to refresh the window in case of a language change
        private void CatalogUpdated(TextCatalog catalog)
        {
            // Setting 0 does not clear the rows, because the NumFloors setter skips RebuildFloors
            // for values of 0 or less. Restoring the old count leaves the rows as they are, so the
            // pair only raises the NumFloors notification twice.
            int numFloors = NumFloors;
            NumFloors = 0;
            NumFloors = numFloors;
        }

        // Text field events forward
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text that isn't an integer is ignored. Zero or negative values reach the setter,
            // which only raises a notification for them.
            int newNumFloors;
            if (Int32.TryParse(NumTextBox.Text, out newNumFloors))
                NumFloors = newNumFloors;
        }

        // Таке care of replacing the facade motors label.
        public string FacadeNumMotorsText { get { return string.Format(Catalog["NumFloorsLabel"].Text, facadeName); } }

        // Rebuild the floor view items according to the new number of floors
        private void RebuildFloors(int value)
        {
            // Rows are added and removed at index 0, so the collection runs from the top floor
            // down. Shrinking drops the highest floors. Growing from 0 to 3 inserts floors
            // numbered 1, 2, 3, each at the front, which leaves the order 3, 2, 1.
            if (value < 0)
                return;

            // First, erase the exceeding floors
            while (value < MotorsPerFloor.Count)
                MotorsPerFloor.RemoveAt(0);

            // Then, insert blank floors
            int defaultNum = GetMaxNum();
            // The default is computed once before the loop, so every new floor gets the same value
            // taken from the rows that already existed.
            while (value > MotorsPerFloor.Count)
            {
                // The number is the count before insertion plus one, so each new floor is numbered
                // just above the existing ones.
                string newFloorName = string.Format(Catalog["DefaultFloorName"].Text, MotorsPerFloor.Count + 1);
                MotorsPerFloor.Insert(0, new FloorMotors { NumMotors = defaultNum, FloorName = newFloorName });
            }
        }

        // Return the highest number of motors in the floors
        private int GetMaxNum()
        {
            // Rows with 2, 5 and 4 motors give 5. An empty collection, or one where every row has
            // zero motors, gives 3.
            int max = 0;
            foreach (FloorMotors floorMotors in MotorsPerFloor)
                if (max < floorMotors.NumMotors)
                    max = floorMotors.NumMotors;

            if (max > 0)
                return max;
            else
                return 3; // Default value
        }

        #region IMotorsPerFloorView Members

        public bool Visible
        {
            get => Visibility == Visibility.Visible;
            // False collapses the control, so it takes no layout space rather than just being
            // hidden.
            set
            {
                if (value)
                    Visibility = Visibility.Visible;
                else
                    Visibility = Visibility.Collapsed;
            }
        }

        public void Dispatch(Action act)
        {
            // The action runs at once on the UI thread, and is otherwise marshalled there
            // synchronously, so the caller waits for it to finish.
            if (Dispatcher.CheckAccess())
                act.Invoke();
            else
                Dispatcher.Invoke(act, null);
        }

        #endregion IMotorsPerFloorView Members

        #region IView Members

        public string Header => Catalog["Header"].Text;

        #endregion IView Members

        private void Changed(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region IMotorsPerFloorView Members

        public string FacadeName
        {
            get => facadeName;
            set
            {
                // The label text embeds the facade name, so FacadeNumMotorsText is also reported
                // as changed.
                facadeName = value;
                Changed("FacadeName");
                Changed("FacadeNumMotorsText");
            }
        }

        public int NumFloors
        {
            get => MotorsPerFloor.Count;
            set
            {
                // Values of 0 or less leave the rows unchanged but still raise NumFloors, so a
                // bound text box gets a change notification.
                if (value > 0)
                    RebuildFloors(value);
                Changed("NumFloors");
            }
        }

        public int[] NumPerFloor
        {
            get
            {
                int[] numPerFloor = new int[MotorsPerFloor.Count];

                int i = 0;
                foreach (FloorMotors mpf in MotorsPerFloor)
                    numPerFloor[i++] = mpf.NumMotors;

                return numPerFloor;
            }
            set
            {
                // After the rebuild the collection holds exactly value.Count() rows, so value[i]
                // lines up with the rows in top-down order. Rows that already existed keep their
                // place and are overwritten.
                RebuildFloors(value.Count());
                Changed("NumFloors");

                int i = 0;
                foreach (FloorMotors mpf in MotorsPerFloor)
                    mpf.NumMotors = value[i++];
            }
        }

        public string[] FloorNames
        {
            get
            {
                string[] floorNames = new string[MotorsPerFloor.Count];

                int i = 0;
                foreach (FloorMotors mpf in MotorsPerFloor)
                    floorNames[i++] = mpf.FloorName;

                return floorNames;
            }
            set
            {
                // This follows the same rebuild-then-overwrite order as NumPerFloor, so passing
                // both arrays in the same order pairs each name with its motor count.
                RebuildFloors(value.Count());
                Changed("NumFloors");

                int i = 0;
                foreach (FloorMotors mpf in MotorsPerFloor)
                    mpf.FloorName = value[i++];
            }
        }

        public bool ShowLimitsWarning()
        {
            return MessageBox.Show(Catalog["LimitsWarningMessage"].Text,
                                   Catalog["LimitsWarningHeader"].Text,
                                   MessageBoxButton.YesNo,
                                   MessageBoxImage.Question)
                   ==
                   MessageBoxResult.Yes;
        }

        /// <summary>
        /// Unlike the other dialogs, this text is built inline rather than taken from the catalog.
        /// It returns true only when the user answers Yes.
        /// </summary>
        public bool ShowTooFewMotorsToConfigure(int numLeftToConfigure, int facadeNumWindows)
        {
            return MessageBox.Show($"You have only {numLeftToConfigure} motors to configure, but this facade has {facadeNumWindows} windows. Do you want to continue anyway?",
                                   "Insufficient motors",
                                   MessageBoxButton.YesNo,
                                   MessageBoxImage.Question)
                   ==
                   MessageBoxResult.Yes;
        }

        #endregion IMotorsPerFloorView Members

        #region IFloorSource Members

        public BuCo Buco { get; set; }

        /// <summary>
        /// Union already removes duplicates, so a name used on several facades or rows appears
        /// once.
        /// </summary>
        public IEnumerable<string> Floors => Buco.Facades.SelectMany(f => f.Floors).Select(f => f.Name).Union(MotorsPerFloor.Select(mpf => mpf.FloorName)).Distinct();
        #endregion

        private void FullyTemplatedComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Raising Floors makes a bound combo box re-query the list, so a name just typed on
            // one row becomes a choice for the others.
            Changed("FloorName");
            Changed("Floors");
        }

        // The object to bind to the list/grid
        public class FloorMotors : INotifyPropertyChanged
        {
            /// <summary>
            /// Each row raises its own notifications, so editing a row's name or count updates the
            /// grid without touching the outer collection.
            /// </summary>
            private string floorName;
            private int    numMotors;

            public string FloorName
            {
                get => floorName;
                set
                {
                    floorName = value;
                    Changed("FloorName");
                }
            }

            public int NumMotors
            {
                get => numMotors;
                set
                {
                    numMotors = value;
                    Changed("NumMotors");
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private void Changed(string property)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
