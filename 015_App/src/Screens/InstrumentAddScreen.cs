/*
 * Shows a small popup with one symbol lookup where the user picks an instrument.
 * TryShowForKeyPress builds the instrument pool, centers the single shared instance over the main
 * screen and passes an InstrumentAddScreenParameter to ShowForm. ShowForm reloads the lookup,
 * stores the parameter's two callbacks, then shows the form with the typed text as a pending
 * search. Enter on a valid lookup hides with true, which runs the hide callback once when an
 * instrument is selected; the drop-down button runs the select callback once; Escape hides with
 * false and runs neither. The mouse hook and visibility check coordinate with the shared symbol
 * lookup drop-down while it serves this lookup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;

namespace Screens
{
    [Controls2.ScreenNameAttribute("InstrumentAddScreen")]
    public partial class InstrumentAddScreen : AdvancedControls.AdvancedPopupForm
    {
        public InstrumentAddScreen() 
        {
            InitializeComponent();
            AllowMove = false;
            // The drop-down button goes to the same handler as the select callback, so clicking it
            // hides the form and runs that callback when one is stored.
            symbolsLookup.DropDownButtonClick += new AccountLookup.LookupChangedHandler(symbolsLookup_lookupKeyPressed);
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Returns true only when a select callback was stored and run. Hiding with null first
        /// keeps HideForm from running the hide callback, and clearing the field afterwards makes a
        /// second click do nothing.
        /// </summary>
        bool symbolsLookup_lookupKeyPressed()
        {
            if (onSelectCallback != null)
            {
                this.HideForm(null);
                onSelectCallback();
                onSelectCallback = null;
                return true;
            }
            return false;
        }

        public static InstrumentAddScreen Instance
        {
            get
            {
                // Recreated after disposal, so callers never get a disposed form.
                if (instance == null || instance.IsDisposed)
                {
                    instance = new InstrumentAddScreen();
                }
                return instance;
            }
        }

        public List<InstrumentDescription> SelectedInstruments
        {
            // Builds a new list on every read, holding at most one item: empty when nothing is
            // selected, never null.
            get
            {
                List<InstrumentDescription> selected = new List<InstrumentDescription>();
                InstrumentDescription description = symbolsLookup.SelectedInstrument?.InstrumentDescription;
                if (description != null)
                {
                    selected.Add(description);
                }
                return selected;
            }
        }

        public override void Localize()
        {
            instrumentsLabel.Text = Charting.Localization2.Translate("screen.InstrumentAddScreen.InstrumentsLabel");
            Text = Charting.Localization2.Translate("screen.InstrumentAddScreen.Title");
            symbolsLookup.Localize();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            instrumentsLabel.ForeColor = AppContext2.Instance.ThemeColors.Colors.LabelForeColor;
            // Null-conditional, so the call is skipped when the lookup does not exist yet.
            symbolsLookup?.LoadThemeResources();
        }


        private void symbolsLookup_escapePressed(object sender)
        {
            // False never matches the confirmed branch of HideForm, so Escape closes without any
            // callback.
            this.HideForm(false);
        }
        private void symbolsLookup_enterKeyPressed(object sender)
        {

            AccountLookup.AdvancedSymbolLookup lookup = sender as AccountLookup.AdvancedSymbolLookup;

            // Only a valid lookup confirms; otherwise Enter leaves the form open.
            if (lookup != null && lookup.IsValid) this.HideForm(true);
        }

        protected override bool ChekOtherVisibleParams()
        {
            // Besides the base check, requires that the shared drop-down form is not currently
            // serving this form's lookup.
            return ( base.ChekOtherVisibleParams() && SymbolLookup.SymbolLookupForm.Instance2.ActiveLookup != this.symbolsLookup);
        }

        public override int MouseHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // Negative hook codes are passed on untouched, as Windows hook procedures require.
            if (nCode < 0)
            {
                return base.MouseHookProc(nCode, wParam, lParam);
            }
            NativeMethods.MouseHookStruct mouseHookStruct = (NativeMethods.MouseHookStruct)Marshal.PtrToStructure(lParam, typeof(NativeMethods.MouseHookStruct));
            // While the shared drop-down serves this lookup, mouse events inside its bounds go to
            // its own hook handler instead of this form's.
            if (SymbolLookup.SymbolLookupForm.Instance2.ActiveLookup == this.symbolsLookup)
            {
                if (SymbolLookup.SymbolLookupForm.Instance2.Bounds.Contains(new Point(mouseHookStruct.Pt.X, mouseHookStruct.Pt.Y)))
                {
                    return SymbolLookup.SymbolLookupForm.Instance2.MouseHookProc(nCode, wParam, lParam);
                }
            }
            return base.MouseHookProc(nCode, wParam, lParam);
        }

        public async override void ShowForm(Point Location, object parameter = null)
        {
            // Any other parameter type, null included, leaves the form hidden.
            if (parameter is InstrumentAddScreenParameter == false) return;
            InstrumentAddScreenParameter instrumentAddScreenParameter = parameter as InstrumentAddScreenParameter;

            symbolsLookup.SetInstrumentTypeFilter(SymbolOptions.SymbolOptions2.All);
            // The reload is awaited before the callbacks are stored and the form is shown; since
            // the method is async void, the caller has already returned by then.
            await symbolsLookup.ReloadInstrumentsAsync();
            onHideCallback = instrumentAddScreenParameter.CancelCallback;
            onSelectCallback = instrumentAddScreenParameter.SymbolAddAction;

            base.ShowForm(Location, parameter);
            symbolsLookup.Focus();
            // Concatenating with an empty string turns a null symbolText into empty text. The text
            // is set after focusing, then marked as a pending search.
            symbolsLookup.Text = "" + instrumentAddScreenParameter.symbolText;            
            symbolsLookup.SetPendingSearch();
        }


        public override void HideForm(object parameter = null)
        {
            // Guard so a hidden form runs no callbacks and does not hide the drop-down again.
            if (!base.IsShown) return;
            base.HideForm(parameter);
            // The hide callback runs only for a hide with boolean true, a non-empty selection and
            // a stored callback, and is cleared so it runs once.
            if ((parameter is bool && ((bool)parameter) == true) && this.SelectedInstruments != null && this.SelectedInstruments.Count > 0 && this.onHideCallback != null)
            {
                this.onHideCallback();
                this.onHideCallback = null;
            }
            // The shared drop-down closes along with this form if it is still visible.
            if (SymbolLookup.SymbolLookupForm.Instance2.Visible)
            {
                SymbolLookup.SymbolLookupForm.Instance2.HideForm(null);
            }
        }

        public static bool TryShowForKeyPress(char pressedSymbol, InstrumentAddScreenParameter instrumentAddScreenParameter)
        {
            // Keys that are neither letters, digits nor lookup characters are ignored and nothing
            // is shown.
            if (!Char.IsLetterOrDigit(pressedSymbol) && !Utils.GetLookupChars().Contains(pressedSymbol))
                return false;

            // The plain instruments of the cache: options and forwards (their flags unset) are left
            // out of the pool.
            var instrumentCache = global::Charting.UserSession.Current.GetInstrumentCache();
            var instruments = instrumentCache.GetInstrumentsByType(SymbolOptions.SymbolOptions2.None);
            // Portfolio instruments join the pool only when the session allows the portfolio
            // function.
            if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_INSTRUMENT_PORTFOLIO", (Account)null))
                instruments.AddRange(instrumentCache.PortfolioCache.Instruments.ToArray());

            instrumentAddScreenParameter.PoolSymbols = instruments;
            var mainScreen = instrumentAddScreenParameter.MainScreenLocation;
            // Centers the form on the main screen: with Left 100, Width 800 and a form width of
            // 214, X is 100 + 400 - 107 = 393. Reading Instance here creates the form if needed.
            var Location = new Point(mainScreen.Left + mainScreen.Width / 2 - InstrumentAddScreen.Instance.Width / 2, mainScreen.Top + mainScreen.Height / 2 - InstrumentAddScreen.Instance.Height / 2);
            InstrumentAddScreen.Instance.ShowForm(Location, instrumentAddScreenParameter);

            // True means only that the key was accepted and showing began, since ShowForm may
            // still return early or finish later.
            return true;
        }

        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.instrumentsLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.symbolsLookup = new AccountLookup.AdvancedSymbolLookup(null, TradeHistory.SubscriptionFlags.InstrumentLookup, null);
            this.SuspendLayout();
            // 
            // instrumentsLabel
            // 
            this.instrumentsLabel.AntiAlias = false;
            this.instrumentsLabel.AutoSize = true;
            this.instrumentsLabel.Location = new System.Drawing.Point(7, 10);
            this.instrumentsLabel.Name = "InstrumentsLabel";
            this.instrumentsLabel.PaddingBottom = 1;
            this.instrumentsLabel.PaddingLeft = 3;
            this.instrumentsLabel.PaddingRight = 1;
            this.instrumentsLabel.Size = new System.Drawing.Size(100, 16);
            this.instrumentsLabel.TabIndex = 105;
            this.instrumentsLabel.Text = "Select instruments:";
            this.instrumentsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.instrumentsLabel.WordWrap = true;
            // 
            // symbolsLookup
            // 
            this.symbolsLookup.CompactMode = true;
            this.symbolsLookup.Location = new System.Drawing.Point(7, 31);
            this.symbolsLookup.MinimumSize = new System.Drawing.Size(47,
            this.symbolsLookup.MinimumSize.Height);
            this.symbolsLookup.MaximumSize = new System.Drawing.Size(200,
            this.symbolsLookup.MaximumSize.Height);
            this.symbolsLookup.Name = "symbolsLookup";
            this.symbolsLookup.Size = new System.Drawing.Size(200, 25);
            this.symbolsLookup.TabIndex = 0;
            this.symbolsLookup.EscapePressed += this.symbolsLookup_escapePressed;
            this.symbolsLookup.EnterKeyPressed += this.symbolsLookup_enterKeyPressed;
            //
            // InstrumentAddScreen
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(214, 70);
            this.Controls.Add(this.instrumentsLabel);
            this.Controls.Add(this.symbolsLookup);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InstrumentAddScreen";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            this.Text = "InstrumentAddScreen";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
