/*
 * A window that hosts a given UserControl as its content child. The static Show creates, shows and
 * returns it.
 */
using System.Windows;
using System.Windows.Controls;

namespace BuCoClient.Controls
{
    /// <summary>
    /// Interaction logic for UserControlWrapperWindow.xaml
    /// </summary>
    public partial class UserControlWrapperWindow : Window
    {
        public static UserControlWrapperWindow Show(UserControl uc)
        {
            UserControlWrapperWindow window = new UserControlWrapperWindow(uc);
            window.Show();
            return window;
        }

        public UserControlWrapperWindow(UserControl uc)
        {
            InitializeComponent();
            this.Contents.Child = uc;
            // This forces the control visible even if it was hidden or collapsed before being
            // wrapped.
            uc.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
