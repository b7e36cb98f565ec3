/*
 * Code-behind for a license window that turns user actions into events and leaves the license data
 * itself to whoever subscribes. Import picks an XML file and raises ImportFile with its path.
 * Renew and Delete raise AddKeyRequested or RemoveKeyRequested with the LicenseKey bound to the
 * clicked element. The unlock handler switches the application into configuration mode.
 * DateConverter shows DateTime values as short dates in bindings and parses edited text back into
 * a DateTime.
 */
using System;
using System.Windows.Data;
using System.Windows;
using Microsoft.Win32;
using BuCoClient.Views.Interfaces;
using BuCoClient.Properties;
using Utilities;

namespace BuCoClient.Views
{
    /// <summary>
    /// Interaction logic for LicenseView.xaml
    /// </summary>
    public partial class LicenseView : ToolWindowBase, ILicenseView
    {
        #region --------------------------------- Construction -------------------------

        /// <summary>
        /// Constructor.
        /// </summary>
        public LicenseView() 
        {
            InitializeComponent();
            // Pointing the layout's DataContext at the view itself lets XAML bindings resolve
            // against its own properties, such as License.
            LayoutRoot.DataContext = this;
        }
        /// <summary>
        /// Starts with a new License, so the field holds an object before any assignment.
        /// </summary>
        private License license = new License() ;
        public License License
        {
            get
            {
                return license;
            }
            set
            {
                license = value;
                Changed("License");
            }
        }
        #region IToolWindow interface

        /// <summary>
        /// Shows this presenter as dialog (modal display).
        /// </summary>
        /// <param name="owner">Parent of this view.</param>
        public void ShowDialog(IView owner)
        {
            // An owner that is not a Window becomes null here, and the dialog then opens with no
            // owner.
            Owner = owner as Window;
            ShowDialog();
        }

        #endregion
        #endregion

        #region --------------------- ILicenseView members ------------------------

        public event EventHandler<GenericEventArgs<string>> ImportFile;
        public event EventHandler<GenericEventArgs<LicenseKey>> AddKeyRequested;
        public event EventHandler<GenericEventArgs<LicenseKey>> RemoveKeyRequested;

        /// <summary>
        /// Shows an error that no license file could be loaded.
        /// </summary>
        public void ShowLoadFileFailedError()
        {
            MessageBox.Show(Properties.Resources.strFailed2LoadLicenseFile, Properties.Resources.strLicenseErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }
        #endregion

        #region ------------------------------- Events ------------------------------
        private void RenewButton_Click(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the element actually clicked, and its DataContext is expected to
            // be a LicenseKey; anything else is passed on as null.
            FrameworkElement button = e.OriginalSource as FrameworkElement;
            if (button != null && AddKeyRequested != null)
            {
                AddKeyRequested(this, new GenericEventArgs<LicenseKey>(button.DataContext as LicenseKey));
            }
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.FileName = "license.xml";
            dlg.Filter = "*.xml|*.xml";
            dlg.Title = "Import license file";
            // ShowDialog returns a nullable bool, so comparing with true treats both cancel
            // (false) and null as no selection.
            if (dlg.ShowDialog(this) == true && ImportFile != null)
            {
                ImportFile(this, new GenericEventArgs<string>(dlg.FileName));
            }
        }

        private void ViewAccessControl_UnlockClick(object sender, System.EventArgs e)
        {
            // Unlocking goes through the main presenter, so the mode change affects the whole
            // application rather than this window alone.
            App.MainPresenter.SetApplicationMode(ApplicationMode.Configuration);
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement button = e.OriginalSource as FrameworkElement;
            if (button != null && RemoveKeyRequested != null)
            {
                RemoveKeyRequested(this, new GenericEventArgs<LicenseKey>(button.DataContext as LicenseKey));
            }
        }
        #endregion
    }


    [ValueConversion(typeof(DateTime), typeof(string))]
    public class DateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a DateTime; the cast throws for null or any other type.
            return ((DateTime)value).ToShortDateString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string txtDate = value as string;
            DateTime dt;
            // Text that fails to parse returns UnsetValue, so the binding does not write anything
            // back to its source.
            if (DateTime.TryParse(txtDate, out dt))
            {
                return dt;
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }
}//end of namespace
