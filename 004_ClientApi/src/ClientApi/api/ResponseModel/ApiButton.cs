/*
 * Extends ApiControl with a message string and adds no behaviour of its own.
 */
using System.Reflection;

namespace ClientApi.api.ResponseModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ApiButton : ApiControl
    {
        public string NotAllowedMessage { get; set; }
    }
}
