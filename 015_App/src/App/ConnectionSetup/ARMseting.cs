/*
 * Reads one field description from the attributes of an XML node into a FieldDefinition, and
 * FieldOrderComparer sorts such definitions by their Order value. Any attribute missing from the
 * node leaves its field at the default.
 */
namespace App.ConnectionSetup {
    public class FieldOrderComparer : System.Collections.Generic.IComparer<FieldDefinition> {
        /// <summary>
        /// Returns a negative number when x comes first: orders 3 and 5 give -2, so the field with
        /// order 3 sorts ahead.
        /// </summary>
        public int Compare(FieldDefinition x, FieldDefinition y) {
            return x.Order - y.Order;
        }
    }

    public class FieldDefinition {
        public string Id;

        public string Name;

        public string DefaultValue;

        public int Order;

        public int Type;

        public string TypeName;

        public bool IsRequired;

        public bool IsEnabled = true;

        public string Mask;

        public FieldDefinition(System.Xml.XmlNode node) {
            if (node.Attributes["id"] != null) {
                Id = node.Attributes["id"].Value;
            }

            if (node.Attributes["name"] != null) {
                Name = node.Attributes["name"].Value;
            }

            // The literal text "null" counts as no default and leaves DefaultValue null; the mask
            // attribute below is handled the same way.
            if (node.Attributes["defaultValue"] != null && node.Attributes["defaultValue"].Value != "null") {
                DefaultValue = node.Attributes["defaultValue"].Value;
            }

            if (node.Attributes["order"] != null) {
                // int.Parse throws on a non-numeric value, so a malformed order or type stops
                // construction.
                Order = int.Parse(node.Attributes["order"].Value);
            }

            if (node.Attributes["type"] != null) {
                Type = int.Parse(node.Attributes["type"].Value);
            }

            if (node.Attributes["typeName"] != null) {
                TypeName = node.Attributes["typeName"].Value;
            }

            if (node.Attributes["isRequired"] != null) {
                IsRequired = bool.Parse(node.Attributes["isRequired"].Value);
            }

            if (node.Attributes["isEnabled"] != null) {
                IsEnabled = bool.Parse(node.Attributes["isEnabled"].Value);
            }

            if (node.Attributes["mask"] != null && node.Attributes["mask"].Value != "null") {
                Mask = node.Attributes["mask"].Value;
            }
        }
    }
}
