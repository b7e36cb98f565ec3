/*
 * Window that binds its layout root to itself. Its cancel click handler returns straight away, and
 * the window stays open.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace BuCoClient.Views
{
	public partial class RebootWaitView : WindowBase
	{
		public RebootWaitView()
		{
			InitializeComponent();
            LayoutRoot.DataContext = this;
		}


        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            return;
        }
	}
}
