/*
 * ComboBox subclass whose look comes from its XAML. It adds a settable
 * PublicSelectionBoxItemTemplate, because the built-in SelectionBoxItemTemplate is read-only.
 */
using System.Windows;
using System.Windows.Controls;

namespace AnimeoGUIControls
{
	public partial class FullyTemplatedComboBox : ComboBox
    {
        public FullyTemplatedComboBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to null until a template is assigned.
        /// </summary>
        public static readonly DependencyProperty PublicSelectionBoxItemTemplateProperty =
            DependencyProperty.Register("PublicSelectionBoxItemTemplate", typeof(DataTemplate), typeof(FullyTemplatedComboBox), new UIPropertyMetadata(null));

        public DataTemplate PublicSelectionBoxItemTemplate
        {
            get
            {
                return (DataTemplate)GetValue(PublicSelectionBoxItemTemplateProperty);
            }
            set
            {
                SetValue(PublicSelectionBoxItemTemplateProperty, value);
            }
        }
    }
} 
