/*
 * Holds hot-key data as a string-keyed dictionary of string dictionaries, created empty.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ClientApi.executors.propertySetupScreen.model
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    class HotKeyContainer
    {
        public Dictionary<string, Dictionary<string, string>> HotKeys = new Dictionary<string, Dictionary<string, string>>();
    }
}
