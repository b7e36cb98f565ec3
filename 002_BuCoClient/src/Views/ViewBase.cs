/*
 * Base user control for views. On construction it copies the current application mode and user
 * level from the SelectionEvents object resolved from the App container. It also subscribes to
 * their change events, so each later change sets the matching property. Setting either property
 * raises PropertyChanged for itself and for IsReadOnly, which is derived from both. Dispatch and
 * BeginDispatch run actions on the control's dispatcher thread.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BuCoClient.EventHandlers;
using ZalnoTo;
using Unity;

namespace BuCoClient.Views
{
	public class ViewBase : UserControl, Interfaces.IView, INotifyPropertyChanged
	{
		#region Constructor

		public ViewBase()
		{
			// The getter resolves from the container on every access; if it yields null, both
			// fields keep their defaults and no handlers are attached.
			if (SelectionEvents != null)
			{
				applicationMode = SelectionEvents.ApplicationMode;
				userLevel = SelectionEvents.UserLevel;
				SelectionEvents.ApplicationModeChanged += selectionEvents_ApplicationModeChanged;
				SelectionEvents.UserLevelChanged += SelectionEvents_UserLevelChanged;
			}
		}

		void selectionEvents_ApplicationModeChanged(ApplicationMode mode)
		{
			ApplicationMode = mode;
		}

		void SelectionEvents_UserLevelChanged(UserLevel level)
		{
			UserLevel = level;
		}

		#endregion Constructor

		#region Private Properties

		protected SelectionEvents SelectionEvents
		{
			get { return App.Container.Resolve<SelectionEvents>(); }
		}
		#endregion Private Properties

		#region Public properties

        ApplicationMode applicationMode;
        UserLevel userLevel;

		public virtual bool IsReadOnly
		{
			// True unless the mode is Configuration and the level is at least Admin by integer
			// value; for example, Configuration mode with a level below Admin still gives true.
			get { return (ApplicationMode == ApplicationMode.Configuration ? false : true) || ((int)UserLevel < (int)UserLevel.Admin); }
		}

        public ApplicationMode ApplicationMode
        {
            get { return applicationMode; }
            set 
            {
                applicationMode = value; 
                Changed("ApplicationMode");
                // IsReadOnly is computed from this value, so without this notice bindings would
                // keep a stale read-only state.
                Changed("IsReadOnly");
            }
        }

        public UserLevel UserLevel
        {
            get { return userLevel; }
            set
            {
                userLevel = value;
                Changed("UserLevel");
                Changed("IsReadOnly");
            }
        }

		public ImageSource Icon
		{
			get { return (ImageSource) GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}

		public object Header
		{
			get { return GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}

		public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(ViewBase), new UIPropertyMetadata(null));
		public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ViewBase), new UIPropertyMetadata(null));
		#endregion Public properties

		#region Public activation
		public virtual bool Visible
		{
			get { return Visibility == Visibility.Visible; }
			// False sets Hidden rather than Collapsed, so the view keeps its layout space.
			set { Visibility = value ? Visibility.Visible : Visibility.Hidden; }
		}

		public void Dispatch(Action act)
		{
			// On the dispatcher thread the action runs inline; from any other thread Invoke blocks
			// until it completes.
			if (Dispatcher.CheckAccess())
				act();
			else
				Dispatcher.Invoke(act);
		}

		public void BeginDispatch(Action act)
		{
			// Always queued, even from the UI thread, so this returns before the action runs.
			Dispatcher.BeginInvoke(act);
		}
		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected void Changed(string property)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(property));
		}

		#endregion INotifyPropertyChanged Members
	}
}
