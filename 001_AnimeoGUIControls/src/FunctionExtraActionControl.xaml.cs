/*
 * User control defined entirely by its XAML; the code only loads it.
 */
using System.Windows.Controls;

namespace AnimeoGUIControls
{
	public partial class FunctionExtraActionControl : UserControl
	{
		public FunctionExtraActionControl()
		{
			InitializeComponent();
		}
	}
}
