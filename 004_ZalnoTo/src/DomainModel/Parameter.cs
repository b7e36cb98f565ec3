/*
 * Holds a string key and value that are compared by content, so two instances with the same key
 * and value count as equal.
 */
using System;

namespace ZalnoTo.DomainModel {

    public class Parameter : IEquatable<Parameter> {

        public string Key { get; set; }
        public string Value { get; set; }
         
        public Parameter() {
            // The parameterless form uses empty strings, not null.
            Initialize("", "");
        }

        public Parameter(string key, string value) {
            Initialize(key, value);
        }

        private void Initialize(string key, string value) {
            this.Key = key;
            this.Value = value;
        }

        public override bool Equals(object obj) {
            return Equals(obj as Parameter);
        }

        public bool Equals(Parameter obj) {
            // The same instance is equal to itself without comparing its fields.
            if (object.ReferenceEquals(this, obj)) { return true; }
            if (object.ReferenceEquals(obj, null)) { return false; }
            // Both strings must match exactly, using ordinal comparison.
            return this.Key == obj.Key && this.Value == obj.Value;
        }

        public override int GetHashCode() {
            // Derived from Key and Value, so equal parameters hash alike.
            unchecked {
                return ((Key == null ? 0 : Key.GetHashCode()) * 397) ^ (Value == null ? 0 : Value.GetHashCode());
            }
        }

        public override string ToString() {
            // Key "mode" and value "on" render as mode = "on".
            return Key + " = \"" + Value + "\"";
        }
    }
}
