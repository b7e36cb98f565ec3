using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZalnoTo.DomainModel;
using AnimeoGUIControls.CustomControls;
using Utilities.DnD;
using System.Windows.Data;

namespace AnimeoGUIControls
{
    public partial class SensorSelectionDialog : CustomWindow, INotifyPropertyChanged, IDropObjectProvider
    {
        private List<Sensor> outsideSensors;
        /// <summary>
        /// all available outside sensors: get the list of outside sensors found by BuCom (ModelManager)
        /// </summary>
        public List<Sensor> OutsideSensors
        {
            get { return outsideSensors; }
            set
            {
                // OutsideSensors also re-raises AvailableOutsideSensors because that list is
                // computed from this one. Without it, the bound available list keeps showing the
                // old set.
                outsideSensors = value;
                Changed("OutsideSensors");
                Changed("AvailableOutsideSensors");
            }
        }
        private List<Sensor> insideSensors;
        /// <summary>
        /// all available inside sensors: get the list of inside sensors found by BuCom (ModelManager)
        /// </summary>
        public List<Sensor> InsideSensors
        {
            get { return insideSensors; }
            set
            {
                // This has the same pairing as OutsideSensors. The derived AvailableInsideSensors
                // must be re-notified.
                insideSensors = value;
                Changed("InsideSensors");
                Changed("AvailableInsideSensors");
            }
        }
        private List<Sensor> localSensors;
        /// <summary>
        /// all available local sensors: get the list of local sensors found by BuCom (ModelManager)
        /// </summary>
        public List<Sensor> LocalSensors
        {
            get { return localSensors; }
            set
            {
                // This has the same pairing as OutsideSensors. The derived AvailableLocalSensors
                // must be re-notified.
                localSensors = value;
                Changed("LocalSensors");
                Changed("AvailableLocalSensors");
            }
        }

        /// <summary>
        /// currently selected sensors (after SelectDialog is closed).
        /// </summary>
        public ObservableCollection<Sensor> Selected { get; set;}

        /// <summary>
        /// all outside sensors which are not selected
        /// </summary>
        public IEnumerable<Sensor> AvailableOutsideSensors
        {
            get
            {
                // This returns null, not an empty list, while either list is unset. A sensor with
                // Use false never shows up. Except compares by Sensor equality and the result is
                // lazy, so it is recomputed on every binding read. Example: outside {B, A, C(Use
                // false)} with Selected {B} yields just A.
                if (OutsideSensors != null && Selected != null)
                {
                    // all active outside sensors, that are not already in the selected, are available 
                    return OutsideSensors.Where(s => s.Use).Except(Selected).OrderBy(s => s.Name);
                }
                return null;
            }
        }

        /// <summary>
        /// all inside sensors which are not selected
        /// </summary>
        public IEnumerable<Sensor> AvailableInsideSensors
        {
            get
            {
                // The rules are the same as AvailableOutsideSensors: null while unset, only
                // sensors with Use set, minus Selected, ordered by name.
                if (InsideSensors != null && Selected != null)
                {
                    // all active inside sensors, that are not already in the selected, are available 
                    return InsideSensors.Where(s => s.Use).Except(Selected).OrderBy(s => s.Name);
                }
                return null;
            }
        }
        /// <summary>
        /// all local sensors which are not selected
        /// </summary>
        public IEnumerable<Sensor> AvailableLocalSensors
        {
            get
            {
                // The rules are the same as AvailableOutsideSensors: null while unset, only
                // sensors with Use set, minus Selected, ordered by name.
                if(LocalSensors != null && Selected != null)
                {
                    // all active local sensors, that are not already in the selected, are available 
                    return LocalSensors.Where(s => s.Use).Except(Selected).OrderBy(s => s.Name);
                }
                return null;
            }
        }

        #region c'tor
        /// <summary>
        /// sets the data context and wires drag and drop between the selected and the available sensors.
        /// </summary>
        public SensorSelectionDialog()
        {
            InitializeComponent();

            // The contexts are set after InitializeComponent so the Selected and Available
            // bindings of both controls resolve against this dialog.
            SelectedCtrl.DataContext = this;
            AvailableCtrl.DataContext = this;

            // Drag and Drop
            DragSource ds = new DragSource(this, this)
            {
                Effects = DragDropEffects.Move,
                DragScope = LayoutRoot,
                CaptureMouse = false,
            };

            // Both targets share dndAccept, so any sensor may be dropped on either side. The
            // side-specific Drop handler decides what happens.
            DropTarget dt1 = new DropTarget(SelectedCtrl)
            {
                Accepts = dndAccept,
                Drop = dndDropSelected,
            };
            DropTarget dt2 = new DropTarget(AvailableCtrl)
            {
                Accepts = dndAccept,
                Drop = dndDropAvailable,
            };
        }
        #endregion

        #region event handler
        /// <summary>
        /// if the user clicks the button 'Auswählen', do: close dialog manually
        /// set dialog result to true to let the outside know that something was selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns true only on this path. Cancel leaves it unset, yet Selected
            // still holds whatever was moved, so callers must check the result.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// whenever the user double clicks on a sensor in AvailableCtrl, the sensor
        /// is added to the selected item list.
        /// </summary>
        /// <param name="e"></param>
        private void AvailableCtrl_SensorDoubleClicked(object sender, SensorEventArgs e)
        {
            // This guard keeps each sensor in Selected at most once. Remove takes out only one
            // instance, so a duplicate would stay selected.
            if (Selected.Contains(e.Sensor)) return;
            
            Selected.Add(e.Sensor);
            // All three lists are re-notified because the sensor may belong to any of them.
            // Selected updates its own list as an ObservableCollection.
            Changed("AvailableOutsideSensors");
            Changed("AvailableInsideSensors");
            Changed("AvailableLocalSensors");
        }

        /// <summary>
        /// whenever the user double clicks a sensor in SelectedCtrl, the sensor is
        /// removed from the selected items.
        /// </summary>
        /// <param name="e"></param>
        private void SelectedCtrl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // With Extended selection this is the first selected item. It is null when the
            // double-click hits no item, and then nothing is removed.
            Sensor sensor = SelectedCtrl.SelectedItem as Sensor;

            if (sensor != null)
            {
                Selected.Remove(sensor);
                Changed("AvailableOutsideSensors");
                Changed("AvailableInsideSensors");
                Changed("AvailableLocalSensors");
            }
        }

        /// <summary>
        /// use the selected sensors.
        /// </summary>
        /// <param name="e"></param>
        private void UseSensorsButton_Click(object sender, RoutedEventArgs e)
        {
            if (AvailableCtrl.Selected != null)
            {
                foreach (var item in AvailableCtrl.Selected)
                {
                    Sensor sensor = item as Sensor;
                    if (sensor != null) Selected.Add(sensor);
                }
                Changed("AvailableOutsideSensors");
                Changed("AvailableInsideSensors");
                Changed("AvailableLocalSensors");
            }
        }

        /// <summary>
        /// remove the selected sensors from the selected sensors.
        /// </summary>
        /// <param name="e"></param>
        private void DontUseSensorsButton_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItems cannot be taken, because removing items
            // from SelectedCtrl changes its Selected Items.. and an 
            // exception is thrown "collection changed".
            List<Sensor> items = new List<Sensor>();
            foreach (var item in SelectedCtrl.SelectedItems)
            {
                Sensor sensor = item as Sensor;
                if (sensor != null)
                {
                    items.Add(sensor);
                }
            }

            foreach (var item in items)
            {
                Selected.Remove(item);
            }
            Changed("AvailableOutsideSensors");
            Changed("AvailableInsideSensors");
            Changed("AvailableLocalSensors");
        }

        #region D'n'D
        /// <summary>
        /// Only a Sensor payload is accepted, and as Move. A drag started on an element whose
        /// DataContext is not a Sensor carries null and is refused.
        /// </summary>
        private DragDropEffects dndAccept(DropEventArgs e)
        {
            Sensor sensor = e.Obj.Object as Sensor;
            if (sensor != null)
            {
                return DragDropEffects.Move;
            }
            return DragDropEffects.None;
        }

        private DragDropEffects dndDropSelected(DropEventArgs e)
        {
            Sensor sensor = e.Obj.Object as Sensor;
            // A sensor already selected, for example one dragged within the selected list, is
            // refused with None so it is not added twice.
            if (sensor != null && !Selected.Contains(sensor))
            {
                Selected.Add(sensor);
                Changed("Selected");
                Changed("AvailableOutsideSensors");
                Changed("AvailableInsideSensors");
                Changed("AvailableLocalSensors");
                return DragDropEffects.Move;
            }
            return DragDropEffects.None;
        }

        private DragDropEffects dndDropAvailable(DropEventArgs e)
        {
            Sensor sensor = e.Obj.Object as Sensor;
            // Remove returns false for a sensor that was never selected, for example one dragged
            // within the available list. The drop still reports Move.
            if (sensor != null)
            {
                Selected.Remove(sensor);
                Changed("Selected");
                Changed("AvailableOutsideSensors");
                Changed("AvailableInsideSensors");
                Changed("AvailableLocalSensors");
                return DragDropEffects.Move;
            }
            return DragDropEffects.None;
        }
        #endregion
        #endregion

        #region INotifyPropertyChanged Member

        /// <summary>
        /// this property must be here, else no change will be notified in the GUI!
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// calls the PropertyChanged event.
        /// </summary>
        /// <param name="property"></param>
        private void Changed(string property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(property));
        }

        #endregion

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // The sort lives on the default view, so the list shows names ascending while Selected
            // keeps insertion order. The count check stops each activation from stacking another
            // identical sort.
            ICollectionView view = CollectionViewSource.GetDefaultView(SelectedCtrl.ItemsSource);
            if (view != null && view.SortDescriptions.Count == 0)
            {
                view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        #region IDropObjectProvider Member

        /// <summary>
        /// The payload is the clicked element's DataContext, which is the Sensor for a list item
        /// and null elsewhere.
        /// </summary>
        public DropObject GetDropObject(DragSource source, FrameworkElement sourceElement, FrameworkElement originalSourceElement)
        {
            // originalSourceElement is the element that has been clicked.
            return new DropObject(source, originalSourceElement.DataContext as Sensor);
        }

        #endregion
    }
}
