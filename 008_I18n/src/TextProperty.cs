using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace I18n {
    /// <summary>
    /// One text of a catalog: its key, its default (source language) text and its translation in
    /// the current language
    /// </summary>
    public class TextProperty : INotifyPropertyChanged {

        public event PropertyChangedEventHandler PropertyChanged;

        public string Key { get; private set; }

        /// <summary>
        /// The text in the default language, shown while there is no translation
        /// </summary>
        public string DefaultLanguageText { get; private set; }

        /// <summary>
        /// Note for the translator. Words starting with # name the format parameters {0}, {1}, ... in order.
        /// </summary>
        internal string Description { get; private set; }

        /// <summary>
        /// Names of the format parameters, in the order of the placeholders (e.g. "#name #param" gives name, param)
        /// </summary>
        public List<string> FormatParameters { get; private set; }

        /// <summary>
        /// Set by the catalog the property is added to
        /// </summary>
        internal TextCatalog Catalog { get; set; }

        public TextProperty(string key, string defaultLanguageText)
            : this(key, defaultLanguageText, null) {
        }

        public TextProperty(string key, string defaultLanguageText, string description) {
            this.Key = key;
            this.DefaultLanguageText = defaultLanguageText;
            this.Description = description;
            this.FormatParameters = (description ?? "")
                .Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Where(w => w.StartsWith("#") && w.Length > 1)
                .Select(w => w.Substring(1))
                .ToList();
        }

        /// <summary>
        /// Database path of the text: catalog name and key, separated by /
        /// </summary>
        public string Path {
            get { return this.Catalog.CatalogName + "/" + this.Key; }
        }

        /// <summary>
        /// The text in the current language, or the default text where there is no translation
        /// </summary>
        public string Text {
            get {
                var db = TextDatabase.Current;
                if (db != null && db.Status(this.Path) != TranslationStatus.Untranslated) {
                    return db[this.Path];
                }
                return this.DefaultLanguageText;
            }
            set {
                // The database marks itself updated and refreshes every catalog.
                TextDatabase.Current[this.Path] = value;
            }
        }

        public TranslationStatus Status {
            get {
                if (TextDatabase.Current == null) return TranslationStatus.Untranslated;
                return TextDatabase.Current.Status(this.Path);
            }
        }

        internal void Update() {
            DoPropertyChanged("Text");
            DoPropertyChanged("Status");
        }

        private void DoPropertyChanged(string propertyName) {
            var handler = this.PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString() {
            return this.Key + ": " + this.Text;
        }
    }
}
