/*
 * A TreeView that shows either the Facades or the SecurityGroups of a BuCo, chosen by View, and
 * uses a MultiSelectTreeViewItem as every container so that items carry a multi-selection flag
 * beside the normal single selection. Setting BuCo or View runs OnViewChanged and then
 * SetDataSource, which assigns ItemsSource; OnItemsSourceChanged then sorts that collection and
 * each facade's SecurityZones by Name. A selection change clears all multi-selection flags and
 * raises ItemSelected. A double-click turns the clicked element's DataContext into a
 * FunctionDoubleClicked or GroupDoubleClicked notification. The lookup helpers search only
 * containers the generator has already created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ZalnoTo.DomainModel;
using System.ComponentModel;
using Utilities;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Sent by both double-click events; for GroupDoubleClicked, Function is always null.
    /// </summary>
    public class FunctionEventArgs : EventArgs
    {
        public Group Group { get; set; }
        public Function Function { get; set; }
    }

    /// <summary>
    /// Interaction logic for FacadesTreeControl.xaml
    /// </summary>
    public partial class FacadesTreeControl : TreeView, INotifyPropertyChanged, IDisposable
    {
        #region Dependency Properties

        /// <summary>
        /// Changing BuCo reloads ItemsSource through the same callback as View.
        /// </summary>
        public static readonly DependencyProperty BuCoProperty = DependencyProperty.Register(
            "BuCo", typeof(BuCo), typeof(FacadesTreeControl), new UIPropertyMetadata(null, OnViewChanged));

        public BuCo BuCo
        {
            get { return (BuCo) GetValue(BuCoProperty); }
            set { SetValue(BuCoProperty, value); }
        }

        public enum ViewLevel { Facade, Group }

        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(
            "View", typeof(ViewLevel), typeof(FacadesTreeControl), new UIPropertyMetadata(ViewLevel.Facade, OnViewChanged));

        public ViewLevel View
        {
            get { return (ViewLevel)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        /// <summary>
        /// Reading looks only at top-level Items and goes through each item's container to read its
        /// flag.
        /// </summary>
        public IEnumerable<IModelObject> SelectedItems
        {
            get
            {
               return this.Items.Cast<IModelObject>().Where(i => ((MultiSelectTreeViewItem)this.ItemContainerGenerator.ContainerFromItem(i)).IsMultiSelected);
            }
            set
            {
                // Any exception is swallowed, so a null value or a failure partway through leaves
                // the tree partly updated without any error reaching the caller.
                try
                {
                    foreach (var item in this.Descendants().Cast<MultiSelectTreeViewItem>())
                        item.IsSelected = false;
                    foreach (var item in this.Descendants().Cast<MultiSelectTreeViewItem>())
                    {
                        item.IsSelected = false;
                        // Membership decides the flag, and ExpandParents runs for every container
                        // visited, not only the matching ones, so each of them ends up expanded.
                        item.IsMultiSelected = value.Contains(item.DataContext as IModelObject);
                        this.ExpandParents(item);
                    }
                }
                catch
                {}
            }
        }

        public event EventHandler<FunctionEventArgs> FunctionDoubleClicked;
        public event EventHandler<FunctionEventArgs> GroupDoubleClicked;
        public event EventHandler<GenericEventArgs<IModelObject>> ItemSelected;


        /// <summary>
        /// Defaults to true, which keeps MultiSelectTreeViewItem.CanRename returning false until a
        /// caller sets this to false.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
                    "IsReadOnly", typeof(Boolean), typeof(FacadesTreeControl), new PropertyMetadata(true));

        public Boolean IsReadOnly
        {
            get { return (Boolean)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public FacadesTreeControl()
        {
            InitializeComponent();
        }

        ~FacadesTreeControl()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Derived overrides receive true from Dispose() and false from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        { }
        #endregion
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            if (PropertyChanged == null) return;
            PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            // The base call runs first so that ItemsSource already holds the new collection when
            // sorting reads it.
            base.OnItemsSourceChanged(oldValue, newValue);
            this.SetSorting(this.ItemsSource);
        }

        void SetSorting(System.Collections.IEnumerable list)
        {
            SetSorting(list, "Name");
        }

        /// <summary>
        /// GetDefaultView returns null for a null list, which is the case when ItemsSource is
        /// cleared. Because the sort is set on the default view, it also affects any other control
        /// bound to the same collection.
        /// </summary>
        void SetSorting(System.Collections.IEnumerable list, string sortOn)
        {
            ICollectionView collView = System.Windows.Data.CollectionViewSource.GetDefaultView(list);
            if (collView != null)
            {
                // Clearing first keeps repeated calls, such as one after every rename, from
                // stacking duplicate sort descriptions.
                collView.SortDescriptions.Clear();
                collView.SortDescriptions.Add(new SortDescription(sortOn, ListSortDirection.Ascending));

                // Recursion descends one level only: each Facade's SecurityZones gets a Name sort,
                // and items that are not Facade are skipped.
                foreach (var item in collView.SourceCollection)
                {
                    var f = item as Facade;
                    if (f != null)
                        this.SetSorting(f.SecurityZones);
                }
            }
        }

        private void Item_renamed(object sender, System.Windows.RoutedEventArgs e)
        {
            // A renamed item can change position, so the whole source is sorted again.
            // EnsureVisible then looks up OriginalSource as a data item, so nothing is expanded
            // when it is a visual element.
            this.SetSorting(this.ItemsSource);
            this.EnsureVisible(e.OriginalSource);
        }
        
        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);

            // Any multi-selection left by SelectedItems or ExpandAll is cleared whenever the
            // single selection moves.
            this.ClearMultiSelection();

            if (this.ItemSelected != null)
            {
                var i = this.SelectedItem as IModelObject;
                // A null or non-IModelObject selection, such as when the selection is cleared,
                // raises no ItemSelected.
                if (i != null)
                {
                    ItemSelected(this, new GenericEventArgs<IModelObject>(i));
                }
            }
            e.Handled = true;
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            var fe = e.OriginalSource as FrameworkElement;
            var f = fe.DataContext as Function;
            var g = fe.DataContext as Group;
            // For a Function, the group is looked up again from BuCo, replacing the value of g.
            // That lookup runs only when FunctionDoubleClicked has subscribers. The Group branch
            // is reached only when the DataContext is not a Function.
            if (f != null)
            {
                if (this.FunctionDoubleClicked != null)
                {
                    g = this.BuCo.FindGroupForFunction(f);
                    this.FunctionDoubleClicked(this, new FunctionEventArgs() { Function = f, Group = g });
                }
            }
            else
                if (g != null && this.GroupDoubleClicked != null)
                    this.GroupDoubleClicked(this, new FunctionEventArgs() { Function = null, Group = g });
        }


        #region Helper methods

        public void Expand(object item)
        {
            Expand(item, false);
        }

        public void Expand(object item, bool select)
        {
            ExpandAll(item, 1, select);
        }

        public void ExpandAll(object item, int levels)
        {
            ExpandAll(item, levels, false);
        }

        /// <summary>
        /// Example: ExpandAll(x, 2, true) expands x and multi-selects it, then levels drops to 1.
        /// Each child is then expanded with select set to false, and levels drops to 0 there, so
        /// the search stops after two levels. Expand(item) is the one-level case. Child items are
        /// searched again from the tree root.
        /// </summary>
        public void ExpandAll(object item, int levels, bool select)
        {
            if (levels <= 0) return;
            var tvItem = FindItem(this, item);
            if (tvItem != null)
            {
                tvItem.IsExpanded = true;
                tvItem.IsMultiSelected = select;
                if (--levels > 0)
                {
                    foreach (var subitem in tvItem.Items)
                        ExpandAll(subitem, levels, false);
                }
            }
        }

        /// <summary>
        /// ExpandParents also expands the item itself, not only its ancestors.
        /// </summary>
        public void EnsureVisible(object item)
        {
            var tvItem = FindItem(this, item);
            if (tvItem != null)
            {
                ExpandParents(tvItem);
            }
        }

        void SetDataSource()
        {
            // With a null BuCo, ItemsSource is left as it was, so clearing BuCo keeps the previous
            // list on screen.
            if (this.BuCo != null)
            {
                switch (this.View)
                {
                    case ViewLevel.Facade:
                        this.ItemsSource = this.BuCo.Facades;
                        break;
                    case ViewLevel.Group:
                        this.ItemsSource = this.BuCo.SecurityGroups;
                        break;
                }
            }
        }

        static void OnViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var x = d as FacadesTreeControl;
            if (x != null)
                x.SetDataSource();
        }

        /// <summary>
        /// Recursing before the assignment expands the outermost ancestor first and the item itself
        /// last.
        /// </summary>
        void ExpandParents(TreeViewItem item)
        {
            var parent = item.Parent as TreeViewItem;
            if (parent != null) ExpandParents(parent);
            item.IsExpanded = true;
        }

        /// <summary>
        /// Depth-first search: it first checks root's own container for item, then recurses into
        /// each child container. Example: an item three levels down is found on the third nested
        /// call. Branches whose containers have not been generated yield null.
        /// </summary>
        MultiSelectTreeViewItem FindItem(ItemsControl root, object item)
        {
            var tvItem = root.ItemContainerGenerator.ContainerFromItem(item) as MultiSelectTreeViewItem;
            if (tvItem != null)
                return tvItem;

            foreach (var childItem in root.Items)
            {
                tvItem = root.ItemContainerGenerator.ContainerFromItem(childItem) as MultiSelectTreeViewItem;
                if (tvItem != null)
                {
                    tvItem = this.FindItem(tvItem, item);
                    if (tvItem != null) return tvItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Only the multi-selection flags are reset; the normal IsSelected state is left as it is.
        /// </summary>
        void ClearMultiSelection()
        {
            foreach (var item in this.Descendants().Cast<MultiSelectTreeViewItem>())
            {
                item.IsMultiSelected = false;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Setting OwningTree here lets CanRename reach IsReadOnly. Nested containers inherit
            // the same tree through MultiSelectTreeViewItem's own container factory.
            return new MultiSelectTreeViewItem() { OwningTree = this };
        }
        #endregion
    }
}
