/*
 * Code-behind for a user control that adds no logic of its own; the constructor only builds the
 * XAML-defined content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ZalnoTo.DomainModel;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using System.Windows.Resources;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for MotorUnConfigedListControl.xaml
    /// </summary>
    public partial class MotorUnConfigedListControl : UserControl
    {
        public MotorUnConfigedListControl()
        {
            InitializeComponent();
        }
    }
}
