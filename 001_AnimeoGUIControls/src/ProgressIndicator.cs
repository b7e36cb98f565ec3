/*
 * Displays a WaitAnimation window while work runs, in two ways. ProgressIndicator hosts the window
 * on its own STA background thread with its own dispatcher loop, blocks its creator until the
 * window is shown, and closes it by posting Close to that dispatcher; closing then shuts the loop
 * down. ProgressIndicator2 instead shows the window modally on the calling thread and uses a
 * background thread either to wait or to run the work and then post the close back. In both
 * classes the static Show and Hide pair shares one static instance, while ShowDuring creates an
 * instance that runs the work and closes its window itself.
 */
using System;
using System.Windows;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Controls;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Shows an animated "In Progress" dialog on a background thread.
    /// </summary>
    public class ProgressIndicator
    {
        // - Fields -
        private WaitAnimation wa;
        /// <summary>
        /// Set only by Show and used by Hide, so a second Show replaces the reference and Hide then
        /// closes only the newest window.
        /// </summary>
        private static ProgressIndicator pi;
        private Thread waitThread;
        /// <summary>
        /// Signaled by the window thread once the window is shown; the constructor waits on it so
        /// wa exists before Stop can touch it.
        /// </summary>
        private System.Threading.AutoResetEvent inProgress;

        // - Constructs and Destructs -

        public ProgressIndicator()
        {
            waitThread = new Thread(new ThreadStart(Run));
            // WPF windows need an STA thread; IsBackground lets the process exit even while this
            // thread's dispatcher loop is still running.
            waitThread.SetApartmentState(ApartmentState.STA);
            waitThread.IsBackground = true;
            inProgress = new AutoResetEvent(false);
           
            waitThread.Start();
            // Blocks the caller until Run has created and shown the window.
            inProgress.WaitOne();
        }

        public ProgressIndicator(Window owner, ThreadStart workToDo):this()
        {
            // The work runs on the caller's thread while the window animates on its own thread.
            workToDo();
            Stop();
        }

        private void wa_Closed(object sender, EventArgs e)
        {
            wa.Closed -= new EventHandler(wa_Closed);
            // Ends the Dispatcher.Run loop started in Run, which lets the window thread finish.
            wa.Dispatcher.InvokeShutdown();
            inProgress.Close();
            inProgress = null;
        }
        // - Methods -
        private void Run()
        {
            wa = new WaitAnimation();
            wa.Closed += new EventHandler(wa_Closed);
            wa.Show();
            inProgress.Set();
            // Pumps messages for the window on this thread until wa_Closed shuts the dispatcher
            // down.
            Dispatcher.Run();
        }

        private void Stop()
        {
            // BeginInvoke marshals the close onto the window's thread, so Stop can be called from
            // any thread and returns without waiting for the close.
            wa.Dispatcher.BeginInvoke(new Action(() =>
            {
                wa.Close();
            }));
        }

        // - Static Methods -
        public static void Show()
        {
            pi = new ProgressIndicator();
        }
        public static void ShowDuring(ThreadStart workToDo)
        {
            // Instances made here are not stored in pi, so Hide does not affect them.
            new ProgressIndicator(Application.Current.MainWindow,workToDo);
        }
        public static void ShowDuring(Window owner, ThreadStart workToDo)
        {
            new ProgressIndicator(owner, workToDo);
        }


        public static void Hide()
        {
            if (pi!=null)
            pi.Stop();
        }
    }

    /// <summary>
    /// Shows an animated "In Progress" dialog.
    /// </summary>
    public class ProgressIndicator2
    {
        // - Fields -
        private WaitAnimation wa;
        private static ProgressIndicator2 pi;
        private Thread waitThread;
        private System.Threading.AutoResetEvent inProgress;

        // - Constructs and Destructs -

        public ProgressIndicator2()
        {
            // The window is created on the calling thread, which therefore owns it and its
            // dispatcher.
            wa = new WaitAnimation();
            waitThread = new Thread(new ThreadStart(Run));
            waitThread.SetApartmentState(ApartmentState.STA);
            waitThread.IsBackground = true;
            inProgress = new AutoResetEvent(false);
     
            waitThread.Start();
            wa.Loaded += new RoutedEventHandler(wa_Loaded);
            // Stored before ShowDialog because ShowDialog blocks this constructor until the window
            // closes; Hide, called from another thread, reaches the window through pi.
            pi = this;
            wa.ShowDialog();
        }

        /// <summary>
        /// Releases the background thread waiting on inProgress once the window has loaded.
        /// </summary>
        void wa_Loaded(object sender, RoutedEventArgs e)
        {
            inProgress.Set();
        }

        public ProgressIndicator2(Window owner, ThreadStart workToDo)
        {
            wa = new WaitAnimation();
            waitThread = new Thread(() =>
            {
                // inProgress is assigned below but before the thread starts, so it is set here;
                // waiting for Loaded means the work starts only once the window is up.
                inProgress.WaitOne();
                workToDo();
                Stop();
            });
            waitThread.SetApartmentState(ApartmentState.STA);
            waitThread.IsBackground = true;
            inProgress = new AutoResetEvent(false);

            waitThread.Start();
            wa.Loaded += new RoutedEventHandler(wa_Loaded);
            // Blocks until Stop closes the window after the work finishes.
            wa.ShowDialog();
        }

        // - Methods -
        private void Run()
        {
            inProgress.WaitOne();
        }

        private void Stop()
        {
            wa.Dispatcher.BeginInvoke(new Action(()=>
            {
                wa.Close();
            }));
        }

        // - Static Methods -
        public static void Show()
        {
            pi = new ProgressIndicator2();
        }
        public static void ShowDuring(ThreadStart workToDo)
        {
            // Creates a ProgressIndicator, the variant with its own window thread, rather than a
            // ProgressIndicator2.
            new ProgressIndicator(Application.Current.MainWindow, workToDo);
        }
        public static void ShowDuring(Window owner, ThreadStart workToDo)
        {
            new ProgressIndicator(owner, workToDo);
        }
        public static void Hide()
        {
            if (pi != null)
            pi.Stop();
        }
    }
}
