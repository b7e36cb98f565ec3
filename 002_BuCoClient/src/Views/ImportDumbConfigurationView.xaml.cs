/*
 * Code-behind for a window whose data grid, DataGridRemotes, shows imported rows. As the grid
 * auto-generates its columns, this code swaps the Programmed and UpLimitAdjust columns for
 * template columns taken from this window's resources. It also adds input validation to text
 * columns according to each column's ColType. When a row edit ends, the grid's default collection
 * view is refreshed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using AnimeoGUIControls.ValidationRules;
using BuCoClient.ViewModels;

namespace BuCoClient.Views
    {
    /// <summary>
    /// Interaction logic for ImportDumbConfigurationView.xaml
    /// </summary>
    public partial class ImportDumbConfigurationView : AnimeoGUIControls.CustomControls.CustomWindow
        {
        public ImportDumbConfigurationView()
            {
            this.InitializeComponent();
            }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
            {
            this.Close();
            }

        private void DataGrid_InitializingNewItem(object sender, InitializingNewItemEventArgs e)
            {
            object newItem = e.NewItem;
            }

        /// <summary>
        /// Refreshing the default view of the grid's ItemsSource applies its sorting, filtering and
        /// grouping again to the edited values.
        /// </summary>
        private void DataGrid_CellEditEnding(object sender, DataGridRowEditEndingEventArgs e)
            {
            System.Windows.Data.CollectionViewSource.GetDefaultView(DataGridRemotes.ItemsSource).Refresh();
            }

        void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
            {
            if (e.PropertyName == "Programmed")
                {
                DataGridTemplateColumn readonlyColumn = new DataGridTemplateColumn
                    {
                        Header = e.PropertyName,
                        CellTemplate = (DataTemplate) this.Resources["DataGridCellTemplateProgrammedActuator"],
                    };
                // Returning early means no validation rule is added to this template column.
                e.Column = readonlyColumn;
                return;
                }

            if (e.PropertyName == "UpLimitAdjust")
                {
                // An empty header leaves this column without a title.
                DataGridTemplateColumn readonlyColumn = new DataGridTemplateColumn
                    {
                        Header = "",
                        CellTemplate = (DataTemplate) this.Resources["DataGridCellTemplateChangeUpLimitActuator"],
                    };
                e.Column = readonlyColumn;
                return;
                }

            var propDescr = e.PropertyDescriptor as RowTypeDescriptor.ColumnTypeDescriptor;
            var textColumn = e.Column as DataGridTextColumn;
            // Only columns that were generated as text columns and whose descriptor is a
            // ColumnTypeDescriptor get a rule; all other columns stay as generated.
            if (propDescr != null && textColumn != null)
                {
                switch (propDescr.ColType)
                    {
                    case "group":
                    case "id":
                        ((Binding) textColumn.Binding).ValidationRules.Add(new HexStringValidator { Length = 6 });
                        break;
                    case "ip":
                    case "downlimit":
                    case "uplimit":
                        ((Binding) textColumn.Binding).ValidationRules.Add(new IntRangeValidationRule { Min = 0, Max = 10000 });
                        break;
                    default:
                        break;
                    }
                }
            }
        }
    }
