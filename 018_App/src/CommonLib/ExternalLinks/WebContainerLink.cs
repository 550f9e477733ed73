/*
 * Describes an external link shown in a web container, keeping its attaching area and separate
 * dark and light theme content under fixed JSON names.
 */
using System.Reflection;
using Newtonsoft.Json;
using ap;
using ew;

namespace CommonLib.ExternalLinks
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class WebContainerLink : ExternalLinkBase
    {
        [JsonProperty("attachingarea")]
        public AttachingAreaKind AttachingArea { get; protected set; }

        [JsonProperty("DarkThemeContent")]
        public string DarkThemeContent { get; private set; }

        [JsonProperty("LightThemeContent")]
        public string LightThemeContent { get; private set; }

        public WebContainerLink() : base()
        {
        }

        /// <summary>
        /// Replaces both contents from the message, badx for dark and bady for light, even when
        /// either is null.
        /// </summary>
        protected override void UpdateByMessage(ThemeContentMessage msg)
        {
            DarkThemeContent = msg.badx;
            LightThemeContent = msg.bady;
        }
    }
}
