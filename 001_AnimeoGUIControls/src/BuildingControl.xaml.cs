/*
 * Code-behind for a XAML user control; the constructor only calls InitializeComponent, which loads
 * the markup defined alongside it and connects its named elements.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for BuildingControl.xaml
    /// </summary>
    public partial class BuildingControl : UserControl
    {
        public BuildingControl()
        {
            InitializeComponent();
        }
    }
}
