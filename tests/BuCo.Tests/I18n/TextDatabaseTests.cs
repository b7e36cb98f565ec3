/*
 * Exercises the static text database against translation files written into a fresh temporary
 * folder. Each test builds a small catalog of default texts, writes a language file that lists
 * that catalog by its unique name, then switches the language and checks the texts, statuses and
 * format parameters the catalog serves. The constructor points TextDatabase.TranslationsPath at
 * the folder before any test code runs. Dispose clears the current database and deletes the
 * folder, so each test starts with no language loaded. LanguageFile, WriteLanguage and Translated
 * all use the same catalog name, so the written XML and the XPath lookup address the same catalog
 * element.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using I18n;
using Xunit;

namespace BuCo.Tests.I18n
{
    // TextDatabase keeps its catalogs and current language in static fields: one class, run in sequence.
    public class TextDatabaseTests : IDisposable
    {
        /// <summary>
        /// The constructor adds the given properties first. Then, when copyFrom is not null, it
        /// copies that catalog's properties, which the copy test relies on.
        /// </summary>
        private class Catalog : TextCatalog
        {
            public Catalog(string name, TextCatalog copyFrom, params TextProperty[] properties) : base(name)
            {
                foreach (var p in properties) AddProperty(p);
                if (copyFrom != null) CopyProperties(copyFrom);
            }

            /// <summary>
            /// Empty because the tests only read texts and never display a catalog.
            /// </summary>
            public override void Show() { }
        }

        private readonly string dir;
        /// <summary>
        /// The GUID suffix makes each test's catalog name unique, so catalog entries from earlier
        /// tests never match this one.
        /// </summary>
        private readonly string name = "Test." + Guid.NewGuid().ToString("N");

        public TextDatabaseTests()
        {
            dir = Path.Combine(Path.GetTempPath(), "i18n-" + Guid.NewGuid().ToString("N"));
            // The Translations subfolder must exist before files are written into it, while
            // TranslationsPath is set to its parent, the app folder.
            Directory.CreateDirectory(Path.Combine(dir, "app", "Translations"));
            TextDatabase.TranslationsPath = Path.Combine(dir, "app");
        }

        public void Dispose()
        {
            // Resetting Current makes the next test start from the default texts, and the
            // recursive delete removes the language files together with their links.
            TextDatabase.Current = null;
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// symlink takes the target first and the link name second. Its int result is never checked
        /// here.
        /// </summary>
        [DllImport("libc")]
        private static extern int symlink(string target, string link);

        // The database builds its file names with backslashes. Under Mono the XML reader takes them
        // as separators and a FileStream does not, so the second name is linked to the first.
        private string LanguageFile(string language)
        {
            // The file name is the lower-cased language, so German becomes german.txml.
            string file = Path.Combine(dir, "app", "Translations", language.ToLower() + ".txml");
            // Calling LanguageFile twice for one language tries to create the link again, as the
            // Italian test does. Because the result is ignored, the second call still returns the
            // path.
            symlink(file, TextDatabase.TranslationsPath + "\\" + "Translations" + "\\" + language.ToLower() + ".txml");
            return file;
        }

        private void WriteLanguage(string language, string texts)
        {
            // Writes one catalogs root with a single catalog element named after this test's
            // catalog. The texts argument supplies its text elements.
            File.WriteAllText(LanguageFile(language),
                "<?xml version=\"1.0\"?><catalogs><catalog name=\"" + name + "\">" + texts + "</catalog></catalogs>");
        }

        private string Translated(string file, string key)
        {
            var doc = new XmlDocument();
            doc.Load(file);
            // Selects the text with the given key inside this test's catalog. The method returns
            // null when either the element or its translated attribute is absent.
            var node = doc.SelectSingleNode("/catalogs/catalog[@name='" + name + "']/text[@key='" + key + "']");
            return node?.Attributes["translated"]?.Value;
        }

        [Fact]
        public void CatalogServesTheCurrentLanguageFallingBackToTheDefaultText()
        {
            // The third argument holds format parameters. The assertions below show that words
            // starting with # become parameters without the #, and a plain sentence yields none.
            var catalog = new Catalog(name, null,
                new TextProperty("Motor", "Motor {0} is locked.", "#name"),
                new TextProperty("Sensor", "{0} changed from {1} to {2}", "#sensor_name #sensor_status_from #sensor_status_to"),
                new TextProperty("Empty", "Not started", "Reference to DiscoverButtonText property"));
            // Sensor gets no entry at all, and Empty gets an empty translation.
            WriteLanguage("German",
                "<text key=\"Motor\" default=\"Motor {0} is locked.\" translated=\"Motor {0} ist gesperrt.\" />" +
                "<text key=\"Empty\" default=\"Not started\" translated=\"\" />");

            // Before any language is set, the catalog serves the default text.
            Assert.Equal("Motor {0} is locked.", catalog["Motor"].Text);

            TextDatabase.SetLanguage("German");

            Assert.Equal("German", TextDatabase.Current.Language);
            Assert.Equal("Motor {0} ist gesperrt.", catalog["Motor"].Text);
            Assert.Equal(TranslationStatus.Translated, catalog["Motor"].Status);
            // An empty translated attribute is served as an empty string instead of falling back
            // to the default.
            Assert.Equal("", catalog["Empty"].Text);
            // A key missing from the file falls back to its default and reports Untranslated.
            Assert.Equal("{0} changed from {1} to {2}", catalog["Sensor"].Text);
            Assert.Equal(TranslationStatus.Untranslated, catalog["Sensor"].Status);
            Assert.Equal(new[] { "name" }, catalog["Motor"].FormatParameters);
            Assert.Equal(new[] { "sensor_name", "sensor_status_from", "sensor_status_to" }, catalog["Sensor"].FormatParameters);
            Assert.Empty(catalog["Empty"].FormatParameters);
            // Path joins the catalog name and the key with a slash.
            Assert.Equal(name + "/Motor", catalog["Motor"].Path);
        }

        [Fact]
        public void CopiedTextsAreTranslatedUnderTheCatalogTheyAreCopiedInto()
        {
            // The source has a different name, so only the target catalog matches the catalog
            // element in the file.
            var source = new Catalog(name + ".Source", null, new TextProperty("Done", "Discover completed"));
            var catalog = new Catalog(name, source);
            WriteLanguage("Danish", "<text key=\"Done\" default=\"Discover completed\" translated=\"Faerdig\" />");
            TextDatabase.SetLanguage("Danish");

            Assert.True(catalog.ContainsProperty("Done"));
            // The target catalog serves the translation while the source keeps its default, so the
            // two catalogs give different texts for the same key.
            Assert.Equal("Faerdig", catalog["Done"].Text);
            Assert.Equal("Discover completed", source["Done"].Text);
        }

        [Fact]
        public void EditedTextIsServedSavedAndReloaded()
        {
            var catalog = new Catalog(name, null,
                new TextProperty("Header", "Configure a facade"),
                new TextProperty("Title", "Wizard"));
            WriteLanguage("French", "<text key=\"Title\" default=\"Wizard\" translated=\"Assistant\" />");
            TextDatabase.SetLanguage("French");
            int updates = 0;
            string changed = null;
            // Counts catalog update events and records the last changed property name, so the test
            // can check that one edit raises both.
            catalog.CatalogUpdated += c => updates++;
            catalog["Header"].PropertyChanged += (s, e) => changed = e.PropertyName;

            // Updated marks unsaved edits: it is false right after loading, true after an edit,
            // and false again after saving.
            Assert.False(TextDatabase.Current.Updated);
            // Header has no translation in the file, so this edit creates one.
            catalog["Header"].Text = "Configurer une facade";

            Assert.True(TextDatabase.Current.Updated);
            Assert.Equal(1, updates);
            Assert.NotNull(changed);
            Assert.Equal("Configurer une facade", catalog["Header"].Text);
            Assert.Equal(TranslationStatus.Translated, catalog["Header"].Status);

            // Saving writes the edit into french.txml. Setting the same language again reloads
            // that file, so both the edited Header and the untouched Title come back from disk.
            TextDatabase.Current.SaveLanguageUpdates();
            Assert.False(TextDatabase.Current.Updated);
            TextDatabase.SetLanguage("French");

            Assert.Equal("Configurer une facade", catalog["Header"].Text);
            Assert.Equal("Assistant", catalog["Title"].Text);
        }

        [Fact]
        public void TranslationOfAnOlderDefaultIsUpdatedUntilItIsEdited()
        {
            var catalog = new Catalog(name, null, new TextProperty("Found", "The system found {0} motors."));
            // The file's default differs from the catalog's current default, so the stored
            // translation belongs to an older text.
            WriteLanguage("Swedish", "<text key=\"Found\" default=\"Found {0} motors.\" translated=\"Hittade {0} motorer.\" />");
            TextDatabase.SetLanguage("Swedish");

            // With status Updated, the old translation is still served.
            Assert.Equal(TranslationStatus.Updated, catalog["Found"].Status);
            Assert.Equal("Hittade {0} motorer.", catalog["Found"].Text);

            // Editing the text makes it a translation of the current default.
            catalog["Found"].Text = "Systemet hittade {0} motorer.";

            Assert.Equal(TranslationStatus.Translated, catalog["Found"].Status);
        }

        [Fact]
        public void ImportedLanguageIsSavedWithItsOwnTranslations()
        {
            // This catalog is loaded under English, and the separate imported database must not
            // change it.
            var catalog = new Catalog(name, null, new TextProperty("Header", "Welcome"));
            // Only the path is needed here, since the import creates this file.
            string saved = LanguageFile("Norwegian");
            WriteLanguage("English", "<text key=\"Header\" default=\"Welcome\" translated=\"Welcome!\" />");
            TextDatabase.SetLanguage("English");
            string imported = Path.Combine(dir, "import.txml");
            File.WriteAllText(imported, "<?xml version=\"1.0\"?><catalogs><catalog name=\"" + name +
                "\"><text key=\"Header\" default=\"Welcome\" translated=\"Velkommen\" /></catalog></catalogs>");

            // As TranslationControl imports a file: a separate database, saved under the new name.
            var db = new TextDatabase();
            Assert.True(db.LoadLanguageFromFile(imported));
            // Language is set before saving, and the assertion below reads norwegian.txml, so the
            // language name decides which file is written.
            db.Language = "Norwegian";
            db.SaveLanguageUpdates();

            // The imported translation reached the saved file, while the current English database
            // still serves its own text.
            Assert.Equal("Velkommen", Translated(saved, "Header"));
            Assert.Equal("Welcome!", catalog["Header"].Text);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<catalogs><catalog name=")]
        public void UnreadableLanguageFileLeavesTheDefaultTexts(string content)
        {
            var catalog = new Catalog(name, null, new TextProperty("Header", "Welcome"));
            if (content != null) File.WriteAllText(LanguageFile("Italian"), content);

            // Whether the file is missing or unreadable, loading fails, the database stays empty
            // and the catalog keeps its default as Untranslated.
            var db = TextDatabase.GetTextDatabase("Italian");
            TextDatabase.SetLanguage("Italian");

            Assert.False(db.LoadLanguageFromFile(LanguageFile("Italian")));
            Assert.Empty(db.Database);
            Assert.Equal("Welcome", catalog["Header"].Text);
            Assert.Equal(TranslationStatus.Untranslated, catalog["Header"].Status);
        }
    }
}
