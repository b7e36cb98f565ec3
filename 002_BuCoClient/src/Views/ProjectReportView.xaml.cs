using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Data.Entity;
using ZalnoTo.DomainModel;
using BuCoClient.Properties;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Printing;

namespace BuCoClient.Views
{
    public partial class ProjectReportView : WindowBase
	{
		private ZalnoTo.DomainModel.Configuration configuration;

		public ProjectReportView()
		{
            InitializeComponent();
        }

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            // Create the print dialog now, where a Window object has been created
            PrintDialog printDialog = new PrintDialog();

            // Present the print dialog
            if (printDialog.ShowDialog() == true)
        	{
                try
                {
                    // Sizing the document to the chosen printer's printable area also changes how
                    // the viewer pages it on screen.
                    var doc = Reader.Document as FlowDocument;
                    doc.ColumnWidth = printDialog.PrintableAreaWidth;
                    doc.PageWidth = printDialog.PrintableAreaWidth;
                    doc.PageHeight = printDialog.PrintableAreaHeight;
                    doc.PagePadding = new Thickness(50);
                    var ps = Reader.Document as IDocumentPaginatorSource;
                    printDialog.PrintDocument(ps.DocumentPaginator, Properties.Resources.strProjectReportTitle);
                }
                catch
                {
                    MessageBox.Show(Application.Current.MainWindow, Properties.Resources.strPrintError, Properties.Resources.strProjectReportTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }
        
        #region Public Properties

        public ZalnoTo.DomainModel.Configuration Configuration
        {
            get { return configuration; }
            set
            {
                configuration = value;

                // The flow document gets the data context, so the report bindings and the
                // SensorsView source Site.mySensor resolve against this configuration.
                ProjectReport.DataContext = Configuration;                
            }
        }

        #endregion Public Properties

        #region Event Handlers

        private void SensorsView_Filter(object sender, FilterEventArgs e)
        {
            // Only sensors marked Use appear in the report, and every item in Site.mySensor has to
            // be a Sensor or the cast throws.
            e.Accepted = ((Sensor)e.Item).Use;
        }

        #endregion Event Handlers
    }
}
