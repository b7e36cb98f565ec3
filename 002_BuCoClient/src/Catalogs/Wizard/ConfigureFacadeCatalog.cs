/*
 * Supplies the texts of the wizard step that names a new facade and sets its cardinal direction.
 * It also serves as a one-way WPF converter that turns a direction value into its label. The
 * sixteen compass keys double as lookup keys, because Convert uses the value's ToString, so the
 * key names must match how the direction values print. Show places the step's view in the wizard
 * control with the Header text as caption.
 */
using System;
using BuCoClient.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using I18n;
using Unity;

namespace BuCoClient.Catalogs.Wizard
{
    using System.Windows.Data;

    /// <summary>
    /// Class ConfigureFacadeCatalog
    /// </summary>
    internal class ConfigureFacadeCatalog : TextCatalog, IValueConverter
    {
        #region Constructors and destructors

        /// <summary>
        /// Initializes a new instance of the ConfigureFacadeCatalog class. 
        /// </summary>
        public ConfigureFacadeCatalog() : 
            base("Wizard.ConfigureFacade")
        {
            this.AddProperty(new TextProperty("Header", "Configure a new facade, Name and Cardinal direction."));

            // The labels step by 22.5 degrees with the fraction dropped, so 22.5 shows as 22 and
            // 67.5 as 67.
            this.AddProperty(new TextProperty("North", "North (0°)"));
            this.AddProperty(new TextProperty("NorthNorthEast", "North North-east (22°)"));
            this.AddProperty(new TextProperty("NorthEast", "North-east (45°)"));
            this.AddProperty(new TextProperty("EastNorthEast", "East North-east (67°)"));
            this.AddProperty(new TextProperty("East", "East (90°)"));
            this.AddProperty(new TextProperty("EastSouthEast", "East South-east (112°)"));
            this.AddProperty(new TextProperty("SouthEast", "South-east (135°)"));
            this.AddProperty(new TextProperty("SouthSouthEast", "South South-east (157°)"));
            this.AddProperty(new TextProperty("South", "South (180°)"));
            this.AddProperty(new TextProperty("SouthSouthWest", "South South-west (202°)"));
            this.AddProperty(new TextProperty("SouthWest", "South-west (225°)"));
            this.AddProperty(new TextProperty("WestSouthWest", "West South-west (247°)"));
            this.AddProperty(new TextProperty("West", "West (270°)"));
            this.AddProperty(new TextProperty("WestNorthWest", "West North-west (292°)"));
            this.AddProperty(new TextProperty("NorthWest", "North-west (315°)"));
            this.AddProperty(new TextProperty("NorthNorthWest", "North North-west (337°)"));
        }

        #endregion

        #region Methods

        /// <summary> 
        /// Method for showing the catalog 
        /// </summary>
        public override void Show()
        {
            // The Header text becomes the caption for the resolved view.
            WizardControl.Show(App.Container.Resolve<IConfigureFacadeView>(), this["Header"].Text);
        }

        /// <summary>
        /// A value whose ToString is SouthWest returns "South-west (225°)".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value returns null, so the bound element shows nothing.
            if(value != null)
            {
                TextProperty property = this[value.ToString()];
                // Unlike the anomaly catalog, there is no ContainsProperty check before the
                // indexer; a null from the indexer also ends in null.
                if(property != null)
                {
                    return property.Text;
                }
            }
            return null;
        }

        /// <summary>
        /// Conversion is one way; writing a label back throws NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
