/*
 * A dialog window in which the user picks motors for a remote, either by dragging groups or single
 * actuators from the actuator tree into the selected list or by double-clicking them. Both paths
 * go through TryAssignItem, which refuses anything that would repeat an actuator already covered
 * by the selection. The selection is kept in two collections, SelectedGroups and SingleActuators.
 * Selected and AllSelectedActuators are computed from them on each read. Configuration must be set
 * first, because it decides the tree's view level, and the Select button sets DialogResult to
 * true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ZalnoTo.DomainModel;
using Utilities.DnD;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for MotorSelectionDialog.xaml
    /// </summary>
    public partial class MotorSelectionDialog : Window, INotifyPropertyChanged, IDropObjectProvider
    {
        Facade facade;
        /// <summary>
        /// Setting Facade also notifies Available, so bindings on that property refresh along with
        /// Facade itself.
        /// </summary>
        public Facade Facade { set { facade = value; Changed("Facade");Changed("Available"); } get { return facade; } }
        public ZalnoTo.DomainModel.Configuration configuration;

        public IEnumerable<IModelObject> Selected
        {
            get
            {
                // The value is computed fresh on every read, so each change to the two collections
                // needs a Changed("Selected") call to refresh bindings.
                return SelectedGroups.Cast<IModelObject>().Union(SingleActuators.Cast<IModelObject>());
            }
        }
        public ObservableCollection<Actuator> SingleActuators { get; private set; }
        public IEnumerable<Actuator> AllSelectedActuators
        {
            get
            {
                            // Union removes duplicates, so an actuator that sits in two selected
                            // groups, or in a group and the single list, is counted once.
                            return SelectedGroups.SelectMany(g => g.Actuators).Union(SingleActuators);
            }
        }
        public ObservableCollection<Group> SelectedGroups { get; private set; }
        public Configuration Configuration
        {
            get { return configuration; }
            set
            {
                configuration = value;
                Changed("Configuration");
                // The value must not be null, because its BuCo is read here. A group-based
                // configuration shows the tree by group, and any other type shows it by facade.
                ActuatorTree.BuCo = configuration.BuCo;
                ActuatorTree.View = Configuration.Type == ConfigurationType.GroupBased ? AnimeoGUIControls.ActuatorTreeControl.ViewLevel.Group : AnimeoGUIControls.ActuatorTreeControl.ViewLevel.Facade; 
            }
        }
        public MotorSelectionDialog()
        {
            InitializeComponent();
            SelectedGroups = new ObservableCollection<Group>();
            SingleActuators = new ObservableCollection<Actuator>();
            LayoutRoot.DataContext = this;
            // Dragging from the tree offers only a copy, and this dialog supplies the drag payload
            // through GetDropObject. The selected list is the only drop target, and ItemAccept and
            // ItemDrop handle drops on it.
            DragSource dragSource = new DragSource(ActuatorTree, this);
            dragSource.Effects = DragDropEffects.Copy;
            dragSource.CaptureMouse = false;
            DropTarget dropTarget = new DropTarget(SelectedList);
            dropTarget.Accepts = ItemAccept;
            dropTarget.Drop = ItemDrop;
        }

        DragDropEffects ItemDrop(DropEventArgs e)
        {
            IModelObject dropObject = e.Obj.Object as IModelObject;
            // A drop that TryAssignItem rejects returns None, so the drag shows no effect. A
            // payload that is not a model object arrives as null and is rejected the same way.
            if (!TryAssignItem(dropObject))
            {
                return DragDropEffects.None;
            }
            else
            {
                return DragDropEffects.Copy;
            }

        }

        private bool TryAssignItem(IModelObject dropObject)
        {
            if (dropObject != null)
            {   
                if (Selected != null)
                {
                    Actuator actuator = dropObject as Actuator;
                    if (actuator != null)
                    {
                        // The check also covers actuators reached through selected groups, so
                        // dropping a motor that is already inside a chosen group is refused.
                        if (AllSelectedActuators.Contains(actuator))
                        {
                            MessageBox.Show("The Motor is already assigned to this remote");
                            return false;
                        }
                        Changed("SingleActuators");
                        SingleActuators.Add(actuator);
                    }
                    Group group = dropObject as Group;
                    if (group != null)
                    {
                        // A group is refused if it shares any actuator with the selection. For
                        // example, with 1 of its 3 actuators already chosen the count is 1, not 3,
                        // so the "some" message is shown, while 3 of 3 gives the "all" message.
                        var intersect = AllSelectedActuators.Intersect(group.Actuators);
                        if (intersect.Count() > 0)
                        {
                            if (intersect.Count() == group.Actuators.Count())
                            {
                                MessageBox.Show("All motors in this zone are already assigned to this remote");
                            }
                            else
                            {
                                MessageBox.Show("Some of the motors in this zone are already assigned to this remote");
                            }
                            return false;
                        }
                        Changed("SelectedGroups");
                        SelectedGroups.Add(group);
                    }

                    Changed("Selected");
                    Changed("AllSelectedActuators");
                    return true;
                }
            }
            return false;
        }
        DragDropEffects ItemAccept(DropEventArgs e)
        {
            // Every drag over the list is accepted as a copy; duplicates are filtered out later in
            // ItemDrop.
            return DragDropEffects.Copy;
        }

        private void Motor_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        private void SelectedList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The selected list shows both kinds of object. An actuator is checked first and the
            // method then returns, so each double-click changes only one collection.
            Actuator actuator = SelectedList.SelectedItem as Actuator;
            if (actuator != null)
            {
                SingleActuators.Remove(actuator);
                Changed("SingleActuators");
                Changed("Selected");
                Changed("AllSelectedActuators");
                return;
            }
            Group group = SelectedList.SelectedItem as Group;
            if (group != null)
            {
                SelectedGroups.Remove(group);
                Changed("SelectedGroups");
                Changed("Selected");
                Changed("AllSelectedActuators");
            }
        }

        private void AvailableList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            IModelObject modelObject = ActuatorTree.SelectedItem as IModelObject;
            if (modelObject != null)
            {
                // Double-clicking in the tree follows the same rules as a drop, including the
                // duplicate messages.
                TryAssignItem(modelObject);
            }
        }

        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void FlatCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (FlatCheckBox.IsChecked == true)
            {
                // When checked, the tree shows a flat actuator list. When unchecked, it goes back
                // to the level chosen from Configuration, which must already be set.
                ActuatorTree.View = AnimeoGUIControls.ActuatorTreeControl.ViewLevel.Actuator;
            }
            else
            {
                ActuatorTree.View = Configuration.Type == ConfigurationType.GroupBased ? AnimeoGUIControls.ActuatorTreeControl.ViewLevel.Group : AnimeoGUIControls.ActuatorTreeControl.ViewLevel.Facade;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void Changed(string property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(property));
            }
        }

        public DropObject GetDropObject(DragSource source, FrameworkElement sourceElement, FrameworkElement originalSourceElement)
        {
            Facade facade = originalSourceElement.DataContext as Facade;
            if (facade != null)
            {
                return new DropObject(source, facade);
            }
            else
            {
                // In both branches the payload is the DataContext of the element under the mouse,
                // which ItemDrop later casts to IModelObject.
                return new DropObject(source, originalSourceElement.DataContext);
            }
        }
    }
}
