/*
 * Shows the main view, then repeats the connect dialog until a controller is obtained or the user
 * cancels. Once connected, it sets the monitor's actuator and command intervals to one second. It
 * downloads the commissioning database into the running configuration and hands the result to the
 * view. Finally it subscribes to three monitor events. Each handler passes fresh data to the view
 * through View.Dispatch, so the assignment is made by the view's dispatcher rather than on the
 * raising thread.
 */
using AnimeoGUIControls;
using ZalnoTo;
using ZalnoTo.DomainModel;
using BuCoMonitor.Views;
using BuCoMonitor.Views.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace BuCoMonitor.Pressenters
{
    class MainPresenter
    {
        BuCoController controller;

        internal IMainView View { get; private set; }
        private BuCoController Controller
        {
            get { return controller; }
            // Every assignment, including null after a failed attempt, is mirrored into
            // View.Controller.
            set
            {
                controller = value;
                View.Controller = value;
            }
        }

        internal MainPresenter(IMainView view)
        {
            View = view;
        }

        internal void Show()
        {
            View.Show();

            ConnectPressenter connectPressenter;
            do
            {
                connectPressenter = new ConnectPressenter(new ConnectView());
                Controller = connectPressenter.Connect((Window)View) as BuCoController;

                // On cancel, Show returns with the view open but with no controller and no monitor
                // subscriptions.
                if (connectPressenter.Cancel)
                {
                    return;
                }
            }
            while (Controller == null);

            Controller.Monitor.ActuatorsInterval = TimeSpan.FromSeconds(1);
            Controller.Monitor.CommandInterval = TimeSpan.FromSeconds(1);

            var buCo = Controller.RunningConfig;
            // The running config object is passed by ref, so the download may fill it or replace
            // it before the view gets it.
            Controller.DownloadConfig(ref buCo, ConfigDatabase.Commissioning);
            View.BuCo = buCo;

            Controller.Monitor.CommitNumberChanged += Monitor_CommitNumberChanged;
            Controller.Monitor.CommandStatesUpdated += Monitor_CommandStatesUpdated;
            Controller.Monitor.IPIOStatesUpdated += Monitor_IPIOStatesUpdated;
        }

        void Monitor_IPIOStatesUpdated(IBuCoStateMonitor monitor, IBuCoController controller, IEnumerable<IPIO> ipios)
        {
            // ToList runs inside the dispatched action, so the sequence is enumerated when the
            // dispatcher executes it.
            View.Dispatch(() => { View.SubCos = ipios.ToList(); });
        }

        void Monitor_CommandStatesUpdated(IBuCoStateMonitor monitor, IBuCoController controller)
        {
           View.Dispatch(() => { View.CommandStates = monitor.GetCommandStates(); });
        }

        void Monitor_CommitNumberChanged(IBuCoStateMonitor monitor, IBuCoController controller)
        {
            // On a new commit number the running config is invalidated, read again and overlaid
            // with commissioning data, and only then sent to the view.
            Controller.InvalidateRunningConfig();

            var buCo = Controller.RunningConfig;

            Controller.DownloadConfig(ref buCo, ConfigDatabase.Commissioning);
            // Any exception thrown while the view applies the new config is swallowed.
            View.Dispatch(() => { try { View.BuCo = buCo; } catch { } });
        }
    }
}
