/*
 * Adds a settable list of item strings to ApiControl; the list is null until assigned.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ClientApi.api.ResponseModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ApiCombobox : ApiControl
    {
        public List<string> Items { get; set; }
    }
}
