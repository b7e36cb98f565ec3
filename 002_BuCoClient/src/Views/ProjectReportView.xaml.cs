using System.Collections.Generic;
using System.Linq;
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
            // The sensors view is taken now, so its source binding has resolved by the time
            // Loaded fills the report.
            var sensorsView = (CollectionViewSource)ProjectReport.Resources["SensorsView"];
            Loaded += (sender, e) => Fill(sensorsView.View.Cast<Sensor>());
        }

        /// <summary>
        /// Fills each section from the configuration: a heading and one line per item.
        /// </summary>
        private void Fill(IEnumerable<Sensor> sensors)
        {
            var buCo = Configuration.BuCo;
            Fill(GeneralParametersSection, "General parameters", new[]
            {
                "Project name: " + Configuration.BuildingName,
                "Location: " + Configuration.Location,
                "Longitude / latitude: " + Configuration.Longitude + " / " + Configuration.Latitude,
                "Time zone: " + Configuration.TimeZone,
                "E-mail for errors: " + Configuration.ErrorsEmail,
                "E-mail for service: " + Configuration.ServiceEmail,
                "Installer company: " + Configuration.InstallerCompany,
                "Installer contact / phone: " + Configuration.InstallerContact + " / " + Configuration.InstallerPhone,
                "Installer e-mail: " + Configuration.InstallerEMail,
                "Configured by: " + Configuration.ConfiguredBy
            });
            Fill(ZonesTreeSection, "Zones", new string[0]);
            AddZone(buCo.BuildingGroup, 0);
            Fill(FacadesSection, "Facades", buCo.Facades.Select(f => f.Name));
            Fill(SecurityZonesSection, "Security zones", buCo.SecurityGroups.Select(g => g.Name));
            Fill(ComfortZonesSection, "Comfort zones", buCo.ComfortGroups.Select(g => g.Name));
            Fill(RemotesSection, "Remotes", buCo.Remotes.Select(r => r.Name + " (" + r.RemoteType + ")"));
            Fill(SensorsSection, "Sensors", sensors.Select(s => s.Name + " (" + s.Type + ")"));
        }

        private static void Fill(Section section, string heading, IEnumerable<string> lines)
        {
            section.Blocks.Add(new Paragraph(new Run(heading)) { FontSize = 16, FontWeight = FontWeights.Bold });
            foreach (var line in lines)
                section.Blocks.Add(new Paragraph(new Run(line)));
        }

        /// <summary>
        /// One line per zone, indented under its parent.
        /// </summary>
        private void AddZone(Group zone, int depth)
        {
            ZonesTreeSection.Blocks.Add(new Paragraph(new Run(zone.Name + " (" + zone.Type + ")")) { Margin = new Thickness(16 * depth, 0, 0, 0) });
            foreach (var child in zone.ChildGroups)
                AddZone(child, depth + 1);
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

                // The flow document gets the data context, so the SensorsView source BuCo.Sensors
                // resolves against this configuration.
                ProjectReport.DataContext = Configuration;                
            }
        }

        #endregion Public Properties

        #region Event Handlers

        private void SensorsView_Filter(object sender, FilterEventArgs e)
        {
            // Only sensors marked Use appear in the report, and every item in BuCo.Sensors has to
            // be a Sensor or the cast throws.
            e.Accepted = ((Sensor)e.Item).Use;
        }

        #endregion Event Handlers
    }
}
