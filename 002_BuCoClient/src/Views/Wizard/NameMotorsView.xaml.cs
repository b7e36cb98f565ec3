/*
 * Hosts a WPF grid where the user names and configures the motors (actuators) of a facade, one
 * cell per opening. Assigning Facade pushes it into FacadeCtrl, refreshes the bound properties and
 * brings the location and product-type combo boxes into line with the actuators. Each cell control
 * carries its UIOpening in Tag, and the handlers use it to flip the Hovering, Selected and
 * Determined flags. The combo handlers write IsInside or EndProduct to every actuator.
 * ChangedIsInside and CheckEndProducts then read the actuators back and set the combos, which can
 * re-raise their SelectionChanged handlers.
 */
using I18n;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AnimeoGUIControls;
using System.Windows.Media;
using BuCoClient.Views;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;
using System.Windows.Data;

namespace BuCoClient.Views.Wizard
{


    /// <summary>
    /// Interaction logic for NameMotorsView.xaml
    /// </summary>
    public partial class NameMotorsView : UserControl, INameMotorsView, INotifyPropertyChanged
    {
        /// <summary>
        /// Text catalog for this view, loaded from application resources. Header reads its
        /// localized texts from it.
        /// </summary>
        private I18n.TextCatalog Catalog;

        /// <summary>
        /// Items for TypeCombo, with the string "Mixed" always at index 0 and the distinct end
        /// product types after it. CheckEndProducts relies on that index, and the type handlers
        /// treat a string selection as the mixed entry. A new collection is built on every get, so
        /// raising Changed("ProductTypes") makes the binding pick up the current types.
        /// </summary>
        public CompositeCollection ProductTypes
        {
            get
            {
                var collection1 = new CollectionContainer();
                collection1.Collection = new[] { "Mixed" };

                var collection2 = new CollectionContainer();
                collection2.Collection = AllEndProductTypes;

                return new CompositeCollection()
                {
                    collection1, collection2
                };
            }
        }

        /// <summary>
        /// Union of the AllowedEndProducts of all actuators, with duplicates removed. Returns an
        /// empty array while no facade is set.
        /// </summary>
        public IEnumerable<ZalnoTo.DomainModel.ActuatorType> AllEndProductTypes
        {
            get
            {
                if (Facade == null)
                    return new ZalnoTo.DomainModel.ActuatorType[0];

                var allAvailableEndProductTypes = Facade.Actuators.SelectMany(a =>
                {
                    return a.AllowedEndProducts;
                });

                var distinct = allAvailableEndProductTypes.Distinct();

                return distinct;
            }
        }

        /// <summary>
        /// Chooses the small cell template when the grid cannot give every cell 180 by 84 pixels,
        /// and the big one otherwise. For example, at ActualWidth 900, 900/180 = 5, so a floor with
        /// 6 openings switches to the small template. The same happens when ActualHeight / 84 is
        /// less than the floor count.
        /// </summary>
        public System.Windows.DataTemplate GetCorrectDataTemplateRef
        {
            get
            {
                const int MinCellWidth = 180;
                const int MinCellHeight = 84;
                if (Facade == null || FacadeCtrl == null || double.IsNaN(FacadeCtrl.ActualHeight) || double.IsNaN(FacadeCtrl.ActualWidth))
                {
                    return Resources["ActuatorCellTemplateBig"] as DataTemplate;
                }

                // The width test uses the widest floor, and the height test counts all floors.
                var maxOpenings = 0;
                var maxFloors = 0;
                foreach (var f in Facade.Floors)
                {
                    maxFloors++;
                    if (f.Openings.Count > maxOpenings)
                    {
                        maxOpenings = f.Openings.Count;
                    }
                }

                if (FacadeCtrl.ActualWidth / MinCellWidth < maxOpenings || FacadeCtrl.ActualHeight / MinCellHeight < maxFloors)
                {
                    return Resources["ActuatorCellTemplateSmall"] as DataTemplate;
                }
                else
                {
                    return Resources["ActuatorCellTemplateBig"] as DataTemplate;
                }
            }
        }

        public NameMotorsView()
        {
            // The catalog is fetched before InitializeComponent so it is already set when XAML
            // bindings first evaluate Header.
            Catalog = (TextCatalog)App.Current.Resources["NameMotorsCatalog"];
            InitializeComponent();
            // Bindings inside LayoutRoot resolve against this view's properties.
            LayoutRoot.DataContext = this;
        }

        private void Cell_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var ctrl = sender as FrameworkElement;
            if (ctrl == null)
                return;
            var cell = ctrl.Tag as UIOpening;
            if (cell == null)
                return;
            cell.Hovering = false;
        }

        private void Cell_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var ctrl = sender as FrameworkElement;
            if (ctrl == null)
                return;
            var cell = ctrl.Tag as UIOpening;
            if (cell == null)
                return;
            cell.Hovering = true;
        }

        private void PopupCloseButton_Click(object sender, RoutedEventArgs e)
        {
            var ctrl = sender as FrameworkElement;
            if (ctrl == null)
                return;
            var cell = ctrl.Tag as UIOpening;
            if (cell == null)
                return;

            // Clears every selected cell. Determined falls back to whether its actuator is already
            // renamed, and cells without an actuator get false. The cell taken from Tag only
            // serves as a guard.
            foreach (var c in FacadeCtrl.Rows.SelectMany(r => r).Select(a => a.Content).Cast<UIOpening>())
            {
                if (c.Selected)
                {
                    c.Selected = false;
                    c.Determined = c.Opening != null && c.Opening.Actuator != null ? c.Opening.Actuator.IsRenamed : false;
                }
            }

            FacadeCtrl.Focus();
        }

        private void Cell_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var ctrl = sender as FrameworkElement;
            if (ctrl == null)
                return;
            var cell = ctrl.Tag as UIOpening;
            if (cell == null)
                return;

            // Same deselection as closing the popup, after which only the clicked cell is left
            // selected.
            foreach (var c in FacadeCtrl.Rows.SelectMany(r => r).Select(a => a.Content).Cast<UIOpening>())
            {
                if (c.Selected)
                {
                    c.Selected = false;
                    c.Determined = c.Opening != null && c.Opening.Actuator != null ? c.Opening.Actuator.IsRenamed : false;
                }
            }

            FacadeCtrl.Focus();

            cell.Selected = true;
        }

        private void Cell_TextChanged(object sender, TextChangedEventArgs e)
        {
            var ctrl = sender as FrameworkElement;
            if (ctrl == null)
                return;
            var cell = ctrl.Tag as UIOpening;
            if (cell == null)
                return;

            // Any edit of a cell's text marks that cell as determined.
            cell.Determined = true;
        }

        private void Cell_GotFocus(object sender, RoutedEventArgs e)
        {
            var ctrl = sender as TextBox;
            if (ctrl == null)
                return;

            // Selecting all text on focus makes typing replace the current name.
            ctrl.SelectAll();
        }

        private void Cell_Internal_Checked(object sender, RoutedEventArgs e)
        {
            // Checking and unchecking both re-run the inside/outside normalization in
            // ChangedIsInside.
            ChangedIsInside();
        }

        private void Cell_Internal_Unchecked(object sender, RoutedEventArgs e)
        {
            ChangedIsInside();
        }

        private void FacadeCtrl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A resize can change which cell template fits, so the binding is told to re-read it.
            Changed("GetCorrectDataTemplateRef");
        }

        private void Cell_Type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var ctrl = sender as FrameworkElement;
            if (ctrl == null)
                return;
            var cell = ctrl.Tag as UIOpening;
            if (cell == null)
                return;

            // Brings TypeCombo back in line after a cell's type changes. With several distinct end
            // products, a selected type is replaced by "Mixed". With one, "Mixed" or a different
            // type is replaced by that single type.
            cell.Determined = true;

            string tags = TypeCombo.SelectedItem as string;

            if (Facade.Actuators.Count() > 0)
            {
                IEnumerable<ZalnoTo.DomainModel.ActuatorType> types = Facade.Actuators.Select(a => a.EndProduct).Distinct();
                if (types.Count() > 1)
                {
                    if (tags == null)
                    {
                        CheckEndProducts();
                    }
                }
                else
                {
                    if (tags != null)
                    {
                        CheckEndProducts();
                    }
                    else
                    {
                        ZalnoTo.DomainModel.ActuatorType ap = (ZalnoTo.DomainModel.ActuatorType)TypeCombo.SelectedItem;
                        if (ap != types.First())
                        {
                            CheckEndProducts();
                        }
                    }
                }
            }
        }

        private void LocationCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = LocationCombo.SelectedItem as FrameworkElement;
            bool? b = null;
            // Item tags "True" and "False" set IsInside on all actuators. Any other tag leaves
            // them unchanged.
            var tags = item.Tag as string;
            switch (tags){
                case "True":
                    b = true;
                    break;
                case "False":
                    b = false;
                    break;
                default:
                    b = null;
                    break;
            }

            if (b.HasValue)
            {                
                int updateCount = 0;
                foreach (ZalnoTo.DomainModel.Actuator a in this.Facade.Actuators)
                {
                    if (a.IsInside != b.Value)
                    {
                        a.IsInside = b.Value;
                        updateCount++;
                    }
                }

                // ChangedIsInside sets LocationCombo.SelectedIndex, so it only runs when an
                // actuator actually changed.
                if (updateCount > 0)
                {
                    this.ChangedIsInside();
                }
            }
        }

        /// <summary>
        /// Keeps all actuators on one side. If at least one is inside and at least one is outside,
        /// all are set to outside. The combo then shows index 0 when any actuator is outside, and
        /// index 1 otherwise, including when there are none.
        /// </summary>
        private void ChangedIsInside()
        {
            if (Facade == null)
                return;

            int inside = 0;
            int outside = 0;
            foreach (ZalnoTo.DomainModel.Actuator a in this.Facade.Actuators)
            {
                if (a.IsInside)
                {
                    inside = 1;
                }

                else
                {
                    outside = 1;
                }
            }

            if (inside == 1 && outside == 1)
            {
                foreach (ZalnoTo.DomainModel.Actuator a in this.Facade.Actuators)
                {
                    if (a.IsInside)
                    {
                        a.IsInside = false;
                    }
                }

                inside = 0;
            }

            this.Changed("ProductTypes");

            LocationCombo.SelectedIndex = outside == 1 ? 0 : 1;
        }

        /// <summary>
        /// Selecting the "Mixed" string changes nothing. Selecting a type gives it to every
        /// actuator whose AllowedEndProducts contains it. Actuators that cannot take it keep
        /// theirs, and CheckEndProducts then switches the combo back to "Mixed".
        /// </summary>
        private void TypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string tags = TypeCombo.SelectedItem as string;

            if (tags != null)
            {
                return;
            }

            int updateCount = 0;
            var type = TypeCombo.SelectedItem != null ? (ZalnoTo.DomainModel.ActuatorType)TypeCombo.SelectedItem : default(ZalnoTo.DomainModel.ActuatorType);
            foreach (var a in this.Facade.Actuators)
            {
                if (a.EndProduct != type && a.AllowedEndProducts.Contains(type))
                {
                    a.EndProduct = type;
                    updateCount++;
                }
            }

            if (updateCount > 0)
            {
                this.CheckEndProducts();
            }
        }

        /// <summary>
        /// Shows the single shared end product, or "Mixed" at index 0 when the actuators differ or
        /// there are none. Setting the selection re-enters TypeCombo_SelectionChanged, which ends
        /// without updates because the actuators already match.
        /// </summary>
        private void CheckEndProducts()
        {
            if (Facade == null)
                return;

            var types = this.Facade.Actuators.Select(a => a.EndProduct).Distinct();

            if (types.Count() == 1)
            {
                TypeCombo.SelectedItem = types.First();
            }
            else
            {
                TypeCombo.SelectedIndex = 0;
            }
        }

        #region INameMotorsView Members

        public bool Visible
        {
            get
            {
                // Only Visibility.Visible counts as visible, so Hidden reads as false.
                return this.Visibility == Visibility.Visible;
            }
            set
            {
                if (value)
                {
                    this.Visibility = Visibility.Visible;
                }
                else
                {
                    // Collapsed rather than Hidden, so the hidden view takes no layout space.
                    this.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Runs the action inline on the UI thread. From any other thread it marshals the action
        /// with Dispatcher.Invoke, which blocks the caller until the action has run.
        /// </summary>
        public void Dispatch(Action act)
        {
            if (this.Dispatcher.CheckAccess())
            {
                act();
            }
            else
            {
                this.Dispatcher.Invoke(act);
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(string property)
        {
            // Copying the handler first keeps a concurrent unsubscribe from nulling it between the
            // check and the call.
            PropertyChangedEventHandler tPropertyChanged = this.PropertyChanged;
            if (tPropertyChanged == null)
            {
                return;
            }

            tPropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        public string Header
        {
            get
            {
                // Any method other than Outside gets the inside header.
                if (this.Method == FindActuatorMethod.Outside)
                {
                    return Catalog["HeaderOutside"].Text;
                }

                return Catalog["HeaderInside"].Text;
            }
        }

        private FindActuatorMethod method;
        public FindActuatorMethod Method
        {
            get { return method; }
            set
            {
                method = value;
                Changed("Method");
                Changed("Header");

                // Reassigning Facade to itself re-runs its setter, so FacadeCtrl is rebuilt with
                // the new outside flag. This must follow the field update.
                this.Facade = Facade;
            }
        }

        /// <summary>
        /// Read by the Facade setter. Set it before assigning Facade for it to affect the cells'
        /// Determined flags.
        /// </summary>
        private bool isAutoRenamed;
        public bool IsAutoRenamed
        {
            get
            {
                return this.isAutoRenamed;
            }
            set
            {
                this.isAutoRenamed = value;
                this.Changed("IsAutoRenamed");
            }

        }

        private ZalnoTo.DomainModel.Facade facade;
        public ZalnoTo.DomainModel.Facade Facade
        {
            get
            {
                return facade;
            }
            set
            {
                facade = value;
                if (facade != null)
                {
                    // SetFacade runs first so FacadeCtrl.Rows holds the new cells before the loop
                    // below. A null facade leaves FacadeCtrl as it was, but the notifications
                    // below still fire.
                    this.FacadeCtrl.SetFacade(facade, 0, Brushes.Transparent, 0, Brushes.Transparent, 8, 8, double.MaxValue, double.MaxValue, this.Method == FindActuatorMethod.Outside);
                }
                this.Changed("Facade");
                this.Changed("GetCorrectDataTemplateRef");
                // ChangedIsInside normalizes the locations before the type lists and the combo are
                // refreshed. Both it and CheckEndProducts return early when no facade is set.
                ChangedIsInside();
                Changed("AllEndProductTypes");
                this.Changed("ProductTypes");
                CheckEndProducts();

                if (FacadeCtrl.Rows != null)
                {
                    foreach (var d in FacadeCtrl.Rows.SelectMany(r => r).Select(a => a.Content).Cast<UIOpening>())
                    {
                        if (d.Opening != null && d.Opening.Actuator != null)
                        {
                            // Cells that have an actuator start as determined unless the names
                            // were assigned automatically.
                            d.Determined = !IsAutoRenamed;
                        }
                    }
                }
            }
        }
    }
}
