/*
 * Extends ApiControl with a list of ApiDrawingsTool entries, which is null until a caller assigns
 * one.
 */
using System.Collections.Generic;
using System.Reflection;

namespace ClientApi.api.ResponseModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ApiDrawingsToolStrip : ApiControl
    {
        public List<ApiDrawingsTool> Tools { get; set; }
    }
}
