/*
 * Adds a settable checked flag to the members inherited from ApiControl.
 */
using System.Reflection;

namespace ClientApi.api.ResponseModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ApiCheckBox : ApiControl
    {
        public bool Checked { get; set; }
    }
}
