/*
 * Welcome page with a sensor box count, a Skip choice and a ShowSkip flag, plus property change
 * notification.
 */
using BuCoClient.Views.Interfaces;
using System.ComponentModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public interface ISensorBoxWelcomeView : IView, INotifyPropertyChanged
    {
        string Header { get; }

        bool ShowSkip { get; set; }

        bool Skip { get; set; }
        
        int NumSensorBoxes { get; set; }
    }
}
