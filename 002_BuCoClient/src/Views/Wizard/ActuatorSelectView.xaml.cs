/*
 * Presents a wizard step where the user picks a motor: either the motor being replaced or the one
 * that replaces it. The control is its own binding source. Each setter raises PropertyChanged so
 * that bound XAML re-reads it. OldActuator and SelectNewActuator feed the computed Text prompt, so
 * their setters also announce Text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using BuCoClient.Views.Wizard.Interfaces;
using System.ComponentModel;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard
{
	public partial class ActuatorSelectView : UserControl, IActuatorSelectView
	{
	    public ActuatorSelectView()
	    {
	        InitializeComponent();
            // Bindings under LayoutRoot resolve against this control's own properties; without
            // this line they would have no source.
            LayoutRoot.DataContext = this;
	    }

        #region IView interface

        public bool Visible
        {
            get { return Visibility == Visibility.Visible; }
            // Hiding uses Collapsed, so a hidden step gives up its layout space instead of leaving
            // a gap.
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public void Dispatch(Action act)
        {
            // Runs the action inline when already on the UI thread; otherwise Invoke blocks the
            // caller until the dispatcher has run it.
            if (Dispatcher.CheckAccess()) act();
            else Dispatcher.Invoke(act);
        }

        #endregion

        #region INotifyPropertyChanged interface


        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(string property)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion

        public string Header
        {
            get { return "Select motor"; }
        }

		private IEnumerable<Actuator> actuators;
		public IEnumerable<Actuator> Actuators
		{
			get
			{
				return actuators;
			}
			set
			{
				actuators = value;
				Changed("Actuators");
			}
		}

		private Actuator selectedActuator;
		public Actuator SelectedActuator
		{
			get { return selectedActuator; }
			set
			{
				selectedActuator = value;
				Changed("SelectedActuator");
			}
		}

		private Actuator oldActuator;
		public Actuator OldActuator
		{
			get { return oldActuator; }
			set
			{
				oldActuator = value;
				Changed("OldActuator");
				// Text reads OldActuator, so the prompt has to be re-read whenever the old motor
				// changes.
				Changed("Text");
			}
		}

		private bool selectNewActuator;
		public bool SelectNewActuator
		{
			get { return selectNewActuator; }
			set
			{
				selectNewActuator = value;
				Changed("SelectNewActuator");
				Changed("Text");
			}
		}

		/// <summary>
		/// Depends on SelectNewActuator: the motor to replace, or the one that replaces it.
		/// </summary>
		public string Text
		{
			get
			{
				if (!SelectNewActuator)
					return "Select the motor that is replaced.";
				// Example: with SelectNewActuator true and an old motor named M1, the prompt reads
				// "Select the new motor that replaces M1."; with no old motor it falls back to the
				// shorter wording.
				return OldActuator == null ? "Select the new motor." : String.Format("Select the new motor that replaces {0}.", OldActuator.Name);
			}
		}
	}
}
