/*
 * Keeps one shared translation window for editing a text catalog. ShowCatalog reuses that window,
 * or creates it when none exists or the stored one is not loaded, then gives it the catalog and
 * shows or focuses it. ShowIfTranslating does the same only after a window has been created once.
 * When the Translator control raises its Closed event, the window closes.
 */
using System.Windows;

using I18n;

namespace BuCoClient.Views
{
    public partial class TranslationWindow : Window
    {
        private static TranslationWindow instance;

        public static void ShowCatalog(TextCatalog catalog)
        {
            // A window that is not loaded, for example one that has been closed, is replaced with
            // a new one.
            if (instance == null || !instance.IsLoaded)
                instance = new TranslationWindow(catalog);

            instance.Catalog = catalog;

            if (instance.Visibility != Visibility.Visible)
                instance.Show();
            else
                instance.Focus();
        }

        public static void ShowIfTranslating(TextCatalog catalog)
        {
            // The instance stays non-null after its window closes, so a later call here creates a
            // fresh window.
            if (instance != null)
                ShowCatalog(catalog);
        }


        public TextCatalog Catalog
        {
            get { return Translator.Catalog; }
            set { Translator.Catalog = value; }
        }


        public TranslationWindow(TextCatalog catalog)
        {
            this.InitializeComponent();

            this.Catalog = catalog;
            // The Translator control's Closed event closes the whole window.
            Translator.Closed += this.OnClosed;
        }

        private void OnClosed()
        {
            this.Close();
        }
    }
}
