/*
 * A cell that shows a connected object's name, position and image by writing straight into named
 * child elements, and raises ActuatorDropped when an Actuator is dropped onto it. The getters read
 * the values back from those elements, and each setter raises PropertyChanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZalnoTo.DomainModel;
using System.ComponentModel;

namespace AnimeoGUIControls
{
	/// <summary>
	/// Shows object connection in facade
	/// </summary>
	public partial class FacadeCellControl : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Hands subscribers the receiving cell together with the dropped actuator.
		/// </summary>
		public delegate void ActuatorDelegate(FacadeCellControl sender, Actuator act);
		public event ActuatorDelegate ActuatorDropped;
		/// <summary>
		/// Name of connected object
		/// </summary>
		public string Text
		{
			get 
			{
				// Returns an empty string instead of null when the label has no content.
				if (textLabel.Content != null) return textLabel.Content.ToString();
				else
				return "";
			}
			set
			{
				textLabel.Content = value;
				// Raised on every set, even when the value is unchanged.
				Changed("Text");
			}
		}
		/// <summary>
		/// Position of connected object in facade
		/// </summary>
		public string Position
		{
			get
			{
				if (positionLabel.Content != null) return positionLabel.Content.ToString();
				else
					return "";
			}
			set
			{
				positionLabel.Content = value;
				Changed("Position");
			}
		}

		/// <summary>
		/// Image of connected object in facade.
		/// </summary>
		public ImageSource Image
		{
			get
			{
				return this.image.Source;
			}
			set
			{
				this.image.Source = value;
				Changed("Image");
			}
		}

		public FacadeCellControl()
		{
			// DataContext is set before the XAML loads, so bindings inside it resolve against this
			// control.
			this.DataContext = this;
			InitializeComponent();
		}

		/// <summary>
		/// Handles control event to drop actuator
		/// </summary>
		private void UserControl_Drop(object sender, DragEventArgs e)
		{
			// The drag data must hold an object stored under the Actuator type format; other
			// payloads are ignored.
			Actuator actuator = e.Data.GetData(typeof(Actuator)) as Actuator;
			if (actuator != null)
			{
				// The event fires only when the handler's sender is a FacadeCellControl.
				FacadeCellControl control = sender as FacadeCellControl;
				if (control != null)
				{
					if (ActuatorDropped != null)
						ActuatorDropped(this, actuator);
				}
			}
		}
		#region INotifyPropertyChanged Members
		private PropertyChangedEventHandler propertyChanged;
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { propertyChanged += value; }
			remove { propertyChanged -= value; }
		}
		private void Changed(string property)
		{
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(property));
			}
		}
		#endregion
	}
}
