using System.Reflection;

namespace CommonLib.ExternalLinks
{
    /// <summary>
    /// The server's answer to a TokenMessage: the token the link's page is opened with.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class VendorTokenInfo
    {
        /// <summary>The token; null when the server sent none.</summary>
        public string ayxx { get; set; }
    }
}
