/*
 * A plain data holder that pairs a text with a checked flag through public getters and setters.
 */
using System.Reflection;

namespace ClientApi.api.ResponseModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ApiAnalyseTool
    {
        public string Text { get; set; }

        public bool Checked { get; set; }
    }
}
