using System.Windows.Controls;

namespace AnimeoGUIControls
{
	/// <summary>
	/// Control displaying a padlock icon
	/// </summary>
	public partial class LockIconCtrl : UserControl
	{
		/// <summary>
		/// No logic here; the appearance is defined entirely in the XAML.
		/// </summary>
		public LockIconCtrl()
		{
			this.InitializeComponent();
		}
	}
}
