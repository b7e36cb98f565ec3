/*
 * Keeps a window's application mode and user level in step with a shared SelectionEvents object,
 * raising PropertyChanged for each and for the derived IsReadOnly. It listens for bubbling
 * validation errors so that bindings to HasErrors are refreshed, and each read of HasErrors walks
 * the window's visual tree. Dispatch helpers run actions on the window's UI thread. Dispose or the
 * finalizer detaches the handlers the constructor attached.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AnimeoGUIControls.CustomControls;
using BuCoClient.EventHandlers;
using BuCoClient.Views.Interfaces;
using ZalnoTo;
using Unity;

namespace BuCoClient.Views
{
    public abstract class WindowBase : CustomWindow, IView, System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        #region Fields

        private ApplicationMode applicationMode;
        private UserLevel userLevel;

        #endregion

        #region Properties

        /// <summary>
        /// Resolved from App.Container on every access, so unsubscribing in Dispose depends on the
        /// container returning the instance the constructor subscribed to.
        /// </summary>
        protected SelectionEvents SelectionEvents { get { return App.Container.Resolve<SelectionEvents>(); } }

        /// <summary>
        /// Read-only in Operation mode at any level, and in any mode for a level ordered below
        /// Admin.
        /// </summary>
        public virtual bool IsReadOnly { get { return ApplicationMode == ApplicationMode.Operation || UserLevel < UserLevel.Admin; } }

        #region IView Members

        public virtual ApplicationMode ApplicationMode
        {
            get { return applicationMode; }
            set
            {
                applicationMode = value;
                Changed("ApplicationMode");
                // IsReadOnly is derived from this value, so bindings to it are notified too.
                Changed("IsReadOnly");
            }
        }

        public virtual UserLevel UserLevel
        {
            get { return userLevel; }
            set
            {
                userLevel = value;
                Changed("UserLevel");
                Changed("IsReadOnly");
            }
        }

        public bool HasErrors
        {
            get
            {
                return HasValidationErrors(this);
            }
        }
        #endregion
        #endregion

        public WindowBase()
        {
            // The fields are set directly because no PropertyChanged listener exists yet.
            applicationMode = SelectionEvents.ApplicationMode;
            userLevel = SelectionEvents.UserLevel;

            SelectionEvents.ApplicationModeChanged += selectionEvents_ApplicationModeChanged;
            SelectionEvents.UserLevelChanged += SelectionEvents_UserLevelChanged;
            // Validation.ErrorEvent bubbles up from descendant bindings, so this one handler sees
            // errors from every child control.
            AddHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(OnError));
        }

        ~WindowBase()
        {
            Dispose(false);
        }

        private void selectionEvents_ApplicationModeChanged(ApplicationMode mode)
        {
            ApplicationMode = mode;
        }

        private void SelectionEvents_UserLevelChanged(UserLevel level)
        {
            UserLevel = level;
        }

        private void OnError(object sender, ValidationErrorEventArgs e)
        {
            // HasErrors is computed on each read, so this notification makes bindings query it
            // again.
            Changed("HasErrors");
        }

        public virtual bool Visible
        {
            get { return Visibility == Visibility.Visible; }
            set
            {
                // True goes through Show and returns, while false collapses the window rather than
                // hiding it.
                if (value == true) {
                    Show();
                    return;
                }

                Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public void Dispatch(Action act)
        {
            // Dispatch blocks until the action has run, while BeginDispatch only queues it when
            // called off the UI thread; both run it inline on the UI thread.
            if (Dispatcher.CheckAccess()) {
                act();
            } else {
                Dispatcher.Invoke(act);
            }
        }

        public void BeginDispatch(Action act)
        {
            if (Dispatcher.CheckAccess()) {
                act();
            } else {
                Dispatcher.BeginInvoke(act);
            }
        }

        #region Implementation of INotifyPropertyChanged

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void Changed(string property)
        {
            // The local copy keeps a handler removed on another thread from nulling the event
            // between the check and the call.
            var mHandler = PropertyChanged;
            if (mHandler != null) {
                mHandler(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }

        #endregion
        private bool HasValidationErrors(DependencyObject obj)
        {
            if (Validation.GetHasError(obj))
                return true;

            var tabControl = obj as TabControl;
            // TabControl items are checked directly so that errors on tabs that may not be in the
            // visual tree, such as unselected ones, are found.
            if (tabControl != null && tabControl.Items.OfType<DependencyObject>().Any(d => HasValidationErrors(d)))
                return true;

            // Depth-first search that stops at the first element reporting an error.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                if (HasValidationErrors(VisualTreeHelper.GetChild(obj, i)))
                    return true;

            return false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            SelectionEvents.ApplicationModeChanged -= selectionEvents_ApplicationModeChanged;
            SelectionEvents.UserLevelChanged -= SelectionEvents_UserLevelChanged;
            // A new delegate for the same method and target compares equal, so this removes the
            // handler added in the constructor.
            RemoveHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(OnError));
        }
    }
}
