/*
 * A single shared popup lets the user pick one instrument in a symbol lookup, usually opened by a
 * key press. TryShowAddForm checks the pressed character, puts the allowed instruments into the
 * parameter and centers the form over the parameter's rectangle. It then calls ShowForm, which
 * resets the lookup, stores the two callbacks and seeds the lookup text with that character. Enter
 * with a valid entry hides with true and fires the selection callback; Escape and deactivation
 * hide without it; the drop-down button fires the other callback. Each callback is cleared after
 * it fires, so it runs at most once per showing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using AccountLookup;
using AppSettings;
using Localization;
using InstrumentFilters;

namespace NetTrader
{
    [ControlName("InstrumentAddScreen")]
    public class InstrumentAddForm : TabChildControlAdvanced
    {
        AdvancedLabel InstrumentsLabel;
        AdvancedSymbolLookup symbolsLookup;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Shared instance; Instance builds a new one when this is null or the previous form was
        /// disposed.
        /// </summary>
        static InstrumentAddForm instance;
        char _pressedSymbol;
        /// <summary>
        /// Set by ShowForm and run by HideForm only on a confirmed hide with a selection; then
        /// cleared.
        /// </summary>
        CallbackSelectHandler _instrumentsSelectedHandler;
        /// <summary>
        /// Set by ShowForm and run by the drop-down button handler; then cleared.
        /// </summary>
        CallbackSelectHandler _callbackSelectHandler;

        public static InstrumentAddForm Instance
        {
            get
            {
                if (instance == null || instance.IsDisposed)
                    instance = new InstrumentAddForm();
                return instance;
            }
        }

        /// <summary>
        /// Builds a new list on each read, holding zero or one entry: the lookup's current
        /// instrument description if there is one. The result is never null.
        /// </summary>
        public System.Collections.Generic.List<LorbeVik.Cache.Instruments.InstrumentDescription> SelectedInstruments
        {
            get
            {
                var addedInstruments = new System.Collections.Generic.List<LorbeVik.Cache.Instruments.InstrumentDescription>();
                var newInstrument = symbolsLookup.SelectedInstrument?.InstrumentDescription;
#pragma warning disable CA1508 // Avoid dead conditional code
                if (newInstrument != (LorbeVik.Cache.Instruments.InstrumentDescription)null)
#pragma warning restore CA1508 // Avoid dead conditional code
                    addedInstruments.Add(newInstrument);

                return addedInstruments;
            }
        }

        public InstrumentAddForm() : base()
        {
            InitializeComponent();

            symbolsLookup.DropDownButtonClick
                += new AccountLookup.CancelSelectedHandler(InstrumentSelectControl_CloseFormEvent);

            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// When a callback is pending, hides the form, runs the callback and clears it, then
        /// returns true. When none is pending, does nothing and returns false.
        /// </summary>
        bool InstrumentSelectControl_CloseFormEvent()
        {
            if (_callbackSelectHandler != null)
            {
                this.HideForm();
                _callbackSelectHandler();
                _callbackSelectHandler = null;
                return true;
            }
            else
                return false;
        }

        public override void Localize()
        {
            InstrumentsLabel.Text = Localizer.GetString("screen.InstrumentAddScreen.InstrumentsLabel");
            this.Text = Localizer.GetString("screen.InstrumentAddScreen.Title");

            symbolsLookup.Localize();
        }

        public override void ThemeChanged()
        {
            InstrumentsLabel.ForeColor = ThemeManager.Current2().ThemePalette.LabelForeColor;

            symbolsLookup?.ApplyTheme();
        }

        private void LookupStateLeaved(object sender)
        {
            // Escape passes false, so HideForm skips the selection callback.
            this.HideForm(false);
        }

        private void SymbolsLookup_EnterPressed(object sender)
        {
            AdvancedSymbolLookup lookup = sender as AdvancedSymbolLookup;
            // Enter closes only when the sender is the lookup and its entry is valid; passing true
            // lets HideForm fire the selection callback.
            if (lookup != null && lookup.IsValid)
                this.HideForm(true);
        }

        protected override void WndProc(ref Message m)
        {

            switch (m.Msg)
            {
                case (0x0006): // WM_ACTIVATE
                    // WA_INACTIVE means this window is losing activation.
                    if (m.WParam == (IntPtr)0) // WA_INACTIVE
                    {

                        // Activation moving into the lookup's own drop-down list must not close
                        // the form, so that case returns before the message reaches the base
                        // handler.
                        if ((object)AdvancedSymbolLookupDropDownForm.Instance.CurrentLookup == (object)symbolsLookup)
                            return;

                        this.HideForm();
                    }
                    break;

                case (0x0112): // WM_SYSCOMMAND
                    // The low four bits of the WM_SYSCOMMAND wParam are used by the system, so
                    // they are masked off before comparing with SC_MOVE.
                    int wParam = (m.WParam.ToInt32() & 0xFFF0);
                    // A move command is swallowed, so the user cannot drag the popup away from
                    // where it was placed.
                    if (wParam == 0xF010)  // SC_MOVE
                        return;
                    break;
            }
            base.WndProc(ref m);
        }

        public override void ShowForm(Point Location, object parameter = null)
        {
            // A null or non-InstrumentAddParameter argument leaves the form hidden and the stored
            // callbacks unchanged.
            if (parameter == null)
            { return; }

            InstrumentAddParameter formParameter = parameter as InstrumentAddParameter;
            if ((parameter is InstrumentAddParameter == false) || parameter == null)
            { return; }

            // Clears the filter and lookup state from the previous showing before the new
            // callbacks are stored.
            symbolsLookup.SetInstrumentTypeFilter(InstrumentTypeFilter.All);
            symbolsLookup.Reset(null, false);

            _pressedSymbol = formParameter.PressedSymbol;
            _instrumentsSelectedHandler = formParameter.SelectedHandler;
            _callbackSelectHandler = formParameter.CallbackHandler;

            base.ShowForm(Location, parameter);

            symbolsLookup.Focus();
            // The character that opened the form becomes the start of the search text; for
            // example, pressing 'A' opens the lookup already showing "A".
            symbolsLookup.Text = string.Empty + formParameter.PressedSymbol.ToString();
        }

        public override void HideForm(object parameter = null)
        {
            // An already hidden form returns early, so a second hide cannot fire the callbacks
            // again.
            if (this.isFormVisible() == false)
            { return; }

            base.HideForm(parameter);
 
            bool inputParameterExists = false;
            // Only a boxed true counts as a confirmed selection; null or any other value leaves
            // this false.
            if (parameter is bool)
            {inputParameterExists = (bool)parameter;}

            // Fires only when the hide was confirmed, an instrument is selected and a callback is
            // pending; clearing it afterwards stops later hides from repeating it.
            if (inputParameterExists && SelectedInstruments != null && SelectedInstruments.Count > 0 && _instrumentsSelectedHandler != null)
            {
                _instrumentsSelectedHandler();
                _instrumentsSelectedHandler = null;
            }
        }

        public static bool TryShowAddForm(char pressedSymbol, InstrumentAddParameter instrumentAddScreenParameter)
        {
            // Accepts letters, digits or the ticker characters from Utils; anything else returns
            // false without touching the parameter or showing the form.
            if (char.IsLetterOrDigit(pressedSymbol) == false && Utils.TickerValidCharacters().Contains(pressedSymbol) == false)
                return false;

            // Starts from the user's tradeable instruments. When the portfolio function is
            // available, the portfolio coefficient entries are appended.
            var symbolsUserMayAdd = ((AccountsHandlerLogic)AppContext2.AppContext.CurrentUser().Trade.GetTradeLogic()).GetTradeInstrumentsFilter(InstrumentTypeFilter.NoFilter);

            if (AppContext2.AppContext.CurrentUser().Trade.IfFunctionAvailable("FUNCTION_INSTRUMENT_PORTFOLIO", (Account)null))
                symbolsUserMayAdd.AddRange(AppContext2.AppContext.CurrentUser().Trade.GetAccountsCache().GetPortfolioKoeffs().ToArray());

            instrumentAddScreenParameter.Instruments = symbolsUserMayAdd;

            // Centers the form over the rectangle; for example, rect (100, 200, 400×300) with a
            // 230×100 form gives (100+200−115, 200+150−50) = (185, 300). Reading Instance here
            // creates the form if needed.
            System.Drawing.Rectangle rect = instrumentAddScreenParameter.PositionRectangle;
            Point pt = new Point(rect.Left + rect.Width / 2 - Instance.Width / 2,
                                 rect.Top + rect.Height / 2 - Instance.Height / 2);

            Instance.ShowForm(pt, instrumentAddScreenParameter);

            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.InstrumentsLabel = new AdvancedLabel();
            this.symbolsLookup = new AdvancedSymbolLookup((DataCache2)null);

            this.SuspendLayout();

            // 
            // InstrumentsLabel
            // 
            this.InstrumentsLabel.AntiAlias = false;
            this.InstrumentsLabel.AutoSize = true;
            this.InstrumentsLabel.Location = new System.Drawing.Point(7, 10);
            this.InstrumentsLabel.Name = "InstrumentsLabel";
            this.InstrumentsLabel.PaddingBottom = 1;
            this.InstrumentsLabel.PaddingLeft = 3;
            this.InstrumentsLabel.PaddingRight = 1;
            this.InstrumentsLabel.Size = new System.Drawing.Size(100, 16);
            this.InstrumentsLabel.TabIndex = 105;
            this.InstrumentsLabel.Text = "Select instruments:";
            this.InstrumentsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.InstrumentsLabel.WordWrap = true;
            //
            // symbolsLookup
            //
            symbolsLookup.ShowDescription = true;
            symbolsLookup.Location = new System.Drawing.Point(7, 31);
            symbolsLookup.MinimumSize = new Size(47, symbolsLookup.MinimumSize.Height);
            symbolsLookup.MaximumSize = new Size(200, symbolsLookup.MaximumSize.Height);
            symbolsLookup.Name = "symbolsLookup";
            symbolsLookup.Size = new System.Drawing.Size(200, 25);
            symbolsLookup.TabIndex = 0;
            symbolsLookup.EscapePressedEvent += new SymbolEventHandler(LookupStateLeaved);
            symbolsLookup.EnterPressedEvent += new SymbolEventHandler(SymbolsLookup_EnterPressed);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(214, 70);
            this.Controls.Add(InstrumentsLabel);
            this.Controls.Add(symbolsLookup);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InstrumentAddScreen";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            this.Text = "InstrumentAddScreen";

            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
