using ZalnoTo.DomainModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for SensorSelectionControl.xaml
    /// </summary>
    public partial class SensorSelectionControl : UserControl, INotifyPropertyChanged
    {
        public event EventHandler SensorsUpdated;

        /// <summary>
        /// Identifies the BuCo dependency property.
        /// </summary>
        public static readonly DependencyProperty BuCoProperty = DependencyProperty.Register("BuCo",
        typeof(BuCo), typeof(SensorSelectionControl),
        new UIPropertyMetadata(null, (d, e) => ((SensorSelectionControl)d).BuCo_Changed(d, EventArgs.Empty)));

        /// <summary>
        /// Identifies the SensorType dependency property.
        /// </summary>
        public static readonly DependencyProperty SensorTypeProperty = DependencyProperty.Register("SensorType",
            typeof(SensorType), typeof(SensorSelectionControl),
            new UIPropertyMetadata(SensorType.Any));

        /// <summary>
        /// Identifies the Selected dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedProperty = DependencyProperty.Register("Selected",
            typeof(ICollection<SensorParameter>), typeof(SensorSelectionControl),
            // This only fires when the collection itself is replaced, not when items are added or
            // removed.
            new UIPropertyMetadata(null, (d, e) => ((SensorSelectionControl)d).Selected_Changed(d, EventArgs.Empty)));

        /// <summary>
        /// Gets or sets the BuCo object that the control works with.
        /// </summary>
        public BuCo BuCo
        {
            get
            {
                return (BuCo)GetValue(BuCoProperty);
            }
            set
            {
                SetValue(BuCoProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the type of the sensors that should be selected.
        /// </summary>
        public SensorType SensorType
        {
            get
            {
                return (SensorType)GetValue(SensorTypeProperty);
            }
            set
            {
                SetValue(SensorTypeProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the currently selected sensors.
        /// </summary>
        public ICollection<SensorParameter> Selected
        {
            get
            {
                // The getter casts to ObservableCollection, so any value assigned to Selected must
                // be an ObservableCollection<SensorParameter> or null, or reading it throws
                // InvalidCastException.
                return (ObservableCollection<SensorParameter>)GetValue(SelectedProperty);
            }
            set
            {
                SetValue(SelectedProperty, value);
            }
        }

        /// <summary>
        /// Creates and initializes a new instance of the SensorSelectionControl class.
        /// </summary>
        public SensorSelectionControl()
        {
            InitializeComponent();
            // Only the list is bound to this control, so the UserControl's own DataContext stays
            // with the host.
            SelectedCtrl.DataContext = this;
        }
        /// <summary>
        /// Shows a SensorSelection dialog and updates the Selected property.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event argument.</param>
        private void Select_Click(object sender, RoutedEventArgs e)
        {
            SensorSelectionDialog dlg = new SensorSelectionDialog();
            List<Sensor> outsideList = new List<Sensor>();
            List<Sensor> insideList = new List<Sensor>();
            List<Sensor> localList = new List<Sensor>();
            IEnumerable<Hardware> outsideSb = BuCo.Sensorboxes.Where(sb => sb.IsOutsideSensorBox);
            IEnumerable<Hardware> insideSb = BuCo.Sensorboxes.Where(sb => sb.IsInsideSensorBox);
            foreach ( Sensor s in BuCo.Sensors)
            {
                // Any matches every type; any other value keeps only sensors of exactly
                // that type.
                if (SensorType == SensorType.Any || s.Type == SensorType)
                {
                    Hardware outside = outsideSb.FirstOrDefault(sb => sb.ID == s.HardwareID);
                    Hardware inside = insideSb.FirstOrDefault(sb => sb.ID == s.HardwareID);
                    // A sensor on an outdoor box is listed only as outdoor. A HardwareID that
                    // matches no outdoor or indoor box, such as a local input, is listed as local.
                    if (outside != null)
                    {
                        outsideList.Add(s);
                    }
                    else if (inside != null)
                    {
                        insideList.Add(s);
                    }
                    else
                    {
                        localList.Add(s);
                    }
                }
            }
            dlg.OutsideSensors = outsideList;
            dlg.InsideSensors = insideList;
            dlg.LocalSensors = localList;
            // Both BuCo and Selected must be set before the button is used. Stored IDs are mapped
            // to the current Sensor objects, and IDs no longer in BuCo.Sensors are left out.
            dlg.Selected = new ObservableCollection<Sensor>(Selected.Select(uis => BuCo.Sensors.FirstOrDefault(s => s.ID == uis.ID)).Where(s => s != null));

            dlg.ShowDialog();
            if (dlg.DialogResult.HasValue && dlg.DialogResult.Value)
            {
                // This must be built before the removals below, because it is the list that
                // decides which dialog picks are new and need an entry.
                List<Sensor> prevSelected = Selected.Select(uis => BuCo.Sensors.FirstOrDefault(s => s.ID == uis.ID)).Where(s => s != null).ToList();
                // An entry is dropped when its sensor is not among the dialog's picks; an ID with
                // no matching sensor in BuCo.Sensors maps to null and is dropped too.
                List<SensorParameter> removeList = Selected.Where(uis => !dlg.Selected.Contains(BuCo.Sensors.FirstOrDefault(s => s.ID == uis.ID))).ToList();
                foreach (SensorParameter item in removeList)
                {
                    Selected.Remove(item);
                }
                foreach (Sensor s in dlg.Selected)
                {
                    if (!prevSelected.Contains(s))
                    {
                        // Only sensors that were not selected before get a new entry, which starts
                        // enabled; entries that are kept retain their Enabled state.
                        SensorParameter uis = new SensorParameter() { Enabled = true, ID = s.ID };
                        Selected.Add(uis);
                    }
                }
                // Adding or removing items does not replace the Selected value, so
                // Selected_Changed does not run and the hint is updated here.
                NoSelectedText.Visibility = Selected.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
            }
            Selected = Selected;
            // This is raised even when the dialog is cancelled; the sender is the button and the
            // event args are null.
            if (SensorsUpdated != null)
            {
                SensorsUpdated(sender, null);
            }
        }
        /// <summary>
        /// Updates the visibility of the NoSelectedText according to how many sensor are selected.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event argument.</param>
        private void Selected_Changed(object sender, EventArgs e)
        {
            // Selected is null until the host assigns it.
            if (Selected == null)
            {
                return;
            }
            NoSelectedText.Visibility = Selected.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
        }
        /// <summary>
        /// Updates the BuCo object of the IDToDomainConverter.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event argument.</param>
        private void BuCo_Changed(object sender, EventArgs e)
        {
            IDToDomainConverter conv = (IDToDomainConverter)Resources["IDToDomainConverter"];
            // The item template shows each ID through this converter, so names can only resolve
            // after BuCo is set.
            conv.BuCo = BuCo;
        }
        /// <summary>
        /// Fires the SensorsUpdated event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event argument.</param>
        private void SensorEnable_Checked(object sender, RoutedEventArgs e)
        {
            // Both Checked and Unchecked come here, so a toggle in either direction is reported,
            // with the CheckBox as sender.
            if (SensorsUpdated != null)
            {
                SensorsUpdated(sender, null);
            }
        }

        #region INotifyProperty
        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(string property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null)
            {
                return;
            }
            handler(this, new PropertyChangedEventArgs(property));
        }
        #endregion
    }
}
