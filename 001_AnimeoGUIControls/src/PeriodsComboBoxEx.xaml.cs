/*
 * Wraps a combo box that lists a TimePeriod collection, then a blank entry, then optional Manage
 * and Add entries. It keeps three views of the selection in step: the combo's selected item, the
 * Period property, and PeriodName, which holds the period's ID. Changes to the dependency
 * properties arrive through value-changed descriptors, not metadata callbacks. The
 * SelectionChanged handler turns picks of the extra entries into ManagePeriodsSelected or
 * AddPeriodSelected and then falls back to a real period, while the plain CLR properties rebuild
 * the item list and report through PropertyChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Utilities;
using ZalnoTo.DomainModel;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for PeriodsComboBox.xaml
    /// </summary>
    public partial class PeriodsComboBox : UserControl, INotifyPropertyChanged
    {
        public event EventHandler ManagePeriodsSelected;
        /// <summary>
        /// A handler may put a new period into the args' Object, and it then becomes the selection.
        /// The combo can only find it if it is also in TimePeriods, because the list is rebuilt
        /// from there.
        /// </summary>
        public event EventHandler<GenericEventArgs<TimePeriod>> AddPeriodSelected;

        private bool showManage = true;
        public bool ShowManage
        {
            get
            {
                return showManage;
            }
            set
            {
                showManage = value;
                // Rebuilds at once so the extra entries match the flag; like the other plain
                // setters here, it does not compare old and new values.
                RebuildItemsList();
                Changed("ShowManage");
            }
        }
        private bool showAdd = true;
        public bool ShowAdd
        {
            get
            {
                return showAdd;
            }
            set
            {
                showAdd = value;
                RebuildItemsList();
                Changed("ShowAdd");
            }
        }

        public static readonly DependencyProperty PeriodProperty = DependencyProperty.Register(
                                    "Period",
                                    typeof(TimePeriod),
                                    typeof(PeriodsComboBox),
                                    new UIPropertyMetadata(null));
        public TimePeriod Period
        {
            get
            {
                return (TimePeriod)GetValue(PeriodProperty);
            }
            set
            {
                SetValue(PeriodProperty, value);
            }
        }

        public static readonly DependencyProperty PeriodNameProperty = DependencyProperty.Register(
                                    "PeriodName",
                                    typeof(string),
                                    typeof(PeriodsComboBox),
                                    new UIPropertyMetadata(null));
        public string PeriodName
        {
            get
            {
                return (string)GetValue(PeriodNameProperty);
            }
            set
            {
                // Only writes through this wrapper raise PropertyChanged; binding writes go
                // straight to SetValue but still reach PeriodName_Changed through the descriptor.
                SetValue(PeriodNameProperty, value);
                Changed("PeriodName");
            }
        }

        /// <summary>
        /// Derived from Period, so Period_Changed raises its change notice by hand.
        /// </summary>
        public bool IsPeriodSelected
        {
            get
            {
                return Period != null;
            }
        }

        public static readonly DependencyProperty TimePeriodsProperty = DependencyProperty.Register(
                                        "TimePeriods",
                                        typeof(ICollection<TimePeriod>),
                                        typeof(PeriodsComboBox),
                                        new UIPropertyMetadata(null));

        public ICollection<TimePeriod> TimePeriods
        {
            get
            {
                return (ICollection<TimePeriod>)GetValue(TimePeriodsProperty);
            }
            set
            {
                SetValue(TimePeriodsProperty, value);
            }
        }

        private string manageItemText = "Manage...";
        public string ManageItemText
        {
            get
            {
                return manageItemText;
            }
            set
            {
                manageItemText = value;
                RebuildItemsList();
                Changed("ManageItemText");
            }
        }
        private string addItemText = "Add New...";
        public string AddItemText
        {
            get
            {
                return addItemText;
            }
            set
            {
                addItemText = value;
                RebuildItemsList();
                Changed("AddItemText");
            }
        }

        public PeriodsComboBox()
        {
            // create property descriptors
            DependencyPropertyDescriptor periodPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(PeriodProperty, typeof(PeriodsComboBox));
            // assign it the handler with following function
            periodPropertyDescriptor.AddValueChanged(this, Period_Changed);

            DependencyPropertyDescriptor timePeriodsPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(TimePeriodsProperty, typeof(PeriodsComboBox));
            timePeriodsPropertyDescriptor.AddValueChanged(this, TimePeriods_Changed);

            DependencyPropertyDescriptor periodNamePropertyDescriptor = DependencyPropertyDescriptor.FromProperty(PeriodNameProperty, typeof(PeriodsComboBox));
            periodNamePropertyDescriptor.AddValueChanged(this, PeriodName_Changed);

            // Combo is created here, so RebuildItemsList and every handler that touches Combo need
            // this call to have run first.
            InitializeComponent();

            RebuildItemsList();
            // Bindings on the combo resolve against this control's properties.
            Combo.DataContext = this;
        }

        /// <summary>
        /// Trace: with TimePeriods {A, B}, nothing selected, and Period set to an unlisted C,
        /// IndexOf gives -1, so the fallback selects A, and SelectionChanged then sets Period to A.
        /// </summary>
        private void Period_Changed(object sender, EventArgs e)
        {
            ICollection<TimePeriod> timePeriods = TimePeriods;

            if (Period != null)
                Combo.SelectedIndex = Combo.Items.IndexOf(Period);

            if (Combo.SelectedIndex < 0 && timePeriods != null && timePeriods.Count > 0)
                Combo.SelectedIndex = Combo.Items.IndexOf(timePeriods.FirstOrDefault());

            // Reads Period again, so a change made by the fallback above is what the name follows;
            // the new name then runs SetPeriodFromName, which looks the same period up by ID.
            PeriodName = (Period == null) ? (null) : (Period.ID);

            Changed("IsPeriodSelected");
        }

        private void PeriodName_Changed(object sender, EventArgs e)
        {
            SetPeriodFromName();
        }

        /// <summary>
        /// Leaves Period alone while no list is set, so a name given early is resolved later by
        /// TimePeriods_Changed. Once a list exists, a name that matches no ID sets Period to null,
        /// and among duplicate IDs the first wins.
        /// </summary>
        private void SetPeriodFromName()
        {
            ICollection<TimePeriod> timePeriods = TimePeriods;

            if (timePeriods == null)
                return;

            Period = timePeriods.FirstOrDefault(tp => tp.ID == PeriodName);
        }

        /// <summary>
        /// Forgets the remembered period, since it came from the old list, then rebuilds,
        /// re-resolves Period from the stored name, and defaults to the first period if nothing is
        /// selected.
        /// </summary>
        private void TimePeriods_Changed(object sender, EventArgs e)
        {
            ICollection<TimePeriod> timePeriods = TimePeriods;

            lastTimePeriod = null;

            RebuildItemsList();

            SetPeriodFromName();

            if (Combo.SelectedIndex < 0 && timePeriods != null && timePeriods.Count > 0)
                Combo.SelectedIndex = Combo.Items.IndexOf(timePeriods.FirstOrDefault());
        }

        /// <summary>
        /// Last real period chosen; picks of the blank, Manage or Add entries fall back to it.
        /// </summary>
        private TimePeriod lastTimePeriod = null;
        /// <summary>
        /// Extra entries are recognized only by Name, compared with "" and the current texts, so a
        /// real period with one of those names is handled as that entry.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TimePeriod timePeriod = Combo.SelectedItem as TimePeriod;

            if (timePeriod != null)
            {
                if (timePeriod.Name == "")
                {
                    timePeriod = lastTimePeriod;
                }
                else if (timePeriod.Name == ManageItemText)
                {
                    if (ManagePeriodsSelected != null)
                        ManagePeriodsSelected(this, new EventArgs());

                    timePeriod = lastTimePeriod; // restore last selected
                    // Re-adds all entries from TimePeriods, so periods the handler changed show up
                    // before the fallback is reselected.
                    RebuildItemsList();
                }
                else if (timePeriod.Name == AddItemText)
                {
                    GenericEventArgs<TimePeriod> newPeriodEventArgs = new GenericEventArgs<TimePeriod>(null);
                    if (AddPeriodSelected != null)
                        AddPeriodSelected(this, newPeriodEventArgs);

                    if (newPeriodEventArgs.Object != null)
                        timePeriod = newPeriodEventArgs.Object; // set as selected
                    else
                        timePeriod = lastTimePeriod; // restore last selected

                    RebuildItemsList();
                }
            }

            // Setting Period runs Period_Changed; the explicit index then puts the combo on the
            // chosen period, or clears it to -1 when Period is null or not listed.
            lastTimePeriod = timePeriod;
            Period = timePeriod;
            Combo.SelectedIndex = Combo.Items.IndexOf(Period);
        }

        /// <summary>
        /// With two periods and both flags on, the periods sit at indices 0 and 1, the blank entry
        /// at 2, Manage at 3 and Add at 4. The extra entries are new TimePeriod objects on each
        /// rebuild.
        /// </summary>
        private void RebuildItemsList()
        {
            Combo.Items.Clear();

            if (TimePeriods != null)
                foreach (TimePeriod timePeriod in TimePeriods)
                    Combo.Items.Add(timePeriod);

            Combo.Items.Add(new TimePeriod(""));
            if (showManage)
                Combo.Items.Add(new TimePeriod(ManageItemText));
            if (showAdd)
                Combo.Items.Add(new TimePeriod(AddItemText));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

    }
}
