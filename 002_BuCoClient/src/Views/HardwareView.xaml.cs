/*
 * Shows the BuCo's hardware tree and, beside it, the slots of the selected hardware. At the
 * service level, the user can ask for a slot's motor to be re-assigned through the AssignHardvare
 * event. Show can also bring a given model object into view. SelectObject walks the BuCo's IPIOs
 * and their hardware to find the object. ExpandTo expands the matching tree items level by level,
 * so their containers exist before the next level is looked up.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BuCoClient.Views.Interfaces;
using Utilities;
using ZalnoTo;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views
{
    /// <summary>
    /// Interaction logic for HardwareView.xaml: the BuCo, its SubCos and their interfaces, with the
    /// motors or sensors each one serves.
    /// </summary>
    public partial class HardwareView : ToolWindowBase, IHardwareView
    {
        private BuCo buCo;
        private Hardware selectedHardware;

        public HardwareView()
        {
            InitializeComponent();
            LayoutRoot.DataContext = this;
        }

        #region Properties

        /// <summary>
        /// The hardware selected in the tree, whose motor slots are listed beside it.
        /// </summary>
        public Hardware SelectedHardware
        {
            get { return selectedHardware; }
            private set
            {
                selectedHardware = value;
                Changed("SelectedHardware");
            }
        }

        /// <summary>
        /// Motors are re-assigned at Service level only.
        /// </summary>
        public bool CanAssignHardware
        {
            // The value is derived from the user level, so the UserLevel setter raises its change
            // as well.
            get { return UserLevel == UserLevel.Sydera; }
        }

        public override UserLevel UserLevel
        {
            get { return base.UserLevel; }
            set
            {
                base.UserLevel = value;
                Changed("CanAssignHardware");
            }
        }

        #endregion

        #region UI events

        private void HardwareTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Anything that is not a Hardware, such as an IPIO node, clears the selection.
            SelectedHardware = e.NewValue as Hardware;
        }

        private void AssignButton_Click(object sender, RoutedEventArgs e)
        {
            ActuatorHardware slot = SlotsList.SelectedItem as ActuatorHardware;
            // Nothing is raised when no slot is selected or no handler is attached.
            if (slot != null && AssignHardvare != null)
                AssignHardvare(this, new GenericEventArgs<ActuatorHardware>(slot));
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region View members

        public BuCo BuCo
        {
            get { return buCo; }
            set
            {
                buCo = value;
                Changed("BuCo");
            }
        }

        public event EventHandler<GenericEventArgs<ActuatorHardware>> AssignHardvare;

        public void Show(IView owner)
        {
            Show(owner, null);
        }

        public void Show(IView owner, IModelObject selectedObject)
        {
            // The owner is set only on the first show with a non-null owner; later calls keep it.
            if (Owner == null && owner != null)
                Owner = (Window)owner;
            Show();
            Activate();
            // Selecting happens after Show so the tree exists and can generate item containers.
            if (selectedObject != null)
                SelectObject(selectedObject);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Expands the tree down to the object (an IPIO, a hardware, or an actuator or sensor of a
        /// hardware) and selects it.
        /// </summary>
        private void SelectObject(IModelObject obj)
        {
            if (BuCo == null)
                return;
            foreach (IPIO ipio in BuCo.IPIOs)
            {
                // Search order is an IPIO itself, then each of its hardware, then the objects each
                // hardware controls. The first match is selected and the rest of the search is
                // skipped.
                if (ipio == obj)
                {
                    Select(ExpandTo(HardwareTree, ipio));
                    return;
                }
                foreach (Hardware hw in ipio.Hardware)
                {
                    if (hw == obj || hw.ControledObjects.Contains(obj))
                    {
                        TreeViewItem item = ExpandTo(ExpandTo(HardwareTree, ipio), hw);
                        // For a controlled object, the hardware item is expanded once more to
                        // reach the object's own item.
                        Select(hw == obj ? item : ExpandTo(item, obj));
                        return;
                    }
                }
            }
        }

        private static TreeViewItem ExpandTo(ItemsControl parent, object item)
        {
            if (parent == null)
                return null;
            // UpdateLayout makes the items control generate its containers. Without it,
            // ContainerFromItem returns null for the children of a node that was just expanded.
            parent.UpdateLayout();
            TreeViewItem tvi = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
            if (tvi != null)
            {
                tvi.IsExpanded = true;
                tvi.UpdateLayout();
            }
            // A null result flows through the next ExpandTo and Select, which both do nothing on
            // null.
            return tvi;
        }

        private static void Select(TreeViewItem item)
        {
            if (item != null)
            {
                item.IsSelected = true;
                item.BringIntoView();
            }
        }

        #endregion
    }
}
