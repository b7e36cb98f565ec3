/*
 * Code-behind for the wait window shown by the progress indicators; it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace AnimeoGUIControls
{
    public partial class WaitAnimation : Window
    {
        public WaitAnimation()
        {
            InitializeComponent();
        }
    }
}
