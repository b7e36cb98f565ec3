/*
 * Shows a string-to-string dictionary through the Items property, with the control itself as
 * DataContext.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace AnimeoGUIControls
{
	/// <summary>
	/// Shows bindable info list control
	/// </summary>
	public partial class InfoListControl : UserControl
	{
		/// <summary>
		/// Assigning a new dictionary updates bindings; changing entries in the same dictionary
		/// sends no notification.
		/// </summary>
		public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items", typeof(Dictionary<string, string>), typeof(InfoListControl), new UIPropertyMetadata(new Dictionary<string,string>()));

		public Dictionary<string, string> Items
		{
			get { return (Dictionary<string, string>)GetValue(ItemsProperty); }
			set { SetValue(ItemsProperty, value); }
		}

		public InfoListControl()
		{
			InitializeComponent();
			this.DataContext = this;
		}
	}
}
