/*
 * Base for presenters that holds a view and the current Configuration and keeps that configuration
 * in step with ConfigurationSelected events. The constructor stores the view and then calls
 * Subscribe, which copies the main presenter's configuration and attaches the handler;
 * Dispose(bool) detaches it, whether reached through Dispose or the finalizer.
 */
using System;
using System.ComponentModel;
using System.Linq;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;
using BuCoClient.EventHandlers;
using Unity;

namespace BuCoClient.Presenters
{
    /// <summary>
    /// This abstract class represents all the Presenters in the application. It inherits the Dispose() method that deletes the finalizer
    /// that all the Presenters get, which is necessary when going from one sceen to another.
    /// </summary>
    /// <typeparam name="T">The view that is the child of IView</typeparam>
    public abstract class PresenterBase<T> : INotifyPropertyChanged, IDisposable
    {
        private T _View;
        public T View
        {
            get
            {
                return _View;
            }
            protected set
            {
                _View = value;
            }
        }

        private Configuration _configuration;
        /// <summary>
        /// The setter does not assign the field; it goes through the virtual OnConfigurationChanged
        /// so overrides see every update.
        /// </summary>
        public Configuration Configuration
        {
            get { return _configuration; }
            set
            {
                OnConfigurationChanged(value);
            }
        }
        
        public SelectionEvents SelectionEvents
        {
            // Resolved from App.Container on every access rather than cached, so subscribing and
            // unsubscribing each perform a lookup.
            get
            {
                return App.Container.Resolve<SelectionEvents>();
            }
        }

        public PresenterBase(T view)
        {
            View = view;
            // Subscribe is virtual and called from the base constructor, so an override runs
            // before the derived class's constructor body.
            Subscribe();
        }

        ~PresenterBase()
        {
            Dispose(false);
            string.Format("{0} ({1}) Finalized", GetType().Name, GetHashCode());
        }

        protected virtual void Subscribe()
        {
            // Skipped when no main presenter exists, leaving Configuration null until a selection
            // event arrives.
            if (App.MainPresenter != null)
                Configuration = App.MainPresenter.Configuration;

            SelectionEvents.ConfigurationSelected += SelectionEvents_ConfigurationSelected;
        }

        /// <summary>
        /// The base implementation stores the value and notifies; an override that does not call it
        /// leaves Configuration unchanged.
        /// </summary>
        public virtual void OnConfigurationChanged(Configuration conf)
        {
            _configuration = conf;
            Changed("Configuration");
        }

        void SelectionEvents_ConfigurationSelected(IView view, Configuration config)
        {
            OnConfigurationChanged(config);
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void Changed(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            // The handler has just been detached, so the finalizer is suppressed.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Removes this presenter's handler from the shared SelectionEvents; removing a handler
            // that is not attached has no effect.
            SelectionEvents.ConfigurationSelected -= SelectionEvents_ConfigurationSelected;
        }

        #endregion
    }
}
