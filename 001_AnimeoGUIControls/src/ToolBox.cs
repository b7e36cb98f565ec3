/*
 * Hosts a templated list of model objects and exposes its selection as IModelObject items for
 * drag-and-drop and renaming. The list box is found by name in the applied template. Construction
 * makes the control its own drop-object provider and listens for bubbling selection changes, and
 * OnApplyTemplate then attaches the F2 rename binding to the list box. Selection changes are
 * re-raised on this control and clear rename mode, while the rename command runs only with exactly
 * one selected item. Without the template part, selection reads as empty and writes are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

using Utilities.DnD;
using ZalnoTo.DomainModel;
using System.ComponentModel;
using System.Collections;

namespace AnimeoGUIControls {
    public class ToolBox : ContentControl, IDropObjectProvider, ISelection {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(ToolBox), new UIPropertyMetadata(""));
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(ToolBox), new UIPropertyMetadata(true));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(ToolBox), new UIPropertyMetadata());
        private SelectableListBox toolListBox;

        /// <summary>
        /// Points the default style key at this type so that the theme style for ToolBox supplies
        /// the template that holds the list box.
        /// </summary>
        static ToolBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolBox), new FrameworkPropertyMetadata(typeof(ToolBox)));
        }

        public ToolBox() : base()
        {
            // The drag source is created only at runtime. The control passes itself as provider,
            // so every drag asks GetDropObject what to carry.
            if(!DesignerProperties.GetIsInDesignMode(this)) {
                DragSource source = new DragSource(this, this);
                source.Effects = DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link;
                source.CaptureMouse = false;
            }
            // Registered in the constructor so that SelectionChanged events bubbling up from
            // selectors inside the template are caught, even before the list box itself has been
            // looked up.
            AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler(ToolListBox_SelectionChanged));
        }

        public override void OnApplyTemplate()
        {
 	        base.OnApplyTemplate();
            // The list box exists only once the template is applied. Without it, no F2 binding or
            // rename command handler is added.
            if(ToolListBox != null) {
                ToolListBox.InputBindings.Add(new KeyBinding(Commands.CmdRename, Key.F2, ModifierKeys.None));
                ToolListBox.CommandBindings.Add(new CommandBinding(Commands.CmdRename, Rename, CanRename));
            }
        }

        public string Header {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
        public bool IsExpanded {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }
        public object SelectedItem {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        protected SelectableListBox ToolListBox {
            get {
                // The list box is looked up lazily by name in the template and cached once found.
                // A failed lookup returns null and is retried on the next access.
                if(toolListBox == null) {
                    toolListBox = this.Template.FindName("ToolListBox", this) as SelectableListBox;
                }
                return toolListBox;
            }
        }

        #region IDropObjectProvider Members

        public DropObject GetDropObject(DragSource source, FrameworkElement sourceElement, FrameworkElement originalSourceElement) {
            // Example: with three items selected and the press landing on one of them, all three
            // are dragged as a list. A press on an unselected item, or with a single selection,
            // drags only that element's data context, or null if it is not an IModelObject.
            if(SelectedItems.Count() > 1 && SelectedItems.Contains(originalSourceElement.DataContext as IModelObject)) {
                return new DropObject(source, SelectedItems.ToList());
            }
            return new DropObject(source, originalSourceElement.DataContext is IModelObject ? originalSourceElement.DataContext : null);
        }

        #endregion

        public IEnumerable<IModelObject> SelectedItems {
            get {
                if(ToolListBox != null) {
                    return ToolListBox.SelectedItems.OfType<IModelObject>();
                }
                return new List<IModelObject>();
            }
            set {
                if(ToolListBox != null) {
                    ToolListBox.SetSelectedItems(value);
                }
            }
        }

        #region Events
        public event SelectionChangedEventHandler SelectionChanged;

        private void ToolListBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Listeners are notified before the rename flags are cleared.
            if(SelectionChanged != null) {
                SelectionChanged(this, e);
            }
            // A selection change turns off rename mode on the deselected items and the first selected item.
            foreach(IModelObject removedItem in e.RemovedItems.OfType<IModelObject>()) {
                removedItem.IsRenaming = false;
            }
            IModelObject firstSelectedItem = SelectedItems.FirstOrDefault();
            if(firstSelectedItem != null) {
                firstSelectedItem.IsRenaming = false;
            }
        }
        #endregion
        #region Renaming
        private void Rename(object sender, ExecutedRoutedEventArgs e) {
            // SingleOrDefault throws for more than one item. CanRename keeps the command disabled
            // unless exactly one item is selected, and null here means nothing is selected.
            IModelObject selectedItem = SelectedItems.SingleOrDefault();
            if(selectedItem != null) {
                selectedItem.IsRenaming = true;
            }
        }

        private void CanRename(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = SelectedItems.Count() == 1;
        }
        #endregion
    }
}
