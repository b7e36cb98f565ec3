/*
 * Code-behind for a user control whose only logic is loading its XAML content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaktionslogik für SettingsChangeEasyControl.xaml
    /// </summary>
    public partial class SettingsChangeEasyControl : UserControl
    {
        public SettingsChangeEasyControl()
        {
            InitializeComponent();
        }
    }
}
