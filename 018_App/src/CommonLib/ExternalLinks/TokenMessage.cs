using System.Reflection;
using Connections;

namespace CommonLib.ExternalLinks
{
    /// <summary>
    /// The request for the vendor token a token link (LinkTokenLangPostExternalLink) posts to its page:
    /// it names the link by its id; the answer comes back in the request itself (azpf a VendorTokenInfo,
    /// or azpe the error text).
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class TokenMessage : TerminalMessage
    {
        public TokenMessage(long linkId)
        {
            LinkId = linkId;
        }

        /// <summary>The id of the external link the token is asked for.</summary>
        public long LinkId { get; }

        /// <summary>
        /// Event61: the one code of MessageType2 that no other message kind takes.
        /// </summary>
        public override MessageType2 Code => MessageType2.Event61;
    }
}
