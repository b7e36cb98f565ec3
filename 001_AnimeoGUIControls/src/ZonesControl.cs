/*
 * Shows zones as a three-level tree: zone containers, subzone containers inside them, and actuator
 * containers inside subzones. Selection is not stored in this control. SelectedItems reads and
 * writes the IsSelected attached property on zone and subzone containers and reads
 * ActuatorContainer.IsSelected. ZoneSelected events from any descendant container update the
 * selection. Each top-level container gets its ReadOnly bound to this control's ReadOnly. Items
 * whose containers have not been generated are ignored in both directions.
 */
using ZalnoTo.DomainModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Documents;
using Utilities;
using System.Windows.Media.Animation;

namespace AnimeoGUIControls
{
    public class ZonesControl : ItemsControl, INotifyPropertyChanged, ISelection
    {
        public bool ReadOnly
        {
            get { return (bool)GetValue(ReadOnlyProperty); }
            set { SetValue(ReadOnlyProperty, value); }
        }
        public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register(
            "ReadOnly", typeof(bool), typeof(ZonesControl), new UIPropertyMetadata(false)
        );

        public static RoutedCommand NewComfortZoneCmd = new RoutedCommand("NewComfortZoneCmd",typeof(ZonesControl));
        public static RoutedCommand NewSecurityZoneCmd = new RoutedCommand("NewSecurityZoneCmd", typeof(ZonesControl));
        public static RoutedCommand UnassignCmd = new RoutedCommand("UnassignCmd", typeof(ZonesControl));

        /// <summary>
        /// Attached flag on zone and subzone containers; the SelectedItems setter writes it and the
        /// getter reads it.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.RegisterAttached(
           "IsSelected", typeof(bool), typeof(ZonesControl), new UIPropertyMetadata(false));

        public static void SetIsSelected(DependencyObject obj, bool value)
        {
            obj.SetValue(IsSelectedProperty, value);
        }
        public static bool GetIsSelected(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsSelectedProperty);
        }

#region constructor
        public ZonesControl()
        {
            this.Focusable = true;//nejde vybrat container bez toho ze je container focusable
            // Registered on the control itself, so it receives ZoneSelectedEvent bubbling up from
            // any nested container.
            this.AddHandler(ZoneContainer.ZoneSelectedEvent, new RoutedEventHandler(zoneSelected));
        }
        #endregion





        #region zoneHandling

        private void zoneSelected(object sender, RoutedEventArgs args)
        {
            ZoneSelectedEventArgs a = args as ZoneSelectedEventArgs;
            IModelObject source = a.OriginalSource as IModelObject;

            // The test is exact equality, so Ctrl+Shift counts as no Control. Without Control,
            // clicking an unselected item makes it the sole selection, while clicking an already
            // selected item keeps the current multi-selection.
            if (a.Key != ModifierKeys.Control)
                if (!SelectedItems.Contains(source))
                    this.SelectedItems = new List<IModelObject> { source };


        }




        /// <summary>
        /// Each top-level container is a SecZoneContainer whose ReadOnly follows this control's
        /// ReadOnly through a binding, so changing ReadOnly here updates every generated zone.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            SecZoneContainer zc = new SecZoneContainer();
            Binding b = new Binding("ReadOnly");
            b.Source = this;
            zc.SetBinding(ZoneContainer.ReadOnlyProperty, b);
            return zc;
        }
        #endregion
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        } 
        #endregion



        #region ISelection Members

        /// <summary>
        /// Within each zone, each subzone is added before its actuators and the zone comes after
        /// all its children. So a selected zone Z holding a selected subzone S with selected
        /// actuator A gives S, A, Z. Actuators are read only from subzone containers.
        /// </summary>
        public IEnumerable<IModelObject> SelectedItems
        {
            get
            {
                List<IModelObject> result = new List<IModelObject>();
                foreach (object moZone in this.Items)
                {
                    ZoneContainer zc =
                        this.ItemContainerGenerator.ContainerFromItem(moZone) as ZoneContainer;
                    if (zc != null)
                    {
                        foreach (object moSubZone in zc.Items)
                        {
                            ZoneContainer sc =
                                zc.ItemContainerGenerator.ContainerFromItem(moSubZone) as ZoneContainer;
                            if (sc != null)
                            {
                                if ((bool)sc.GetValue(IsSelectedProperty))
                                    result.Add(moSubZone as IModelObject);
                                foreach (object moActuator in sc.Items)
                                {
                                    ActuatorContainer ac =
                                        sc.ItemContainerGenerator.ContainerFromItem(moActuator) as ActuatorContainer;
                                    if (ac != null && ac.IsSelected)
                                        result.Add(moActuator as IModelObject);
                                }
                            }
                        }
                        if ((bool)zc.GetValue(IsSelectedProperty))
                            result.Add(moZone as IModelObject);
                    }
                }
                return result;

            }
            // Every generated zone and subzone is marked selected only if it is in value, so
            // missing items are deselected. Actuator containers are not touched, and value is
            // searched again for each container.
            set
            {
                foreach (Object moZone in this.Items)
                {
                    ZoneContainer zc =
                        this.ItemContainerGenerator.ContainerFromItem(moZone) as ZoneContainer;
                    if (zc != null)
                    {
                        SetIsSelected(zc, value.Contains(moZone as IModelObject));
                        foreach (Object moSubZone in zc.Items)
                        {
                            ZoneContainer sc =
                                zc.ItemContainerGenerator.ContainerFromItem(moSubZone) as ZoneContainer;
                            if (sc != null)
                                SetIsSelected(sc, value.Contains(moSubZone as IModelObject));
                        }
                    }
                }
            }
        }
        #endregion
    }
}
