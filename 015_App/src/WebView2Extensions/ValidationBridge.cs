/*
 * Connects the HTML inputs of a page in a WinForms WebView2 control to validation in .NET.
 * InitializeAsync must finish first, because it creates the DevTools context that every query uses
 * and exposes OnValidation as a function the page can call. ReattachAllAsync then hooks each
 * input's change, keyup and click events to that function. Each event runs validation, which
 * copies live values and checked states into attributes, so that the saved page content matches
 * what the user entered, and raises ValidationChanged with the overall result. The colour setters
 * and SetThemeAsync style the page body through script.
 */
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Threading.Tasks;
using WebView2.DevTools.Dom;
using com.TalnoNor.Trading.controls.element.Browsers;

namespace WebView2Extensions
{
    // Inside the namespace: the global namespace WebView2 (of WebView2.DevTools.Dom) would hide the control's name.
    using WebView2 = Microsoft.Web.WebView2.WinForms.WebView2;

    public class ValidationBridge : IDisposable
    {
        /// <summary>
        /// Raised with true only when every input passes isInputValid; a page with no inputs gives
        /// true.
        /// </summary>
        public event Action<bool> ValidationChanged;
        /// <summary>
        /// The same name is used to expose OnValidationBinding and to name the listener function,
        /// so the two uses must match.
        /// </summary>
        private const string _onValidationFuntionKey = "OnValidation";
        private const string _inputSelector = "input";
        private const string _tagAttributeType = "type";
        private const string _tagAttributeName = "name";
        private const string _tagAttributeValue = "value";
        private const string _tagAttributeChecked = "checked";
        private const string _evtChange = "change";
        private const string _evtKeyup = "keyup";
        private const string _evtClick = "click";

        private bool _disposed;

        private readonly WebView2 browser;
        private WebView2DevToolsContext context;

        private Color _backgroundColor;
        
        public Color BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                _backgroundColor = value;
                // ColorTranslator.ToHtml gives a name for known colours ("Red" for Color.Red) and
                // hex for others ("#FF8000"), and CSS accepts both forms; the script task is not
                // awaited.
                browser.ExecuteScriptAsync("document.body.style.backgroundColor=\"" + ColorTranslator.ToHtml(_backgroundColor) + "\"");
            }
        }

        private Color _foreColor;

        public Color TextColor
        {
            get => _foreColor;
            set
            {
                _foreColor = value;
                browser.ExecuteScriptAsync("document.body.style.color=\"" + ColorTranslator.ToHtml(_foreColor) + "\"");
            }
        }
        
        public ValidationBridge(WebView2 webView)
        {
            browser = webView;
        }

        public async Task InitializeAsync()
        {
            if (browser == null)
                return;

            // CoreWebView2 is null until this completes, so the settings and the DevTools context
            // both depend on it.
            await browser.EnsureCoreWebView2Async(null);

            browser.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;

            context = await browser.CoreWebView2.CreateDevToolsContextAsync();

            // From here on, page script calls to OnValidation run validation(true).
            await context.ExposeFunctionAsync(_onValidationFuntionKey, OnValidationBinding);
        }

        public async Task ReattachAllAsync()
        {
            // Runs the overload without a function name on every input before the attaching pass,
            // then validates once without touching markup so the handlers learn the starting
            // state.
            await attachValidationFunctionHandler(false);
            await attachValidationFunctionHandler(true);
            await validation(false);
        }

        public Task<string> GetPageContentAsync()
        {
            // The content includes the value and checked attributes written by the latest
            // event-driven validation pass.
            return context.GetContentAsync();
        }

        // The sign-documents screen's names: the validation event, the page as the user left it (what it saves per
        // document), and the text colour.
        public event Action<bool> ValidationStateChanged
        {
            add { ValidationChanged += value; }
            remove { ValidationChanged -= value; }
        }

        public Task<string> GetUserDataAsync()
        {
            return GetPageContentAsync();
        }

        public Color ForegroundColor
        {
            get => TextColor;
            set => TextColor = value;
        }

        /// <summary>
        /// Readies a page just navigated to: gives it the bridge's background and text colours and attaches the
        /// validation to its inputs again (a new page has neither).
        /// </summary>
        public async Task SetThemeAsync()
        {
            // These are awaited, unlike the property setters, so the colours are applied before
            // reattaching begins.
            await browser.ExecuteScriptAsync("document.body.style.backgroundColor=\"" + ColorTranslator.ToHtml(_backgroundColor) + "\"");
            await browser.ExecuteScriptAsync("document.body.style.color=\"" + ColorTranslator.ToHtml(_foreColor) + "\"");
            await ReattachAllAsync();
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // The context is null if InitializeAsync never ran; _disposed makes repeated
                // Dispose calls do this only once.
                context?.DisposeAsync();
                _disposed = true;
            }
        }

        private async Task attachValidationFunctionHandler(bool isAttach)
        {
            // Inputs are queried afresh on each call, so inputs added since the last call are
            // included.
            var inputs = await context.QuerySelectorAllAsync<HtmlInputElement>(_inputSelector);

            foreach (var input in inputs)
            {
                await attachValidationFunctionHandler(input, isAttach);
            }
        }

        private async Task attachValidationFunctionHandler(HtmlInputElement input, bool isAttach)
        {
            if (isAttach)
            {
                // Each input gets three listeners, so typing, clicking or changing any input
                // triggers a full validation pass.
                await input.AddEventListenerAsync(_evtChange, _onValidationFuntionKey);
                await input.AddEventListenerAsync(_evtKeyup, _onValidationFuntionKey);
                await input.AddEventListenerAsync(_evtClick, _onValidationFuntionKey);
            }
            else
            {
                await input.AddEventListenerAsync(_evtChange);
                await input.AddEventListenerAsync(_evtKeyup);
                await input.AddEventListenerAsync(_evtClick);
            }
        }

        private async Task validation(bool isUpdateMarkup)
        {
            // The loop does not stop at the first failure, so markup is still updated for every
            // input after one fails.
            var isValid = true;

            var inputs = await context.QuerySelectorAllAsync<HtmlInputElement>(_inputSelector);

            for (int i = 0; i < inputs.Length; i++)
            {
                var input = inputs[i];
                if (isUpdateMarkup)
                {
                    // i is the input's position in the querySelectorAll('input') list, which
                    // updateMarkup's script indexes again.
                    await updateMarkup(input, i);
                }

                if (!await isInputValid(input))
                {
                    isValid = false;
                }
            }

            ValidationChanged?.Invoke(isValid);
        }

        private Task OnValidationBinding ()
        {
            // Every page event re-checks all inputs, not just the one that fired.
            return validation(true);
        }

        private async Task updateMarkup(HtmlInputElement input, int index)
        {
            var type = await input.GetAttributeAsync<string>(_tagAttributeType);

            // Parsing ignores case, so type "checkbox" maps to CheckBox; a type with no matching
            // member makes Enum.Parse throw ArgumentException.
            var validationType = (ValidationType)Enum.Parse(typeof(ValidationType), type, true);
            
            switch (validationType)
            {
                case ValidationType.Text:
                case ValidationType.Password:
                    var value = await input.GetValueAsync();
                    
                    // The typed value lives in the DOM property, not the attribute; after this
                    // copy, typing "abc" shows up as value="abc" in GetContentAsync.
                    await input.SetAttributeAsync(_tagAttributeValue, value);
                    
                    break;
                case ValidationType.CheckBox:
                case ValidationType.Radio:
                    var isChecked = await input.GetCheckedAsync();

                    if (isChecked)
                    {
                        // checked is a boolean attribute, so its presence alone marks the input as
                        // checked in the saved HTML.
                        await input.SetAttributeAsync(_tagAttributeChecked, _tagAttributeChecked);
                    }
                    else
                    {
                        // The checked attribute is removed from the input at the same place in
                        // the document, so an input without an id is found too.
                        await browser.ExecuteScriptAsync($"document.querySelectorAll('{_inputSelector}')[{index}].removeAttribute('{_tagAttributeChecked}')");
                    }
                    break;
            }
        }

        private async Task<bool> isInputValid(HtmlInputElement input)
        {
            var type = await input.GetAttributeAsync<string>(_tagAttributeType);
            
            // This parses the same way as updateMarkup, so the same type strings are accepted or
            // rejected.
            var validationType = (ValidationType)Enum.Parse(typeof(ValidationType), type, true);

            switch (validationType)
            {
                case ValidationType.Text:
                case ValidationType.Password:
                    var value = await input.GetValueAsync();

                    // "" or null fails, while " " passes because whitespace counts as non-empty.
                    return !string.IsNullOrEmpty(value);
                case ValidationType.CheckBox:
                    // A checkbox passes only when it is ticked.
                    return await input.GetCheckedAsync();
                case ValidationType.Radio:
                    var name = await input.GetAttributeAsync<string>(_tagAttributeName);
                    // A radio passes if any input in its name group is checked, so every radio in
                    // one group gives the same result.
                    return await context.QuerySelectorAsync($"input[name=\"{name}\"]:checked") != null;
                default:
                    // Any other parsed type counts as invalid, which makes the whole page invalid.
                    return false;
            }
        }
    }
}
