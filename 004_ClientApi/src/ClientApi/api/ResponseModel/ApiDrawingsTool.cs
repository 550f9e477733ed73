/*
 * Carries a tooltip, a current value and a list of string key-value pairs; the list is null until
 * assigned, and nothing here checks that the current value is among them.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ClientApi.api.ResponseModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ApiDrawingsTool
    {
        public string ToolTip { get; set; }

        public string CurrentValue { get; set; }

        public List<KeyValuePair<string, string>> Values { get; set; }
    }
}
