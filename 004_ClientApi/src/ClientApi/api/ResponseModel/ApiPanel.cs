/*
 * Adds a settable header string to the members inherited from ApiControl.
 */
using System.Reflection;

namespace ClientApi.api.ResponseModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ApiPanel : ApiControl
    {
        public string Header { get; set; }
    }
}
