/*
 * Shows three sensor lists (outside, inside and local) in a tab control, each list sorted by
 * sensor name. Setting any of the three list properties runs its change handler. The handler adds
 * a name sort to the list's default view once, raises PropertyChanged for the matching visibility
 * flag, and moves the selection to the first visible tab. Selected and SensorDoubleClicked map the
 * current tab or list back to sensors, and tab indexes 0, 1 and 2 are taken to mean outside,
 * inside and local. LayoutRoot is bound to the control itself, so its bindings read these
 * properties directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalnoTo.DomainModel;
using System.Windows.Data;

namespace AnimeoGUIControls
{
    public partial class SensorAllocationControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The three sensor lists default to null, which hides their tab. Changes run the
        /// matching _Changed handler.
        /// </summary>
        public static readonly DependencyProperty OutsideSensorsProperty = DependencyProperty.Register(
                                                                                                    "OutsideSensors",
                                                                                                    typeof(IEnumerable<Sensor>),
                                                                                                    typeof(SensorAllocationControl),
                                                                                                    new UIPropertyMetadata(null, (d, e) => ((SensorAllocationControl)d).OutsideSensors_Changed(d, EventArgs.Empty)));

        /// <summary>
        /// Same shape as OutsideSensorsProperty: the callback ignores the old and new values and
        /// rereads InsideSensors through the CLR property.
        /// </summary>
        public static readonly DependencyProperty InsideSensorsProperty = DependencyProperty.Register(
                                                                                                    "InsideSensors",
                                                                                                    typeof(IEnumerable<Sensor>),
                                                                                                    typeof(SensorAllocationControl),
                                                                                                    new UIPropertyMetadata(null, (d, e) => ((SensorAllocationControl)d).InsideSensors_Changed(d, EventArgs.Empty)));

        public static readonly DependencyProperty LocalSensorsProperty = DependencyProperty.Register(
                                                                                                    "LocalSensors",
                                                                                                    typeof(IEnumerable<Sensor>),
                                                                                                    typeof(SensorAllocationControl),
                                                                                                    new UIPropertyMetadata(null, (d, e) => ((SensorAllocationControl)d).LocalSensors_Changed(d, EventArgs.Empty)));

        /// <summary>
        /// Template for one sensor row, default null; no callback, so changing it needs nothing
        /// rebuilt here.
        /// </summary>
        public static readonly DependencyProperty SensorTemplateProperty = DependencyProperty.Register(
                                                                                                    "SensorTemplate",
                                                                                                    typeof(DataTemplate),
                                                                                                    typeof(SensorAllocationControl),
                                                                                                    new UIPropertyMetadata(null));

        /// <summary>
        /// Raised from any of the three lists' double-click handlers with that list's selected
        /// sensor, never with a null sensor.
        /// </summary>
        public event EventHandler<SensorEventArgs> SensorDoubleClicked;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Protected so a subclass can raise notifications for its own computed properties; with no
        /// subscriber nothing happens.
        /// </summary>
        protected void Changed(string property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(property));
            }
        }

        public IEnumerable<Sensor> OutsideSensors
        {
            get
            {
                return (IEnumerable<Sensor>)GetValue(OutsideSensorsProperty);
            }
            set
            {
                SetValue(OutsideSensorsProperty, value);
            }
        }

        public IEnumerable<Sensor> InsideSensors
        {
            get
            {
                return (IEnumerable<Sensor>)GetValue(InsideSensorsProperty);
            }
            set
            {
                SetValue(InsideSensorsProperty, value);
            }
        }

        public IEnumerable<Sensor> LocalSensors
        {
            get
            {
                return (IEnumerable<Sensor>)GetValue(LocalSensorsProperty);
            }
            set
            {
                SetValue(LocalSensorsProperty, value);
            }
        }

        public DataTemplate SensorTemplate
        {
            get
            {
                return (DataTemplate)GetValue(SensorTemplateProperty);
            }
            set
            {
                SetValue(SensorTemplateProperty, value);
            }
        }

        /// <summary>
        /// SensorAllocationControl constructor
        /// </summary>
        public SensorAllocationControl()
        {
            InitializeComponent();

            // Only LayoutRoot gets the control as its DataContext, so bindings inside it resolve
            // against these properties while the control's own DataContext stays whatever its
            // parent supplies.
            this.LayoutRoot.DataContext = this;
        }

        void OutsideSensors_Changed(object sender, EventArgs e)
        {
            // GetDefaultView returns null for a null list, which the check below handles. The
            // default view is shared by every binding to the same collection, so the sort applies
            // wherever that list is shown.
            ICollectionView view = CollectionViewSource.GetDefaultView(OutsideSensors);
            // The guard keeps sorts from piling up when the same collection is set again, since
            // its default view already carries the Name sort from the first time.
            if (view != null && view.SortDescriptions.Count < 1)
            {
                view.SortDescriptions.Add(new SortDescription { PropertyName = "Name" });
            }

            // Raised before SetSelectedTab, which reads tab Visibility, so anything bound to
            // IsOutsideVisible reacts to the new list before the tab is chosen.
            Changed("IsOutsideVisible");
            SetSelectedTab();
        }

        void InsideSensors_Changed(object sender, EventArgs e)
        {
            // Same steps as OutsideSensors_Changed, applied to InsideSensors.
            ICollectionView view = CollectionViewSource.GetDefaultView(InsideSensors);
            if (view != null && view.SortDescriptions.Count < 1)
            {
                view.SortDescriptions.Add(new SortDescription { PropertyName = "Name" });
            }

            Changed("IsInsideVisible");
            SetSelectedTab();
        }

        /// <summary>
        /// Same steps as OutsideSensors_Changed, applied to LocalSensors.
        /// </summary>
        void LocalSensors_Changed(object sender, EventArgs e)
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(LocalSensors);
            if (view != null && view.SortDescriptions.Count < 1)
            {
                view.SortDescriptions.Add(new SortDescription { PropertyName = "Name" });
            }

            Changed("IsLocalVisible");
            SetSelectedTab();
        }

        public bool IsInsideVisible
        {
            get
            {
                // Count() walks the whole sequence when it isn't a collection. This is true only
                // for a non-null list with at least one sensor, so an empty list counts as hidden
                // too.
                return this.InsideSensors != null && this.InsideSensors.Count() > 0;
            }
        }
        public bool IsOutsideVisible
        {
            get
            {
                return this.OutsideSensors != null && this.OutsideSensors.Count() > 0;
            }
        }
        public bool IsLocalVisible
        {
            get
            {
                return this.LocalSensors != null && this.LocalSensors.Count() > 0;
            }
        }

        /// <summary>
        /// The selected items of the list on the current tab. Index 0 is outside, 1 is inside and 2
        /// is local. With no tab selected (index -1) the result is null.
        /// </summary>
        public IList Selected
        {
            get
            {
                if(this.Tabs.SelectedIndex == 0)
                {
                    return this.OutsideList.SelectedItems;
                }
                else if(this.Tabs.SelectedIndex == 1)
                {
                    return this.InsideList.SelectedItems;
                }
                else if(this.Tabs.SelectedIndex == 2)
                {
                    return this.LocalList.SelectedItems;
                }

                return null;
            }
        }
        
        private void OutsideList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Uses the list's selected item, not the item under the pointer, so a double-click on
            // empty space still reports whatever is selected. Nothing fires when the selection is
            // empty or isn't a Sensor.
            Sensor sensor = this.OutsideList.SelectedItem as Sensor;
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call can't leave it null.
            EventHandler<SensorEventArgs> handler = this.SensorDoubleClicked;
            if(sensor != null && handler != null)
            {
                handler(this, new SensorEventArgs { Sensor = sensor });
            }
        }

        private void InsideList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Sensor sensor = this.InsideList.SelectedItem as Sensor;
            EventHandler<SensorEventArgs> handler = this.SensorDoubleClicked;
            if (sensor != null && handler != null)
            {
                handler(this, new SensorEventArgs { Sensor = sensor });
            }
        }

        private void LocalList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Sensor sensor = this.LocalList.SelectedItem as Sensor;
            EventHandler<SensorEventArgs> handler = this.SensorDoubleClicked;
            if (sensor != null && handler != null)
            {
                handler(this, new SensorEventArgs { Sensor = sensor });
            }
        }

        /// <summary>
        /// Picks the first tab in item order whose Visibility is Visible. If every tab is hidden or
        /// collapsed, FirstOrDefault gives null and no tab stays selected.
        /// </summary>
        private void SetSelectedTab()
        {
            this.Tabs.SelectedItem = this.Tabs.Items.OfType<TabItem>().FirstOrDefault(ti => ti.Visibility == Visibility.Visible);
        }
    }
}
