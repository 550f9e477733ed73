namespace App.Panels
{
    /// <summary>
    /// The type code of a saved panel property (the third argument it was made with, e.g. 221 for a
    /// row's complex settings), under the name the vertical panels read it by.
    /// </summary>
    internal static class PropertyItemExtensions
    {
        public static int GetValueType(this global::Charting.DynProperty property)
        {
            return property.TypeCode;
        }
    }
}
