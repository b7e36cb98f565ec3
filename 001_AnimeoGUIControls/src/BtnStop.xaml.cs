/*
 * Code-behind for a XAML user control; the constructor only loads its markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for BtnStop.xaml
    /// </summary>
    public partial class BtnStop : UserControl
    {
        public BtnStop()
        {
            InitializeComponent();
        }
    }
}
