namespace BuCoClient.Views.Wizard.Interfaces
{
    /// <summary>
    /// Sensor-box wizard frame; the pages are the sensor-box pages of the virgin wizard.
    /// </summary>
    public interface ISensorBoxWizardView : IWizardView
    {
    }
}
