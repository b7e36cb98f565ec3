/*
 * Holds the status strings shown during the hardware discover sequence, registered under
 * Common.DiscoverProgress. There is one key per discovery stage, plus keys for the idle, success,
 * failure and abort states.
 */
using I18n;

namespace BuCoClient.Catalogs
{
    class DiscoverProgressCatalog : TextCatalog
    {
        public DiscoverProgressCatalog() : 
            base("Common.DiscoverProgress")
        {
            // The not-started state maps to an empty string, so the idle state shows no text.
            this.AddProperty(new TextProperty("DiscoverNotStarted", ""));
            this.AddProperty(new TextProperty("DiscoverSuccess", "Discover sequence completed successfully"));
            this.AddProperty(new TextProperty("DiscoverFailed", "Discover sequence failed!"));
            this.AddProperty(new TextProperty("DiscoverIPIO", "Discovering SubCos..."));
            this.AddProperty(new TextProperty("DiscoverHardware", "Discovering Hardware..."));
            this.AddProperty(new TextProperty("DiscoverActuators", "Discovering Motors..."));
            this.AddProperty(new TextProperty("DiscoverSensors", "Discovering Sensors..."));
            this.AddProperty(new TextProperty("DiscoverRemotes", "Discovering Remotes..."));
            this.AddProperty(new TextProperty("DiscoverOptimizing", "Optimizing radio coverage..."));
            this.AddProperty(new TextProperty("DiscoverCommit", "Committing discovered hardware..."));
            // StepOfStep takes three values. "Discovering Sensors...", 4 and 9 give "Discovering
            // Sensors... Step 4 / 9".
            this.AddProperty(new TextProperty("StepOfStep", "{0} Step {1} / {2}"));
            this.AddProperty(new TextProperty("DiscoverAborting", "Aborting discover..."));
            this.AddProperty(new TextProperty("DiscoverAborted", "Discover sequence aborted"));
        }

        /// <summary>
        /// Showing this catalog opens no view; it only supplies strings.
        /// </summary>
        public override void Show()
        {
        }
    }
}
