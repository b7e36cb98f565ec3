/*
 * Provides a translation editor control that binds its language and catalog selections to itself,
 * switching languages through the static TextDatabase and refreshing the catalog property list
 * after every save, reload or catalog change. Property setters raise PropertyChanged so the XAML
 * bindings pick up new values. A language change offers to save pending updates before Reload, and
 * Save always ends in Reload, so the list shows the database state after the write. Import writes
 * a file into a named language through a separate TextDatabase instance, while export writes the
 * current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace I18n
{
    public partial class TranslationControl : UserControl,
                                              System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the bound properties; assign through the properties so change
        /// notifications fire.
        /// </summary>
        private List<TextCatalog> catalogs;
        private TextCatalog       catalog;
        private List<string>      languages;
        private string            currentLanguage;

        public List<TextCatalog> Catalogs { get { return catalogs; } set { catalogs = value; DoPropertyChanged( "Catalogs" ); } }
        public TextCatalog       Catalog  { get { return catalog; }  set { catalog = value;  DoPropertyChanged( "Catalog" ); } }

        public List<string> Languages      { get { return languages; }       set { languages = value;       DoPropertyChanged( "Languages" ); } }
        public string       CurrentLanguage { get { return currentLanguage; } set { currentLanguage = value; DoPropertyChanged( "CurrentLanguage" ); } }

        public event Action                                   Closed;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event is copied to a local first so a handler unsubscribing between the null check
        /// and the call cannot cause a null invocation.
        /// </summary>
        protected void DoPropertyChanged( string propertyName )
        {
            var handler = this.PropertyChanged;
            if( handler != null )
                handler( this, new System.ComponentModel.PropertyChangedEventArgs( propertyName ) );
        }

        public TranslationControl()
        {
            this.InitializeComponent();

            // Using itself as DataContext lets the XAML bind directly to Languages,
            // CurrentLanguage, Catalogs and Catalog.
            this.DataContext = this;

            // If any load throws, the later assignments are skipped and those properties stay
            // null, so a failure reading languages also leaves Catalogs unset.
            try {
                Languages = TextDatabase.GetAvailableLanguages();
                CurrentLanguage = TextDatabase.Current.Language;
                Catalogs = TextDatabase.GetCatalogs();
            } catch { }
        }

        private void LanguageCombo_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            // The save prompt runs before Reload so unsaved edits are written under the previous
            // language instead of being dropped when the language switches.
            if( TextDatabase.Current.Updated )
                if( MessageBox.Show( "Do you want to save changes?",
                                     "Translation Updated",
                                     MessageBoxButton.YesNo ) == MessageBoxResult.Yes )
                    Save();

            Reload();

        }

        private void CatalogCombo_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            // Clearing first forces the list to rebind, since reassigning the same Properties
            // collection alone would not refresh it.
            this.CatalogList.ItemsSource = null;
            this.CatalogList.ItemsSource = Catalog.Properties;
        }

        private void SaveMenuItem_Click( object sender, RoutedEventArgs e )
        {
            Save();
        }

        private void ReloadMenuItem_Click( object sender, RoutedEventArgs e )
        {
            Reload();
        }

        private void ImportMenuItem_Click( object sender, RoutedEventArgs e )
        {
            var ofd = new Microsoft.Win32.OpenFileDialog()
            {
                CheckFileExists = true,
                CheckPathExists = true,
                Multiselect     = false,
                Title           = "Import Language File",
                Filter          = "Language files (*.txml)|*.txml|All files (*.*)|*.*"
            };

            if( ofd.ShowDialog() != true )
                return;

            string name = "";
            if( !AnimeoGUIControls.InputDialog.QueryInput( Window.GetWindow( this ), "Imported Language Name", "What is the name of the imported language?", ref name ) )
                return;

            if( string.IsNullOrEmpty( name ) )
                return;
            // Normalises case to a capital first letter and lowercase rest, so "fRENCH" becomes
            // "French"; this matters for the Contains check below, which is case-sensitive.
            name = name.Substring( 0, 1 ).ToUpper() + name.Substring( 1, name.Length - 1 ).ToLower();

            if( Languages.Contains( name ) )
                if( MessageBox.Show( "Language exists, do you want to overwrite it whith new translations?", "Language already exists!", MessageBoxButton.YesNo, MessageBoxImage.Exclamation )
                    == MessageBoxResult.No )
                    return;

            // A fresh instance loads and saves the imported file, leaving TextDatabase.Current and
            // its unsaved edits untouched.
            var db = new TextDatabase();
            db.LoadLanguageFromFile( ofd.FileName );
            db.Language = name;
            db.SaveLanguageUpdates();

            // Languages is refreshed before selecting so the new name exists among the combo's
            // items.
            Languages = TextDatabase.GetAvailableLanguages();
            LanguageCombo.SelectedItem = name;

            MessageBox.Show( "Language Imported.", "Import succeded", MessageBoxButton.OK, MessageBoxImage.Asterisk );
        }

        private void ExportMenuItem_Click( object sender, RoutedEventArgs e )
        {
            var sfd = new Microsoft.Win32.SaveFileDialog()
            {
                AddExtension    = true,
                CheckPathExists = true,
                Filter          = "Language files (*.txml)|*.txml|All files (*.*)|*.*",
                OverwritePrompt = true,
                Title           = "Export Language"
            };

            if( sfd.ShowDialog() != true )
                return;

            // Exports whatever Current holds in memory, including edits not yet saved.
            TextDatabase.Current.SaveLanguageToFile( sfd.FileName );

            MessageBox.Show( "Language Exported.", "Export succeded", MessageBoxButton.OK, MessageBoxImage.Asterisk );
        }

        private void CloseMenuItem_Click( object sender, RoutedEventArgs e )
        {
            // Closing is left to the subscriber; with none attached, the menu item does nothing.
            if( Closed != null )
                Closed();
        }

        private void ShowButton_Click( object sender, RoutedEventArgs e )
        {
            if( this.Catalog != null )
                this.Catalog.Show();
        }

        public void Save()
        {
            TextDatabase.Current.SaveLanguageUpdates();
            Reload();
        }

        public void Reload()
        {
            // The language comes from the combo's selected item, not from CurrentLanguage.
            TextDatabase.SetLanguage( LanguageCombo.SelectedItem.ToString() );

            CatalogList.ItemsSource = null;

            if( Catalog != null )
                CatalogList.ItemsSource = Catalog.Properties;
        }
    }
}
