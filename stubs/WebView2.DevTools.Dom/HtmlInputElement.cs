// Stand-in for the outside library WebView2.DevTools.Dom (DOM access to a page shown in WebView2),
// which no package here serves: an input element of the page, with the members the terminal calls.
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace WebView2.DevTools.Dom
{
    /// <summary>An &lt;input&gt; element: its live value and checked state (not the markup's attributes).</summary>
    public class HtmlInputElement : HtmlElement
    {
        internal HtmlInputElement(WebView2DevToolsContext context, long id)
            : base(context, id)
        {
        }

        public async Task<string> GetValueAsync()
        {
            JToken value = await ReadAsync("return e.value;");
            return value?.ToObject<string>();
        }

        public async Task<bool> GetCheckedAsync()
        {
            JToken value = await ReadAsync("return !!e.checked;");
            return value != null && value.ToObject<bool>();
        }
    }
}
