/*
 * Holds one table's panel name, name, GUID and rows as settable properties.
 */
namespace ClientApi.helper.CommonContainers
{
    using System.Collections.Generic;

    [System.Reflection.Obfuscation(
        Exclude = true,
        ApplyToMembers = true,
        StripAfterObfuscation = false)]
    public class TableData
    {
        public string PanelName { get; set; }

        public string Name { get; set; }

        public string GUID { get; set; }

        /// <summary>
        /// Rows starts as an empty list, so a new instance can take rows without a null check.
        /// </summary>
        public List<TableSimpleRows> Rows { get; set; } = new List<TableSimpleRows>();
    }
}
