using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace I18n {
    /// <summary>
    /// The language database delivers the translated strings for all known database paths.
    /// A database path is created through the group's name and the property key, separated by / (e.g. gui.game.title)
    /// </summary>
    public class TextDatabase {

        /// <summary>
        /// Location of the text files
        /// </summary>
        public static string TranslationsPath = ".";
        /// <summary>
        /// Set by SetLanguage. It stays null until SetLanguage has been called once.
        /// </summary>
        public static TextDatabase Current = null;

        /// <summary>
        /// Sets the default language
        /// </summary>
        /// <param name="language"></param>
        public static void SetLanguage(string language) {
            // The new database has to exist before UpdateCatalogs runs, because catalogs refresh
            // their text from Current.
            Current = TextDatabase.GetTextDatabase(language);
            TextDatabase.UpdateCatalogs();
        }

        /// <summary>
        /// Refreshes all catalogs to display the current language
        /// </summary>
        public static void UpdateCatalogs() {
            foreach (var c in Catalogs) c.Update();
        }

        /// <summary>
        /// Gets a TextDatabase object
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public static TextDatabase GetTextDatabase(String language) {
            return new TextDatabase(language);
        }

        /// <summary>
        /// Gets a list of all known and translated languages (*.txml)
        /// </summary>
        /// <returns></returns>
        public static List<String> GetAvailableLanguages() {
            var l = new List<String>();

            // This path must match the one ReloadDatabase builds, or listed languages would not
            // load.
            String rootPath = TranslationsPath + "\\" + "Translations" + "\\";
            String[] files = Directory.GetFiles(rootPath, "*.txml");
            foreach (string file in files)
            {
                if (file.ToLower().EndsWith(".txml") == true)
                {
                    // This strips the folder prefix, so "./Translations/german.txml" becomes
                    // "german.txml".
                    String language = file.Substring(rootPath.Length, file.Length - rootPath.Length);
                    // The extension is then removed, so "german.txml" becomes "german".
                    language = language.Substring(0, language.Length - ".txml".Length);
                    // The name is title-cased, so "german" and "GERMAN" both become "German". A
                    // file named ".txml" leaves an empty name, and Substring(0, 1) then throws.
                    language = language.Substring(0, 1).ToUpper() + language.Substring(1, language.Length - 1).ToLower();
                    l.Add(language);
                }
            }

            return l;
        }

        /// <summary>
        /// Gets a list of all registered catalogs
        /// </summary>
        /// <returns></returns>
        public static List<TextCatalog> GetCatalogs() {
            return Catalogs;
        }

        /// <summary>
        /// Registers a new catalog
        /// </summary>
        /// <param name="catalog"></param>
        public static void RegisterCatalog(TextCatalog catalog) {
            Catalogs.Add(catalog);
        }
        public static void UpdateLanguageTXML(string language) {
        }

        public string Language { get; set; }

        /// <summary>
        /// Stores a the translated strings
        /// </summary>
        public Dictionary<string, string> Database { get; private set; }

        /// <summary>
        /// Stores the default strings
        /// </summary>
        public Dictionary<string, string> DefaultsDatabase { get; private set; }

        /// <summary>
        /// Stores all registered catalogs
        /// </summary>
        private static List<TextCatalog> Catalogs = new List<TextCatalog>();

        /// <summary>
        /// Determines if the catalog has been changed since last save
        /// </summary>
        public bool Updated { get; private set; }

        /// <summary>
        /// Gets or sets a string value
        /// </summary>
        /// <param name="path">Path to the string (e.g.: gui.team.name)</param>
        /// <returns></returns>
        public string this[string path] {
            get {
                try {
                    // A path with no translation throws KeyNotFoundException here, and the getter
                    // returns "" for it.
                    return this.Database[path];
                }
                catch {
                    return "";
                }
            }
            set {
                // Marks the database dirty so that SaveLanguageUpdates has something to persist.
                this.Updated = true;
                this.Database[path] = value;

                //clear default cache if needed
                if (DefaultsDatabase.Keys.Contains(path)) {
                    DefaultsDatabase.Remove(path);
                }

                // Every setter call refreshes all catalogs. Bulk edits pay this cost once per
                // string.
                UpdateCatalogs();
            }
        }

        /// <summary>
        /// Initializes a new, empty language database
        /// </summary>
        public TextDatabase() {
            this.Updated = false;
        }

        /// <summary>
        /// Generates a new language database using the default translation and a language
        /// </summary>
        /// <param name="language"></param>
        public TextDatabase(string language) {
            this.Language = language;
            this.Updated = false;

            ReloadDatabase();
        }

        private void ReloadDatabase() {
            // File names are lower-case language names, which matches the casing
            // GetAvailableLanguages shows.
            LoadLanguageFromFile(TranslationsPath + "\\" + "Translations" + "\\" + this.Language.ToLower() + ".txml");
        }

        /// <summary>
        /// Reads a database from text XML file
        /// </summary>
        /// <param name="path">Path to text XML file</param>
        /// <returns></returns>
        public Boolean LoadLanguageFromFile(String path) {
            try {
                // Both dictionaries are replaced before any read, so a failed load leaves them
                // empty rather than holding the previous language.
                Database = new Dictionary<string, string>();
                DefaultsDatabase = new Dictionary<string, string>();
                
                var doc = new XmlDocument();
                // A null resolver stops external entities and DTDs from being fetched while the
                // file is parsed.
                doc.XmlResolver = null;
                XmlTextReader reader = new XmlTextReader (path);
                reader.XmlResolver = null;
                // Advances past the XML declaration before handing the reader to doc.Load.
                reader.Read ();
                try {
                    doc.Load (reader);
                } catch ( XmlException )  {
                    return false;
                } finally {
                    reader.Close ();
                }

                XmlElement root = doc.DocumentElement;
                // Only catalogs that are registered when the file loads receive values. Catalogs
                // registered later stay untranslated until a reload.
                var nodes = doc.SelectNodes("/catalogs//catalog");
                foreach (XmlNode node in nodes) {
                    string catname = node.Attributes["name"].Value;
                    // The catalog name is pasted into the XPath, so a name containing an
                    // apostrophe breaks the query, and the outer catch then returns false.
                    var textNodes = doc.SelectNodes("/catalogs/catalog[@name='"+catname+"']//text");
                    var catalog = Catalogs.Find(c => c.CatalogName == catname);
                    if (catalog != null) {
                        foreach (XmlNode textNode in textNodes) {
                            string key = textNode.Attributes["key"].Value;
                            var property = catalog.Properties.Find(p => p.Key == key);
                            if (property != null) {
                                if (textNode.Attributes["translated"] != null) {
                                    string translated = textNode.Attributes["translated"].Value;
                                    // Keys take the form "catalog/key", the same format
                                    // TextProperty.Path is compared against when saving.
                                    Database[catalog.CatalogName + "/" + key] = translated;
                                }
                                if (textNode.Attributes["default"] != null) {
                                    string deflt = textNode.Attributes["default"].Value;
                                    // Only defaults that differ from the current source text are
                                    // kept. Such an entry marks the translation as made against
                                    // older text, and Status reports it as Updated.
                                    if (property.DefaultLanguageText != deflt) { //only save updates
                                        DefaultsDatabase[catalog.CatalogName + "/" + key] = deflt;
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch {
                // Any failure here, including a missing file or a missing name or key attribute,
                // returns false and leaves the partly filled dictionaries in place.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves all changes since last load or save to txml file (language ID taken from Language)
        /// </summary>
        public void SaveLanguageUpdates() {
            SaveLanguageToFile(TranslationsPath + "\\" + "Translations" + "\\" + this.Language.ToLower() + ".txml");
            this.Updated = false;
        }

        /// <summary>
        /// Save the language to a txml file
        /// </summary>
        /// <param name="path"></param>
        public void SaveLanguageToFile(String path) {
            var doc = new XmlDocument();
            var rootNode = doc.CreateElement("catalogs");
            // Distinct guards against one catalog being registered twice.
            foreach (var c in Catalogs.Distinct()) {
                var catalog = doc.CreateElement("catalog");
                var catName = doc.CreateAttribute("name");
                catName.Value = c.CatalogName;
                catalog.SetAttributeNode(catName);
                foreach (var p in c.Properties.Distinct()) {
                    var t = doc.CreateElement("text");

                    var attKey = doc.CreateAttribute("key");
                    attKey.Value = p.Key;
                    t.SetAttributeNode(attKey);
                    
                    var attDefault = doc.CreateAttribute("default");
                    // A remembered old default is written back unchanged, so an outdated
                    // translation still counts as outdated after a reload.
                    if (DefaultsDatabase.Keys.Contains(p.Path)) {
                        attDefault.Value = DefaultsDatabase[p.Path];
                    }
                    else {
                        attDefault.Value = p.DefaultLanguageText;
                    }
                    t.SetAttributeNode(attDefault);

                    // Only confirmed translations are written. Updated or untranslated entries
                    // keep no "translated" attribute.
                    if (this.Status(p.Path) == TranslationStatus.Translated) {
                        var attTranslated = doc.CreateAttribute("translated");
                        attTranslated.Value = this[p.Path];
                        t.SetAttributeNode(attTranslated);
                    }

                    catalog.AppendChild(t);

                }
                rootNode.AppendChild(catalog);
            }
            doc.AppendChild(rootNode);
            

            // FileMode.Create truncates any existing file.
            using (var s = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) {
                doc.Save(s);
                s.Close();
                s.Dispose();
            }
        }


        /// <summary>
        /// There are three states. A path with no translation is Untranslated. A translation whose
        /// default changed is Updated. Anything else is Translated.
        /// </summary>
        public TranslationStatus Status(string path) {
            if (Database.Keys.Contains(path)) {
                if (DefaultsDatabase.Keys.Contains(path)) {
                    return TranslationStatus.Updated;
                }
                else {
                    return TranslationStatus.Translated;
                }
            }
            else {
                return TranslationStatus.Untranslated;
            }
        }
    }
}
