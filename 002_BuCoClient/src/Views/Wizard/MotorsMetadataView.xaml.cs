using System.Windows;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// A Wizard page: a grid of all motors of the configuration with their metadata.
    /// </summary>
    public partial class MotorsMetadataView : ViewBase, IMotorsMetadataView
    {
        private Configuration configuration;

        public MotorsMetadataView()
        {
            this.DataContext = this;

            InitializeComponent();
        }

        #region IMotorsMetadataView implementation
        public Configuration Configuration
        {
            get { return configuration; }
            set { configuration = value; Changed("Configuration"); }
        }

        /// <summary>
        /// A grid column is not in the visual tree, so it is shown or hidden from here rather than by a binding.
        /// </summary>
        public bool IsUseUnassignedVisible
        {
            get { return UnassignedColumn.Visibility == Visibility.Visible; }
            set { UnassignedColumn.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
        #endregion
    }
}
