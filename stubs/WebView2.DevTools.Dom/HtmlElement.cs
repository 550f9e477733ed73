// Stand-in for the outside library WebView2.DevTools.Dom (DOM access to a page shown in WebView2),
// which no package here serves: an element of the page, with the members the terminal calls.
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace WebView2.DevTools.Dom
{
    /// <summary>
    /// An element found by a context's query. Each call runs a short script in the page; once the
    /// page has been replaced the element is gone and reads give the type's default.
    /// </summary>
    public class HtmlElement
    {
        protected readonly WebView2DevToolsContext Context;
        protected readonly long Id;

        internal HtmlElement(WebView2DevToolsContext context, long id)
        {
            Context = context;
            Id = id;
        }

        /// <summary>The attribute's value (null when the element has no such attribute).</summary>
        public async Task<T> GetAttributeAsync<T>(string name)
        {
            JToken value = await ReadAsync("return e.getAttribute(" + WebView2DevToolsContext.Literal(name) + ");");
            return value == null ? default(T) : value.ToObject<T>();
        }

        public Task SetAttributeAsync(string name, string value)
        {
            return RunAsync("e.setAttribute(" + WebView2DevToolsContext.Literal(name) + ", " + WebView2DevToolsContext.Literal(value ?? string.Empty) + ");");
        }

        public async Task<string> GetIdAsync()
        {
            JToken value = await ReadAsync("return e.id;");
            return value?.ToObject<string>();
        }

        /// <summary>
        /// Has the event call the page function exposed under that name (ExposeFunctionAsync). Any
        /// listener an earlier call put on the element for that event is taken off first, so without a
        /// function name the call only takes it off.
        /// </summary>
        public Task AddEventListenerAsync(string eventName, string exposedFunctionName = null)
        {
            string type = WebView2DevToolsContext.Literal(eventName);
            string script =
                "var l = e.__devToolsDomListeners || (e.__devToolsDomListeners = {});" +
                "if (l[" + type + "]) { e.removeEventListener(" + type + ", l[" + type + "]); delete l[" + type + "]; }";
            if (!string.IsNullOrEmpty(exposedFunctionName))
            {
                string function = WebView2DevToolsContext.Literal(exposedFunctionName);
                script += "l[" + type + "] = function () { if (window[" + function + "]) window[" + function + "](); };" +
                          "e.addEventListener(" + type + ", l[" + type + "]);";
            }
            return RunAsync(script);
        }

        /// <summary>Runs a script body with the element as e (nothing happens when it is gone).</summary>
        protected Task RunAsync(string body)
        {
            return Context.ExecuteAsync(WebView2DevToolsContext.ElementScript(Id) + " if (!e) return null; " + body + " return null;");
        }

        /// <summary>Runs a script body with the element as e and gives back what it returns (null when gone).</summary>
        protected async Task<JToken> ReadAsync(string body)
        {
            string json = await Context.ExecuteAsync(WebView2DevToolsContext.ElementScript(Id) + " if (!e) return null; " + body);
            return WebView2DevToolsContext.Parse(json);
        }
    }
}
