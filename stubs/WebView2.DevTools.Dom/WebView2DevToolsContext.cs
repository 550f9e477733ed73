// Stand-in for the outside library WebView2.DevTools.Dom (DOM access to a page shown in WebView2),
// which no package here serves. It holds only the members the terminal calls and works over the real
// WebView2 runtime (Microsoft.Web.WebView2): scripts run through CoreWebView2.ExecuteScriptAsync, and
// a page calls back into the program through the runtime's web-message channel.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebView2.DevTools.Dom
{
    /// <summary>
    /// The page of one CoreWebView2: finds its elements, reads its markup and lets its scripts call
    /// functions of the program by name. Elements found are kept in a table of the page
    /// (window.__devToolsDom), so the page's markup is not touched; the table goes with the page.
    /// </summary>
    public class WebView2DevToolsContext
    {
        private const string CallKey = "devToolsDomCall";

        private readonly CoreWebView2 core;
        private readonly Dictionary<string, Func<Task>> exposedFunctions = new Dictionary<string, Func<Task>>();
        private readonly List<string> documentScripts = new List<string>();
        private bool listening;
        private bool disposed;

        internal WebView2DevToolsContext(CoreWebView2 core)
        {
            this.core = core ?? throw new ArgumentNullException(nameof(core));
        }

        internal CoreWebView2 CoreWebView2 => core;

        /// <summary>The elements matching a CSS selector, in document order (an empty array when none).</summary>
        public async Task<T[]> QuerySelectorAllAsync<T>(string selector) where T : HtmlElement
        {
            string json = await ExecuteAsync(
                "var r = window.__devToolsDom || (window.__devToolsDom = { next: 0, items: {} });" +
                "var list = document.querySelectorAll(" + Literal(selector) + "); var out = [];" +
                "for (var i = 0; i < list.length; i++) { var id = ++r.next; r.items[id] = list[i]; out.push({ id: id, tag: list[i].tagName }); }" +
                "return out;");
            JArray found = Parse(json) as JArray;
            if (found == null)
                return new T[0];
            return found.Select(e => CreateElement((long)e["id"], (string)e["tag"])).OfType<T>().ToArray();
        }

        /// <summary>The first element matching a CSS selector, or null when none does.</summary>
        public async Task<HtmlElement> QuerySelectorAsync(string selector)
        {
            string json = await ExecuteAsync(
                "var e = document.querySelector(" + Literal(selector) + "); if (!e) return null;" +
                "var r = window.__devToolsDom || (window.__devToolsDom = { next: 0, items: {} });" +
                "var id = ++r.next; r.items[id] = e; return { id: id, tag: e.tagName };");
            JObject found = Parse(json) as JObject;
            return found == null ? null : CreateElement((long)found["id"], (string)found["tag"]);
        }

        /// <summary>The page's whole markup as it stands now (doctype and the html element).</summary>
        public async Task<string> GetContentAsync()
        {
            string json = await ExecuteAsync(
                "return (document.doctype ? new XMLSerializer().serializeToString(document.doctype) : '') + " +
                "(document.documentElement ? document.documentElement.outerHTML : '');");
            return Parse(json)?.ToObject<string>() ?? string.Empty;
        }

        /// <summary>
        /// Gives the page a function window[name]() that runs the given function in the program; it
        /// stays on pages loaded later.
        /// </summary>
        public async Task ExposeFunctionAsync(string name, Func<Task> function)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(WebView2DevToolsContext));
            exposedFunctions[name] = function;
            if (!listening)
            {
                core.WebMessageReceived += OnWebMessageReceived;
                listening = true;
            }
            string script = "window[" + Literal(name) + "] = function () { window.chrome.webview.postMessage({ " + CallKey + ": " + Literal(name) + " }); };";
            documentScripts.Add(await core.AddScriptToExecuteOnDocumentCreatedAsync(script));
            await core.ExecuteScriptAsync(script);
        }

        /// <summary>Stops answering the page's calls and takes the exposed functions off later pages.</summary>
        public Task DisposeAsync()
        {
            if (disposed)
                return Task.CompletedTask;
            disposed = true;
            if (listening)
            {
                core.WebMessageReceived -= OnWebMessageReceived;
                listening = false;
            }
            foreach (string id in documentScripts)
                core.RemoveScriptToExecuteOnDocumentCreated(id);
            documentScripts.Clear();
            exposedFunctions.Clear();
            return Task.CompletedTask;
        }

        /// <summary>Runs a script body (which returns its value) in the page; its value comes back as JSON.</summary>
        internal Task<string> ExecuteAsync(string body)
        {
            return core.ExecuteScriptAsync("(function () { " + body + " })()");
        }

        /// <summary>The script that yields an element found earlier (undefined once the page has changed).</summary>
        internal static string ElementScript(long id)
        {
            return "var e = window.__devToolsDom && window.__devToolsDom.items[" + id + "];";
        }

        /// <summary>A string as a script literal (quoted, escaped).</summary>
        internal static string Literal(string value)
        {
            return JsonConvert.SerializeObject(value);
        }

        internal static JToken Parse(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            JToken token = JToken.Parse(json);
            return token.Type == JTokenType.Null || token.Type == JTokenType.Undefined ? null : token;
        }

        private HtmlElement CreateElement(long id, string tag)
        {
            return string.Equals(tag, "INPUT", StringComparison.OrdinalIgnoreCase)
                ? new HtmlInputElement(this, id)
                : new HtmlElement(this, id);
        }

        private void OnWebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            JObject message;
            try
            {
                message = JToken.Parse(e.WebMessageAsJson) as JObject;
            }
            catch (JsonException)
            {
                return;
            }
            string name = (string)message?[CallKey];
            if (name != null && exposedFunctions.TryGetValue(name, out Func<Task> function))
                function();
        }
    }
}
