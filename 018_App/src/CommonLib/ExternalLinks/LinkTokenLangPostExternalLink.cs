/*
 * Builds the POST body for an external link. GetToken asks the vendor stream for a token.
 * BuildPostBodyAsync then adds the current locale, the lowercased theme code and a fixed platform
 * string, or returns null when no token came back.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using ae;
using ew;
using hr;
using hw;

namespace CommonLib.ExternalLinks
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class LinkPostBody
    {
        public string token { get; set; }
        public string theme { get; set; }
        public string language { get; set; }
        public string platform { get; set; }
    }

    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class LinkTokenLangPostExternalLink : ExternalLinkBase
    {
        public override bool UseInternalBrowser => true;

        // This class requests a token from the vendor and passes it to the server in a POST body.
        // Additional parameters in the body:
        // "theme", "language"
        // "platform" - constant "TraderEvolution"

        internal Task<string> GetToken()
        {
            // Runs the vendor exchange on a thread-pool thread. Every path returns a string, which
            // is empty on failure and never null.
            return Task.Run(() =>
            {
                TokenMessage ms = new TokenMessage(Id);
                // If DCache or VendorStream is null, the message is not sent, and the checks below
                // read the TokenMessage as it was constructed.
                global::Charting.UserSession.Current.DCache?.VendorStream?.SendMessageToVendor(ms);
                // A non-empty azpe is shown to the user, and the token comes back empty.
                if (!String.IsNullOrEmpty(ms.azpe))
                {
                    Dialogs.MessageBoxes.ShowMessage(ms.azpe, null);
                    return String.Empty;
                }

                // Only a VendorTokenInfo in azpf yields a token, and a null ayxx becomes empty.
                if (ms.azpf is VendorTokenInfo st)
                    return st.ayxx ?? String.Empty;

                return String.Empty;
            });
        }

        public async Task<object> BuildPostBodyAsync()
        {
            var token = await GetToken();
            // Returning null instead of a body tells the caller that no token was obtained.
            if (String.IsNullOrEmpty(token))
            {
                return null;
            }
            else
            {
                var language = Charting.Localization2.CurrentLocale;
                // Null when there is no ThemeManager instance; otherwise a code printing as "Dark"
                // becomes "dark".
                var theme = global::App.Runtime.ThemeManager.GetInstance()?.ThemeCode.ToString().ToLowerInvariant();
                return BuildPostBody(token, theme, language);
            }
        }

        public object BuildPostBody(string token, string theme, string language)
        {
            return new LinkPostBody
            {
                token = token,
                theme = theme,
                language = language,
                platform = "TraderEvolution"
            };
        }
    }
}
