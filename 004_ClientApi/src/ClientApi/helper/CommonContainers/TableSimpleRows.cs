using System.Collections.Generic;
using System.Reflection;

namespace ClientApi.helper.CommonContainers
{
    /// <summary>
    /// Dataset without changes over TAG
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class TableSimpleRows
    {
        // key = tag, value = value
        public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Empty
        /// </summary>
        public TableSimpleRows()
        {

        }
    }
}
