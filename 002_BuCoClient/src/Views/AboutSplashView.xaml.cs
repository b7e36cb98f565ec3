/*
 * Shows the about window with the assembly version and the text of acknowledgements.txt from the
 * startup folder, read as ASCII. An IOException puts its message in place of that text. Show and
 * ShowDialog set the owner before showing, and the button closes the window.
 */
using System.IO;
using System.Text;
using System.Windows;
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views
{
    public partial class AboutSplashView : ToolWindowBase, IAboutSplashView
    {
        public AboutSplashView()
        {
            InitializeComponent();
            softwareversion.Text = "Version " + App.AssemblyName.Version;
            try
            {
                acknowledgements.Text = File.ReadAllText(Path.Combine(App.startupPath, "acknowledgements.txt"), Encoding.ASCII);
            }
            catch (IOException exc)
            {
                acknowledgements.Text = exc.Message;
            }
        }

        public void Show(IView owner)
        {
            // The owner is cast to Window, so an IView that is not a Window makes this throw.
            Owner = (Window)owner;
            Show();
        }

        public void ShowDialog(IView owner)
        {
            Owner = (Window)owner;
            ShowDialog();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
