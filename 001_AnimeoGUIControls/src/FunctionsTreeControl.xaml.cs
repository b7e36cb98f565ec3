/*
 * Shows a library of Function objects split into Security and Comfort groups. The groups are not
 * stored: each read filters the current Library. When the Library property gets a new value, its
 * change callback raises PropertyChanged for both groups so bindings re-read them. Adding or
 * removing items in the same collection does not run that callback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using ZalnoTo.DomainModel;
using System.ComponentModel;
using System.Linq;

namespace AnimeoGUIControls
{
	/// <summary>
	/// Contains all Animeo function in tree categorised by type
	/// </summary>
	public partial class FunctionsTreeControl : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// The metadata callback calls Library_Changed whenever a new collection is assigned.
		/// </summary>
		public static readonly DependencyProperty LibraryProperty =
			DependencyProperty.Register("Library", typeof(IEnumerable <Function>), typeof(FunctionsTreeControl), new UIPropertyMetadata(null, (d, e) => ((FunctionsTreeControl)d).Library_Changed(d, System.EventArgs.Empty)));

		public IEnumerable<Function> Library
		{
			get
			{
				return (IEnumerable<Function>)GetValue(LibraryProperty);
			}
			set
			{
				SetValue(LibraryProperty, value);
			}
		}
		#region INotifyPropertyChanged Members
		private PropertyChangedEventHandler propertyChanged;
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { propertyChanged += value; }
			remove { propertyChanged -= value; }
		}
		#endregion

		public IEnumerable<Function> SecurityFunctions
		{
			get
			{
				// Null while no library is set, so bound lists show nothing.
				if (Library == null) return null;
				// Where is lazy, so the filter runs whenever a binding enumerates the result;
				// functions of any other type appear in neither group.
				return Library.Where<Function>(delegate(Function f) { return f.Type == FunctionType.Security; });
			}
		}

		public IEnumerable<Function> ComfortFunctions
		{
			get
			{
				if (Library == null) return null;
				return Library.Where<Function>(delegate(Function f) { return f.Type == FunctionType.Comfort; });
			}
		}

		public FunctionsTreeControl()
		{
			InitializeComponent();
			this.DataContext = this;
		}

		private void Library_Changed(object sender, System.EventArgs e)
		{
			// Both groups are re-announced because each is derived from Library.
			Changed("SecurityFunctions");
			Changed("ComfortFunctions");
		}

		private void Changed(string property)
		{
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(property));
			}
		}
	}
}
