namespace AppPaths
{
    public partial class ConnectionField
    {
        /// <summary>
        /// What made the field (e.g. the products' notification fields: App.Products.DynamicProductSource); null for a
        /// field of a settings group's own.
        /// </summary>
        public object Source { get; set; }

        /// <summary>
        /// The value the field shows while the connection is inactive (the settings form swaps it with the field's
        /// value when the connection drops and back when it returns); null: the field keeps its value.
        /// </summary>
        public PropertyValue UiProperty { get; set; }

        /// <summary>
        /// A copy of the field for the settings form to edit: its value and everything it carries, with a list of
        /// dependent names of its own. A field of a panel's or the program's settings that is not a ConnectionField
        /// (a PropertyItem) becomes one.
        /// </summary>
        public static ConnectionField CopyOf(ChartStyles.PropertyItem item)
        {
            ConnectionField copy = new ConnectionField();
            System.Type type = item is ConnectionField ? typeof(ConnectionField) : typeof(ChartStyles.PropertyItem);
            for (; type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (System.Reflection.FieldInfo field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    field.SetValue(copy, field.GetValue(item));
                }
            }
            if (copy.DependentNames != null)
            {
                copy.DependentNames = new System.Collections.Generic.List<string>(copy.DependentNames);
            }
            return copy;
        }

        /// <summary>How the field's date editor (type 189) shows its date and time.</summary>
        public System.Windows.Forms.DateTimePickerFormat DateOptions { get; set; } = System.Windows.Forms.DateTimePickerFormat.Short;
    }
}
