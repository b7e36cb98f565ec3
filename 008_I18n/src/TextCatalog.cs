using System;
using System.Collections.Generic;

namespace I18n {
    /// <summary>
    /// A named group of texts (e.g. Wizard.Discover). Every catalog registers itself with the
    /// TextDatabase when it is created, so that its texts are loaded, saved and refreshed with the language.
    /// </summary>
    public abstract class TextCatalog {

        /// <summary>
        /// Raised after the catalog has been refreshed to the current language
        /// </summary>
        public event Action<TextCatalog> CatalogUpdated;

        /// <summary>
        /// Name of the catalog, the first part of each property path
        /// </summary>
        public string CatalogName { get; private set; }

        /// <summary>
        /// The texts of this catalog. A key may be added twice; lookups find the first.
        /// </summary>
        public List<TextProperty> Properties { get; private set; }

        protected TextCatalog(string catalogName) {
            this.CatalogName = catalogName;
            this.Properties = new List<TextProperty>();
            TextDatabase.RegisterCatalog(this);
        }

        /// <summary>
        /// Gets the property of a key, null for an unknown key
        /// </summary>
        public TextProperty this[string key] {
            get { return this.Properties.Find(p => p.Key == key); }
        }

        public bool ContainsProperty(string key) {
            return this.Properties.Exists(p => p.Key == key);
        }

        protected void AddProperty(TextProperty property) {
            property.Catalog = this;
            this.Properties.Add(property);
        }

        /// <summary>
        /// Adds a copy of each property of another catalog; the copies belong to this catalog.
        /// </summary>
        protected void CopyProperties(TextCatalog source) {
            foreach (var p in source.Properties) {
                AddProperty(new TextProperty(p.Key, p.DefaultLanguageText, p.Description));
            }
        }

        /// <summary>
        /// Refreshes all texts to the current language
        /// </summary>
        public void Update() {
            foreach (var p in this.Properties) p.Update();

            var handler = this.CatalogUpdated;
            if (handler != null) handler(this);
        }

        /// <summary>
        /// Shows the view that displays this catalog's texts
        /// </summary>
        public abstract void Show();

        public override string ToString() {
            return this.CatalogName;
        }
    }
}
