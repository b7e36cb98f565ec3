/*
 * Picks a DataTemplate for a domain object by matching the simple name of its runtime type against
 * five template properties, then falls back to Default and finally to the base selector. The
 * templates are dependency properties so XAML can set or bind them. The nested selector, created
 * once in the constructor and exposed through Selector, keeps a reference back to this object and
 * reads the properties each time it selects. A template set after the selector has been handed out
 * is therefore used on the next selection.
 */
using System.Windows;
using System.Windows.Controls;
using AnimeoGUIControls;
using System.ComponentModel;
using ZalnoTo.DomainModel;
using System;

namespace AnimeoGUIControls
{
	/// <summary>
	/// Class provides DataTemplates for all objects from Animeo domain model.
	/// </summary>
	public class BuCoTemplateSelector : DependencyObject, INotifyPropertyChanged
	{
		/// <summary>
		/// Handles template selection for defined categories
		/// </summary>
		private class InternalBuCoTemplateSelector : DataTemplateSelector
		{
			/// <summary>
			/// Owning object whose template properties are read on every selection.
			/// </summary>
			private BuCoTemplateSelector selector;

			public InternalBuCoTemplateSelector(BuCoTemplateSelector selector)
			{
				this.selector = selector;
			}

			public override DataTemplate SelectTemplate(object item, DependencyObject container)
			{
				// A null item gives no type match, so it falls through to Default like any unknown
				// type.
				DataTemplate template = GetTemplate(item);
				if (template != null)
					return template;
				if (selector.Default != null)
					return selector.Default;

				// Reached only when no type matched and Default is unset; the base
				// DataTemplateSelector returns null here.
				return base.SelectTemplate(item, container);
			}

			private DataTemplate GetTemplate(object obj)
			{
				if (obj == null) return null;
				Type type = obj.GetType();
				// Only the simple type name is compared, without namespace or inheritance: a class
				// named Sensor in any namespace matches, while a subclass of Sensor with another
				// name does not.
				switch (type.Name)
				{
					case "BuCo":
						return selector.BuCo;
					case "IPIO":
						return selector.IPIO;
					case "Hardware":
						return selector.Hardware;
					case "Actuator":
						return selector.Actuator;
					case "Sensor":
						return selector.Sensor;
				}
				// Unlisted types, or listed types whose template is still null, end up here.
				return null;
			}
		}

		/// <summary>
		/// The single internal selector instance, returned unchanged by Selector.
		/// </summary>
		private InternalBuCoTemplateSelector seletor;

		#region Dependency Properties
		public DataTemplate Default
		{
			get { return (DataTemplate)GetValue(DefaultProperty); }
			set { SetValue(DefaultProperty, value); }
		}

		public DataTemplate BuCo
		{
			get { return (DataTemplate)GetValue(BuCoProperty); }
			set { SetValue(BuCoProperty, value); }
		}

		public DataTemplate IPIO
		{
			get { return (DataTemplate)GetValue(IPIOProperty); }
			set { SetValue(IPIOProperty, value); }
		}

		public DataTemplate Hardware
		{
			get { return (DataTemplate)GetValue(HardwareProperty); }
			set { SetValue(HardwareProperty, value); }
		}

		public DataTemplate Actuator
		{
			get { return (DataTemplate)GetValue(ActuatorProperty); }
			set { SetValue(ActuatorProperty, value); }
		}

		public DataTemplate Sensor
		{
			get { return (DataTemplate)GetValue(SensorProperty); }
			set { SetValue(SensorProperty, value); }
		}
		#endregion

		/// <summary>
		/// Returns DataTemplateSeletor for the class
		/// </summary>
		public DataTemplateSelector Selector
		{
			get
			{
				return this.seletor; 
			}
		}
		#region Dependency Property Definitions
		/// <summary>
		/// Every template defaults to null, which SelectTemplate treats as "not set" and skips.
		/// </summary>
		public static readonly DependencyProperty DefaultProperty =
			DependencyProperty.Register("Default", typeof(DataTemplate), typeof(BuCoTemplateSelector), new UIPropertyMetadata(null));

		public static readonly DependencyProperty BuCoProperty =
			DependencyProperty.Register("BuCo", typeof(DataTemplate), typeof(BuCoTemplateSelector), new UIPropertyMetadata(null));

		public static readonly DependencyProperty IPIOProperty =
			DependencyProperty.Register("IPIO", typeof(DataTemplate), typeof(BuCoTemplateSelector), new UIPropertyMetadata(null));

		public static readonly DependencyProperty HardwareProperty =
			DependencyProperty.Register("Hardware", typeof(DataTemplate), typeof(BuCoTemplateSelector), new UIPropertyMetadata(null));

		public static readonly DependencyProperty ActuatorProperty =
			DependencyProperty.Register("Actuator", typeof(DataTemplate), typeof(BuCoTemplateSelector), new UIPropertyMetadata(null));

		public static readonly DependencyProperty SensorProperty =
			DependencyProperty.Register("Sensor", typeof(DataTemplate), typeof(BuCoTemplateSelector), new UIPropertyMetadata(null));
		#endregion
		
		public BuCoTemplateSelector()
		{
			// Passing this lets the internal selector read current property values rather than a
			// snapshot.
			this.seletor = new InternalBuCoTemplateSelector(this);
		}

		#region INotifyPropertyChanged Members
		/// <summary>
		/// Explicit backing delegate so Changed can invoke the handlers directly.
		/// </summary>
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
