/*
 * Response shape extending ApiControl with a collapsed flag and a list of untyped items.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ClientApi.api.ResponseModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ApiDataSourceResponse : ApiControl
    {
        public bool Collapsed { get; set; }
        public List<object> Items { get; set; }
    }
}
