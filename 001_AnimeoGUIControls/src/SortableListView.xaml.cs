/*
 * Sorts its items when a GridView column header is clicked, using the default collection view of
 * ItemsSource. Clicking the same header again reverses the direction, and the header gets an up or
 * down arrow template from the control's resources while the previous header's arrow is removed.
 * The sort property comes from the column's DisplayMemberBinding path, falling back to
 * HeaderStringFormat and then to the header text. Filter and ReSort act on the same default view,
 * so sorting and filtering share its state.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Controls.Primitives;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for SortableListView.xaml
    /// </summary>

    public partial class SortableListView : ListView
    {
        /// <summary>
        /// Returns null when there is no view, and the setter does nothing in that case; a filter
        /// set on one source's view does not carry over to a new ItemsSource.
        /// </summary>
        public Predicate<object> Filter
        {

            get
            {
                ICollectionView cl = CollectionViewSource.GetDefaultView(this.ItemsSource);
                
                if (cl == null)
                    return null;

                return cl.Filter;
            }
            set
            {
                ICollectionView cl = CollectionViewSource.GetDefaultView(this.ItemsSource);
                if (cl != null)
                    cl.Filter = value;
            }
        }

        public SortableListView()
        {
            InitializeComponent();
            // Header clicks bubble up as ButtonBase.ClickEvent, so one handler on the list sees
            // the clicks from every header.
            this.AddHandler(ButtonBase.ClickEvent,
                new RoutedEventHandler(GridViewColumnHeaderClicked));
        }

        /// <summary>
        /// Remembered so the next click can either reverse the direction or clear this header's
        /// arrow.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked = null;
        private ListSortDirection _lastDirection = ListSortDirection.Ascending;

        private void GridViewColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;

            if (headerClicked != null)
            {

                // A Padding header is the filler past the last column, which has no real column to
                // sort.
                if (headerClicked.Role != GridViewColumnHeaderRole.Padding)
                {
                    ListSortDirection direction;

                    // A different header always starts at ascending, while the same header
                    // alternates.
                    if (headerClicked != _lastHeaderClicked)
                    {
                        direction = ListSortDirection.Ascending;
                    }
                    else
                    {
                        if (_lastDirection == ListSortDirection.Ascending)
                            direction = ListSortDirection.Descending;
                        else
                            direction = ListSortDirection.Ascending;
                    }

                    string header = null;

                    // For example, a column bound with Path "Name" sorts by the Name property.
                    var bind = headerClicked.Column.DisplayMemberBinding as Binding;
                    if (bind != null && bind.Path != null)
                        header = bind.Path.Path; // try data binding property
                    
                    if(string.IsNullOrEmpty(header))
                        header = headerClicked.Column.HeaderStringFormat; // or try format template

                    if(string.IsNullOrEmpty(header))
                        header = headerClicked.Column.Header as string; // or use header name

                    // The arrow and the remembered header and direction change only when the sort
                    // succeeds, so a failed sort keeps the previous state.
                    if (Sort(header, direction))
                    {
                        if (direction == ListSortDirection.Ascending)
                        {
                            headerClicked.Column.HeaderTemplate =
                              Resources["HeaderTemplateArrowUp"] as DataTemplate;
                        }
                        else
                        {
                            headerClicked.Column.HeaderTemplate =
                              Resources["HeaderTemplateArrowDown"] as DataTemplate;
                        }

                        // Remove arrow from previously sorted header  
                        if (_lastHeaderClicked != null && _lastHeaderClicked != headerClicked)
                        {
                            _lastHeaderClicked.Column.HeaderTemplate = null;
                        }

                        _lastHeaderClicked = headerClicked;
                        _lastDirection = direction;
                    }
                }
            }
        }

        /// <summary>
        /// Refresh reapplies the current sort and filter, for example after item values have
        /// changed.
        /// </summary>
        public void ReSort()
        {
            ICollectionView dataView = CollectionViewSource.GetDefaultView(this.ItemsSource);
            dataView.Refresh();
        }

        /// <summary>
        /// Replaces any existing sorting with this single property. An empty name or any exception,
        /// such as a missing view, gives false.
        /// </summary>
        private bool Sort(string sortBy, ListSortDirection direction)
        {
            if (!string.IsNullOrEmpty(sortBy))
                try
                {
                    ICollectionView dataView = CollectionViewSource.GetDefaultView(this.ItemsSource);

                    dataView.SortDescriptions.Clear();
                    SortDescription sd = new SortDescription(sortBy, direction);
                    dataView.SortDescriptions.Add(sd);
                    dataView.Refresh();
                    return true;
                }
                catch { }

            return false;
        }

    }
}
