/*
 * Sets up the process before any window exists. It configures log4net from the application config,
 * names the UI thread and applies the UI culture from Settings.Culture. It also stores the Windows
 * user name as a log4net global property. Only then does it create and show the main presenter.
 */
using BuCoMonitor.Pressenters;
using BuCoMonitor.Views;
using System.Threading;
using System.Windows;

namespace BuCoMonitor
{
    public partial class App : Application
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(App));
        MainPresenter pressenter;

        protected override void OnStartup(StartupEventArgs e)
        {
            log4net.Config.XmlConfigurator.Configure();

            Thread.CurrentThread.Name = "Main";

            // An unknown culture name in settings makes the CultureInfo constructor throw here,
            // before any window is shown.
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(BuCoMonitor.Properties.Settings.Default.Culture);
            
            log4net.GlobalContext.Properties["WindowsUser"] = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            log.Info("Logging started");

            pressenter = new MainPresenter(new MainView());

            pressenter.Show();

            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {            
            base.OnExit(e);
        }
    }
}
