/*
 * A TreeViewItem that serves as the container at every level of FacadesTreeControl. It adds an
 * IsMultiSelected flag and an F2 rename command. Each item passes its OwningTree on to the child
 * containers it creates, so CanRename can check the tree's IsReadOnly at any depth. Renaming sets
 * IsRenaming on the bound IModelObject, and losing selection turns it off again.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using ZalnoTo.DomainModel;

namespace AnimeoGUIControls
{
    public class MultiSelectTreeViewItem : TreeViewItem
    {
        public static readonly DependencyProperty IsMultiSelectedProperty = DependencyProperty.Register(
            "IsMultiSelected", typeof(bool), typeof(MultiSelectTreeViewItem), new UIPropertyMetadata(false));

        public bool IsMultiSelected
        {
            get { return (bool)GetValue(IsMultiSelectedProperty); }
            set { SetValue(IsMultiSelectedProperty, value); }
        }

        /// <summary>
        /// CanRename reads IsReadOnly through this reference, so it must be set before the rename
        /// command is queried.
        /// </summary>
        public FacadesTreeControl OwningTree { get; set; }

        public MultiSelectTreeViewItem()
            : base()
        {
            // The binding sits on the item itself, so F2 with no modifier keys triggers it only
            // while focus is inside this item.
            this.InputBindings.Add(new KeyBinding(Commands.CmdRename, Key.F2, System.Windows.Input.ModifierKeys.None));

            this.CommandBindings.Add(new CommandBinding(Commands.CmdRename, this.Rename, this.CanRename));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultiSelectTreeViewItem() { OwningTree = this.OwningTree };
        }

        private void Rename(object sender, ExecutedRoutedEventArgs e)
        {
            var i = this.DataContext as IModelObject;
            if (i != null)
                i.IsRenaming = true;
        }

        private void CanRename(object sender, CanExecuteRoutedEventArgs e)
        {
            var i = this.DataContext as IModelObject;
            // Enabled only when the owning tree is not read-only and the DataContext is an
            // IModelObject.
            e.CanExecute = !this.OwningTree.IsReadOnly && i != null;
        }

        protected override void OnSelected(RoutedEventArgs e)
        {
            base.OnSelected(e);
        }

        protected override void OnUnselected(RoutedEventArgs e)
        {
            base.OnUnselected(e);

            var i = this.DataContext as IModelObject;
            // Leaving the selection ends a rename that is still in progress.
            if (i != null && i.IsRenaming)
                i.IsRenaming = false;
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // Preview events tunnel from the root, so each ancestor item runs this before the
            // inner one does. The innermost item sets IsSelected last and ends up selected. The
            // event is then passed to the base OnMouseDown handler.
            this.IsSelected = true;
            this.Focus();
            base.OnMouseDown(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
        }
    }
}
