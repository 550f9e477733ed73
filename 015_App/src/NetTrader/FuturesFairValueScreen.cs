/*
 * Implements a futures fair-value calculator window with six numeric inputs (futures price, index
 * price, interest rate, dividend yield, dividends, days to expiration) and two result labels.
 * Dividends and dividend yield are a linked pair: the first one the user edits becomes the source,
 * and RecalculateDividends derives the other from it, disabling and unhooking the derived field so
 * its writes do not feed back. Pressing Calculate reads index, rate, days and dividends, writes
 * the fair value, and writes the futures-minus-fair-value difference when a futures price is
 * entered. Only one window exists at a time through ShowScreen, and closing it clears that
 * instance.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using AppSettings;
using Localization;

namespace NetTrader
{
  /// <summary>
  /// A singleton form that must be opened through ShowScreen, because the constructor is private.
  /// </summary>
  [ControlName("FuturesFairValueScreen")]
  public class FuturesFairValueScreen : AdvancedForm, ILocalizable, IThemeable
  {
    /// <summary>
    /// The open window, or null when none is open; OnClosed resets it so the next ShowScreen builds
    /// a new form.
    /// </summary>
    private static FuturesFairValueScreen instance;
    private static decimal futuresStep = new decimal(1, 0, 0, false, (byte) 5);
    private static decimal indexStep = new decimal(1, 0, 0, false, (byte) 5);
    private static decimal interestRateStep = new decimal(1, 0, 0, false, (byte) 4);
    private static decimal dividendYieldStep = new decimal(1, 0, 0, false, (byte) 4);
    private static decimal dividendsStep = new decimal(1, 0, 0, false, (byte) 4);
    /// <summary>
    /// The value last derived by RecalculateDividends; it is reset to zero on every run that gets
    /// past the CanCalculateDividends check.
    /// </summary>
    private decimal calculatedValue;
    /// <summary>
    /// The InnerNumeric of whichever dividend field is driving the other; null while neither has
    /// been chosen, and then either field can take the role.
    /// </summary>
    private AdvancedNumeric sourceNumeric;
    /// <summary>
    /// While true, RecalculateDividends returns at once, so programmatic SetValue calls in
    /// ClearInputs and OnDividendKey cannot pick a source or overwrite fields.
    /// </summary>
    private bool isUpdating;
    private System.ComponentModel.IContainer components;
    private AdvancedPanel controlPanel;
    private AdvancedPanel resultPanel;
    private AdvancedPanel resultBorderPanel;
    private AdvancedLabel futuresLabel;
    private AdvancedLabel indexLabel;
    private AdvancedLabel expirationLabel;
    private AdvancedLabel dividendYieldLabel;
    private AdvancedLabel dividendsLabel;
    private AdvancedLabel interestRateLabel;
    private AdvancedButton calculateButton;
    private AdvancedButton resetButton;
    private AdvancedLabel overUnderLabel;
    private AdvancedLabel fairValueLabel;
    private Label fairValueResultLabel;
    private Label overUnderResultLabel;
    private NumericInput futuresNumeric;
    private NumericInput indexNumeric;
    private NumericInput interestRateNumeric;
    private NumericInput dividendsNumeric;
    private NumericInput dividendYieldNumeric;
    private NumericInput expirationNumeric;

    /// <summary>
    /// Requires index and days text plus a chosen source, since both dividend formulas divide or
    /// multiply by index and days and need to know which direction to compute.
    /// </summary>
    private bool CanCalculateDividends
    {
      get
      {
        if (indexNumeric.GetText() != string.Empty &&
            expirationNumeric.GetText() != string.Empty && sourceNumeric != null)
          return true;
        return false;
      }
    }

    /// <summary>
    /// The futures price is not required here because it only feeds the optional over/under result;
    /// the yield is not required either, since the fair-value formula reads dividends directly.
    /// </summary>
    private bool CanCalculateFairValue
    {
      get
      {
        if (indexNumeric.GetText() != string.Empty &&
            interestRateNumeric.GetText() != string.Empty && dividendsNumeric.GetText() != string.Empty &&
            expirationNumeric.GetText() != string.Empty)
          return true;
        return false;
      }
    }

    /// <summary>
    /// The order matters: controls must exist before the font, theme and localization touch them,
    /// and InitializeScreen runs last so its limits and handlers replace the InitializeComponent
    /// defaults.
    /// </summary>
    private FuturesFairValueScreen()
    {
      this.InitializeComponent();
      FormBorderStyle = FormBorderStyle.FixedSingle;
      // Replaces the 12-pixel bold InitializeComponent font with a regular 17-pixel font of the
      // same family, and both result labels share this one Font instance.
      fairValueResultLabel.Font = overUnderResultLabel.Font = new System.Drawing.Font(fairValueResultLabel.Font.Name, 17f, GraphicsUnit.Pixel);
      isDrawCaptionSeparator = true;
      ThemeManager.Current2().AddThemeChangedHandler(new ThemeChangedHandler(this.ThemeChanged));
      Localize();
      ThemeChanged();
      this.InitializeScreen();
      Select();
    }

    /// <summary>
    /// Creates and shows the window on the first call, and later calls only focus the existing
    /// window, so repeated menu clicks never stack copies.
    /// </summary>
    public static void ShowScreen()
    {
      if (FuturesFairValueScreen.instance == null)
      {
        FuturesFairValueScreen.instance = new FuturesFairValueScreen();
        FuturesFairValueScreen.instance.Show();
      }
      else
        FuturesFairValueScreen.instance.Focus();
    }

    /// <summary>
    /// Limits and handlers are set before ClearInputs, so the reset uses the final minimums and
    /// clears any source state with isUpdating suppressing recalculation.
    /// </summary>
    private void InitializeScreen()
    {
      this.InitializeNumerics();
      this.ClearInputs();
    }

    private void InitializeNumerics()
    {
      // Prices get a step and minimum of 0.00001 (decimal scale 5), the rate and dividend fields
      // 0.0001 (scale 4), and days use 1; these minimums keep index and days above zero when the
      // dividend formulas divide by them.
      futuresNumeric.SetIncrement(new decimal(1, 0, 0, false, (byte) 5));
      futuresNumeric.SetMinimum(new decimal(1, 0, 0, false, (byte) 5));
      indexNumeric.SetIncrement(new decimal(1, 0, 0, false, (byte) 5));
      indexNumeric.SetMinimum(new decimal(1, 0, 0, false, (byte) 5));
      interestRateNumeric.SetIncrement(new decimal(1, 0, 0, false, (byte) 4));
      interestRateNumeric.SetMinimum(new decimal(1, 0, 0, false, (byte) 4));
      dividendYieldNumeric.SetIncrement(new decimal(1, 0, 0, false, (byte) 4));
      dividendYieldNumeric.SetMinimum(new decimal(1, 0, 0, false, (byte) 4));
      dividendsNumeric.SetIncrement(new decimal(1, 0, 0, false, (byte) 4));
      dividendsNumeric.SetMinimum(new decimal(1, 0, 0, false, (byte) 4));
      expirationNumeric.SetIncrement(decimal.One);
      expirationNumeric.SetMinimum(decimal.One);
      futuresNumeric.SetDecimalPlaces(5);
      indexNumeric.SetDecimalPlaces(5);
      interestRateNumeric.SetDecimalPlaces(4);
      dividendYieldNumeric.SetDecimalPlaces(4);
      dividendsNumeric.SetDecimalPlaces(4);
      dividendsNumeric.SetMaximum(decimal.MaxValue);
      dividendYieldNumeric.SetMaximum(decimal.MaxValue);
      interestRateNumeric.SetMaximum(decimal.MaxValue);
      indexNumeric.SetMaximum(decimal.MaxValue);
      futuresNumeric.SetMaximum(decimal.MaxValue);
      // Days are capped at int.MaxValue, while the other fields accept up to decimal.MaxValue,
      // replacing the limit of 100 set in InitializeComponent.
      expirationNumeric.SetMaximum(new decimal(int.MaxValue));
      expirationNumeric.SetShowButtons(false);
      dividendsNumeric.SetShowButtons(false);
      dividendYieldNumeric.SetShowButtons(false);
      interestRateNumeric.SetShowButtons(false);
      indexNumeric.SetShowButtons(false);
      futuresNumeric.SetShowButtons(false);
      // Every input re-runs RecalculateDividends on value change; futures and interest-rate
      // changes also trigger it, though their values do not enter its formulas.
      dividendsNumeric.SetValueChangedHandler(dividendsNumeric.GetValueChangedHandler() + new EventHandler(this.RecalculateDividends));
      dividendYieldNumeric.SetValueChangedHandler(dividendYieldNumeric.GetValueChangedHandler() + new EventHandler(this.RecalculateDividends));
      indexNumeric.SetValueChangedHandler(indexNumeric.GetValueChangedHandler() + new EventHandler(this.RecalculateDividends));
      expirationNumeric.SetValueChangedHandler(expirationNumeric.GetValueChangedHandler() + new EventHandler(this.RecalculateDividends));
      futuresNumeric.SetValueChangedHandler(futuresNumeric.GetValueChangedHandler() + new EventHandler(this.RecalculateDividends));
      interestRateNumeric.SetValueChangedHandler(interestRateNumeric.GetValueChangedHandler() + new EventHandler(this.RecalculateDividends));
      dividendsNumeric.SetKeyHandler(dividendsNumeric.GetKeyHandler() + new KeyEventHandler(this.OnDividendKey));
      dividendYieldNumeric.SetKeyHandler(dividendYieldNumeric.GetKeyHandler() + new KeyEventHandler(this.OnDividendKey));
      indexNumeric.SetKeyHandler(indexNumeric.GetKeyHandler() + new KeyEventHandler(this.OnInputKey));
      expirationNumeric.SetKeyHandler(expirationNumeric.GetKeyHandler() + new KeyEventHandler(this.OnInputKey));
      futuresNumeric.SetKeyHandler(futuresNumeric.GetKeyHandler() + new KeyEventHandler(this.OnInputKey));
      interestRateNumeric.SetKeyHandler(interestRateNumeric.GetKeyHandler() + new KeyEventHandler(this.OnInputKey));
      ((Control) dividendsNumeric).LostFocus += new EventHandler(this.OnDividendLostFocus);
      ((Control) dividendYieldNumeric).LostFocus += new EventHandler(this.OnDividendLostFocus);
    }

    /// <summary>
    /// Repaints the form from the current theme palette; it runs once from the constructor and
    /// again on every theme change through the handler registered there.
    /// </summary>
    public void ThemeChanged()
    {
      this.BackColor = ThemeManager.Current2()
        .ThemePalette.Window_BackgroundColor;
      // The labels use the palette label color with an alpha of 76, which makes them a translucent
      // tint of that color.
      System.Drawing.Color labelColor = System.Drawing.Color.FromArgb(76,
        ThemeManager.Current2().ThemePalette.LabelForeColor);
      // Only direct children of controlPanel are themed here, so the result-area labels in
      // resultPanel get their colors set explicitly below.
      foreach (
        NumericInput numeric in
          Enumerable.OfType<NumericInput>(((Control) controlPanel).Controls))
        numeric.ThemeChanged();
      foreach (
        AdvancedLabel label in
          Enumerable.OfType<AdvancedLabel>(((Control) controlPanel).Controls))
        label.CustomForeColor = labelColor;
      fairValueLabel.CustomForeColor = overUnderLabel.CustomForeColor = labelColor;
      fairValueResultLabel.ForeColor = overUnderResultLabel.ForeColor = System.Drawing.Color.White;
      fairValueResultLabel.BackColor = overUnderResultLabel.BackColor = ThemeManager.Current2()
        .ThemePalette.TextBox_BackGround_Color;
      resultBorderPanel.TopBorder.SetColor(
        ThemeManager.Current2()
          .ThemePalette.Window_SeparatorTopColor);
      resultBorderPanel.BottomBorder.SetColor(
        ThemeManager.Current2()
          .ThemePalette.Window_SeparatorBottomColor);
    }

    /// <summary>
    /// Applies localized text to the buttons, labels, window title and the tooltips of the six
    /// inputs; the reset button keeps the fixed caption "C".
    /// </summary>
    public void Localize()
    {
      ((Control) calculateButton).Text =
        Localizer.GetString("screen.futuresFairValue.calculate");
      ((Control) expirationLabel).Text =
        Localizer.GetString("screen.futuresFairValue.daysTillExpiration");
      ((Control) dividendYieldLabel).Text =
        Localizer.GetString("screen.futuresFairValue.dividendYeild");
      ((Control) dividendsLabel).Text =
        Localizer.GetString("screen.futuresFairValue.dividends");
      ((Control) indexLabel).Text =
        Localizer.GetString("screen.futuresFairValue.indexPrice");
      ((Control) interestRateLabel).Text =
        Localizer.GetString("screen.futuresFairValue.interestRate");
      ((Control) fairValueLabel).Text =
        Localizer.GetString("screen.futuresFairValue.fairValue");
      ((Control) futuresLabel).Text =
        Localizer.GetString("screen.futuresFairValue.futuresPrice");
      ((Control) overUnderLabel).Text =
        Localizer.GetString("screen.futuresFairValue.overUnderPricing");
      ((Control) resetButton).Text = "C";
      Text = Localizer.GetString("screen.futuresFairValue.text");
      ToolTipHelper.ToolTipService().SetToolTip((Control) dividendsNumeric,
        Localizer.GetString("screen.futuresFairValue.dividendsNumeric.ToolTip"),
        false, false);
      ToolTipHelper.ToolTipService().SetToolTip((Control) dividendYieldNumeric,
        Localizer.GetString(
          "screen.futuresFairValue.dividendYieldNumeric.ToolTip"),
        false, false);
      ToolTipHelper.ToolTipService().SetToolTip((Control) futuresNumeric,
        Localizer.GetString("screen.futuresFairValue.futuresNumeric.ToolTip"),
        false, false);
      ToolTipHelper.ToolTipService().SetToolTip((Control) indexNumeric,
        Localizer.GetString("screen.futuresFairValue.indexNumeric.ToolTip"), false,
        false);
      ToolTipHelper.ToolTipService().SetToolTip((Control) interestRateNumeric,
        Localizer.GetString(
          "screen.futuresFairValue.interestRateNumeric.ToolTip"),
        false, false);
      ToolTipHelper.ToolTipService().SetToolTip((Control) expirationNumeric,
        Localizer.GetString(
          "screen.futuresFairValue.daysTillExpirationNumeric.ToolTip"),
        false, false);
    }

    /// <summary>
    /// Key presses in the futures, rate and days fields run RecalculateDividends with the field
    /// itself as sender, while index keys only repaint; every key ends with Refresh.
    /// </summary>
    private void OnInputKey(object sender, KeyEventArgs e)
    {
      if (sender != indexNumeric)
        RecalculateDividends(sender, e);
      Refresh();
    }

    /// <summary>
    /// Empty or invalid text is ignored. The NumericInput itself is passed rather than its
    /// InnerNumeric, so with no source chosen the call returns without choosing one, and once a
    /// source exists it only refreshes the derived field.
    /// </summary>
    private void OnDividendLostFocus(object sender, EventArgs e)
    {
      NumericInput numeric = sender as NumericInput;
      if (numeric.GetText() == string.Empty || numeric.IsInvalid())
        return;
      RecalculateDividends(sender, e);
    }

    /// <summary>
    /// When the field still has text, a recalculation is forced only if no source is chosen yet and
    /// the field is flagged invalid. It passes InnerNumeric as sender so the source check in
    /// RecalculateDividends can match it.
    /// </summary>
    private void OnDividendKey(object sender, KeyEventArgs e)
    {
      NumericInput numeric = sender as NumericInput;
      // Clearing the source field releases the pairing: the other field is reset to its minimum,
      // re-hooked if it was unhooked and re-enabled, and either field can become the source again. isUpdating blocks
      // RecalculateDividends during these writes.
      if (numeric.GetText() == string.Empty)
      {
        isUpdating = true;
        if (numeric == dividendsNumeric)
        {
          dividendYieldNumeric.SetValue(dividendYieldNumeric.GetMinimum());
          if (sourceNumeric != null)
            dividendYieldNumeric.SetValueChangedHandler(dividendYieldNumeric.GetValueChangedHandler() + new EventHandler(this.RecalculateDividends));
          dividendYieldNumeric.Enabled = true;
          dividendYieldNumeric.ResetText();
        }
        else
        {
          dividendsNumeric.SetValue(dividendsNumeric.GetMinimum());
          if (sourceNumeric != null)
            dividendsNumeric.SetValueChangedHandler(dividendsNumeric.GetValueChangedHandler() + new EventHandler(this.RecalculateDividends));
          dividendsNumeric.Enabled = true;
          dividendsNumeric.ResetText();
        }
        // Clearing the pairing lets the next edit in either dividend field choose the source
        // afresh.
        sourceNumeric = (AdvancedNumeric) null;
        isUpdating = false;
      }
      else
      {
        if (sourceNumeric != null || !numeric.IsInvalid())
          return;
        RecalculateDividends((object) numeric.InnerNumeric, System.EventArgs.Empty);
      }
    }

    /// <summary>
    /// Picks the source on the first edit in an enabled dividend field, then derives the other
    /// field. For example, with dividends 2, index 1000 and 90 days, the yield is 2 / (1000 * 90 /
    /// 360) * 100 = 2 / 250 * 100 = 0.8. Going the other way, a yield of 0.8 gives 1000 * 0.8 / 100
    /// * (90 / 360) = 8 * 0.25 = 2.
    /// </summary>
    private void RecalculateDividends(object sender, EventArgs e)
    {
      if (isUpdating)
        return;
      // The non-source field is unhooked and disabled here, so its derived value changes do not
      // come back into this method; ClearInputs and OnDividendKey add the handler back when the
      // pairing ends.
      if (sourceNumeric == null)
      {
        if (sender == dividendsNumeric.InnerNumeric && dividendsNumeric.Enabled)
        {
          dividendYieldNumeric.SetValueChangedHandler(dividendYieldNumeric.GetValueChangedHandler() - new EventHandler(this.RecalculateDividends));
          dividendYieldNumeric.Enabled = false;
          sourceNumeric = sender as AdvancedNumeric;
        }
        else
        {
          // A sender that is neither dividend field's InnerNumeric, such as an index change,
          // cannot choose a source, so nothing is computed until one of the dividend fields has
          // been edited.
          if (sender != dividendYieldNumeric.InnerNumeric || !dividendYieldNumeric.Enabled)
            return;
          dividendsNumeric.SetValueChangedHandler(dividendsNumeric.GetValueChangedHandler() - new EventHandler(this.RecalculateDividends));
          dividendsNumeric.Enabled = false;
          sourceNumeric = sender as AdvancedNumeric;
        }
      }
      // Any exception thrown by the arithmetic or the setters is caught and dropped, so the
      // derived field keeps whatever it showed before.
      try
      {
        if (!CanCalculateDividends)
          return;
        calculatedValue = new decimal();
        if (sourceNumeric == dividendsNumeric.InnerNumeric)
        {
          calculatedValue = dividendsNumeric.GetValue() /
                (indexNumeric.GetValue() * expirationNumeric.GetValue() / new decimal(360)) * new decimal(100);
          // A derived yield below the field minimum of 0.0001 clears the field instead of being
          // clamped. For example, dividends 0.0001 on index 1000 over 360 days gives 0.00001.
          if (calculatedValue < dividendYieldNumeric.GetMinimum())
          {
            dividendYieldNumeric.ResetText();
          }
          else
          {
            // If the value read back after the first write differs from the computed one, the
            // value is written a second time.
            dividendYieldNumeric.SetValue(calculatedValue);
            if (dividendYieldNumeric.GetValue() != calculatedValue)
              dividendYieldNumeric.SetValue(calculatedValue);
          }
          dividendYieldNumeric.Invalidate();
        }
        else
        {
          calculatedValue = indexNumeric.GetValue() *
                dividendYieldNumeric.GetValue() / new decimal(100) *
                (expirationNumeric.GetValue() / new decimal(360));
          // The same rule applies in this direction: a computed dividend below 0.0001 leaves the
          // dividends field empty rather than showing the minimum.
          if (calculatedValue < dividendsNumeric.GetMinimum())
          {
            dividendsNumeric.ResetText();
          }
          else
          {
            dividendsNumeric.SetValue(calculatedValue);
            if (dividendsNumeric.GetValue() != calculatedValue)
              dividendsNumeric.SetValue(calculatedValue);
          }
          dividendsNumeric.Invalidate();
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Runs with isUpdating set, so setting each field to its minimum cannot trigger recalculation.
    /// It re-enables every input, empties the text and result labels, and adds the handler back to
    /// the field that was unhooked when a source was chosen.
    /// </summary>
    private void ClearInputs()
    {
      isUpdating = true;
      foreach (
        NumericInput numeric in
          Enumerable.OfType<NumericInput>(((Control) controlPanel).Controls))
      {
        numeric.SetInvalid(false);
        numeric.SetValue(numeric.GetMinimum());
        numeric.SetAllowEmpty(true);
        numeric.ResetText();
        numeric.Enabled = true;
      }
      // The handler is added back only when a source exists, because only then was the other
      // field's handler removed; adding it unconditionally would attach it twice.
      if (sourceNumeric != null)
      {
        if (sourceNumeric == dividendsNumeric.InnerNumeric)
          dividendYieldNumeric.SetValueChangedHandler(dividendYieldNumeric.GetValueChangedHandler() + new EventHandler(this.RecalculateDividends));
        else
          dividendsNumeric.SetValueChangedHandler(dividendsNumeric.GetValueChangedHandler() + new EventHandler(this.RecalculateDividends));
        sourceNumeric = (AdvancedNumeric) null;
      }
      fairValueResultLabel.Text = overUnderResultLabel.Text = string.Empty;
      isUpdating = false;
    }

    private void OnResetClick(object sender, EventArgs e)
    {
      ClearInputs();
    }

    /// <summary>
    /// Computes fair value as index * (1 + rate / 100 * days / 360) - dividends, rounded to 5
    /// places. For example, index 1000, rate 4, 90 days and dividends 2 give 1000 * 1.01 - 2 =
    /// 1008, and a futures price of 1010 then shows 2.
    /// </summary>
    private void OnCalculateClick(object sender, EventArgs e)
    {
      try
      {
        // Results are blanked first, so a failed or incomplete calculation leaves both result
        // labels empty rather than stale.
        fairValueResultLabel.Text = overUnderResultLabel.Text = string.Empty;
        decimal fairValue = new decimal();
        decimal difference = new decimal();
        if (CanCalculateFairValue)
        {
          // An empty futures field flagged invalid is reset, since futures price is optional and
          // only feeds the over/under figure.
          if (futuresNumeric.IsInvalid() && futuresNumeric.GetText() == string.Empty)
          {
            futuresNumeric.SetInvalid(false);
            futuresNumeric.SetAllowEmpty(true);
          }
          fairValue = Math.Round(indexNumeric.GetValue() * (decimal.One
                                 + interestRateNumeric.GetValue() / new decimal(100) *
                                 (expirationNumeric.GetValue() / new decimal(360))) -
                                 dividendsNumeric.GetValue(), 5);
          fairValueResultLabel.Text = fairValue.ToString();
          if (futuresNumeric.GetText() != string.Empty)
          {
            difference = Math.Round(futuresNumeric.GetValue() - fairValue, 5);
            overUnderResultLabel.Text = difference.ToString();
          }
        }
        else
        {
          // When required inputs are missing, TradingNumeric is set on each AdvancedNumeric
          // directly inside controlPanel, and no result is written.
          foreach (
            AdvancedNumeric advancedNumeric in
              Enumerable.OfType<AdvancedNumeric>(((Control) controlPanel).Controls))
            advancedNumeric.TradingNumeric = true;
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Unregisters the theme handler added in the constructor and clears the singleton before the
    /// base close logic runs.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
      ThemeManager.Current2()
        .RemoveThemeChangedHandler(
          new ThemeChangedHandler(this.ThemeChanged));
      FuturesFairValueScreen.instance = (FuturesFairValueScreen) null;
      base.OnClosed(e);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds and lays out the controls and wires the button clicks. Its numeric limits (0 to 100,
    /// no decimals) and empty value-changed handlers are defaults that InitializeNumerics replaces
    /// right after construction.
    /// </summary>
    private void InitializeComponent()
    {
      this.controlPanel = new AdvancedPanel();
      this.resetButton = new AdvancedButton();
      this.futuresLabel = new AdvancedLabel();
      this.indexLabel = new AdvancedLabel();
      this.expirationNumeric = new NumericInput();
      this.calculateButton = new AdvancedButton();
      this.futuresNumeric = new NumericInput();
      this.indexNumeric = new NumericInput();
      this.interestRateNumeric = new NumericInput();
      this.dividendsNumeric = new NumericInput();
      this.expirationLabel = new AdvancedLabel();
      this.dividendYieldNumeric = new NumericInput();
      this.interestRateLabel = new AdvancedLabel();
      this.dividendYieldLabel = new AdvancedLabel();
      this.dividendsLabel = new AdvancedLabel();
      this.resultPanel = new AdvancedPanel();
      this.resultBorderPanel = new AdvancedPanel();
      this.fairValueResultLabel = new Label();
      this.overUnderResultLabel = new Label();
      this.overUnderLabel = new AdvancedLabel();
      this.fairValueLabel = new AdvancedLabel();
      ((Control) controlPanel).SuspendLayout();
      ((System.ComponentModel.ISupportInitialize) resetButton).BeginInit();
      ((System.ComponentModel.ISupportInitialize) expirationNumeric).BeginInit();
      ((System.ComponentModel.ISupportInitialize) calculateButton).BeginInit();
      ((System.ComponentModel.ISupportInitialize) futuresNumeric).BeginInit();
      ((System.ComponentModel.ISupportInitialize) indexNumeric).BeginInit();
      ((System.ComponentModel.ISupportInitialize) interestRateNumeric).BeginInit();
      ((System.ComponentModel.ISupportInitialize) dividendsNumeric).BeginInit();
      ((System.ComponentModel.ISupportInitialize) dividendYieldNumeric).BeginInit();
      ((Control) resultPanel).SuspendLayout();
      ((Control) resultBorderPanel).SuspendLayout();
      SuspendLayout();
      ((Control) controlPanel).Controls.Add((Control) resetButton);
      ((Control) controlPanel).Controls.Add((Control) futuresLabel);
      ((Control) controlPanel).Controls.Add((Control) indexLabel);
      ((Control) controlPanel).Controls.Add((Control) calculateButton);
      ((Control) controlPanel).Controls.Add((Control) expirationNumeric);
      ((Control) controlPanel).Controls.Add((Control) futuresNumeric);
      ((Control) controlPanel).Controls.Add((Control) indexNumeric);
      ((Control) controlPanel).Controls.Add((Control) interestRateNumeric);
      ((Control) controlPanel).Controls.Add((Control) dividendsNumeric);
      ((Control) controlPanel).Controls.Add((Control) expirationLabel);
      ((Control) controlPanel).Controls.Add((Control) dividendYieldNumeric);
      ((Control) controlPanel).Controls.Add((Control) interestRateLabel);
      ((Control) controlPanel).Controls.Add((Control) dividendYieldLabel);
      ((Control) controlPanel).Controls.Add((Control) dividendsLabel);
      ((Control) controlPanel).Location = new System.Drawing.Point(0, 0);
      ((Control) controlPanel).Margin = new Padding(0);
      ((Control) controlPanel).Name = "controlPanel";
      ((Control) controlPanel).Padding = new Padding(8, 6, 8, 6);
      ((Control) controlPanel).Size = new System.Drawing.Size(346, 136);
      ((Control) controlPanel).TabIndex = 0;
      resetButton.Checked = false;
      resetButton.DialogResult = DialogResult.None;
      resetButton.Group = (AdvancedButtonGroup) null;
      resetButton.Image = (Image) null;
      resetButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      resetButton.ImageCheked = (Image) null;
      ((Control) resetButton).Location = new System.Drawing.Point(319, 107);
      ((Control) resetButton).Margin = new Padding(0);
      resetButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
      ((Control) resetButton).Name = "resetButton";
      resetButton.NotAllowedReasonMainButtons = (string) null;
      ((Control) resetButton).Size = new System.Drawing.Size(25, 26);
      ((Control) resetButton).TabIndex = 1;
      resetButton.AdvancedButtonStyle = AdvancedButtonStyle.Back;
      resetButton.ToolStripItemGroupIndex = -1;
      resetButton.ToolStripItemText = "";
      resetButton.Tooltip = (string) null;
      resetButton.TooltipDirection = TooltipDirection2.Default;
      ((Control) resetButton).Click += new EventHandler(this.OnResetClick);
      futuresLabel.CustomBackColor = System.Drawing.Color.Empty;
      futuresLabel.CustomForeColor = System.Drawing.Color.Empty;
      futuresLabel.CustomShadowColor = System.Drawing.Color.Empty;
      ((Control) futuresLabel).Location = new System.Drawing.Point(6, 1);
      ((Control) futuresLabel).Margin = new Padding(0);
      ((Control) futuresLabel).Name = "futuresLabel";
      futuresLabel.PreferSystemRenderingHint = false;
      futuresLabel.ShowToolTip = false;
      ((Control) futuresLabel).Size = new System.Drawing.Size(108, 18);
      ((Control) futuresLabel).TabIndex = 0;
      ((Control) futuresLabel).Text = "Futures Price";
      ((Label) futuresLabel).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      futuresLabel.TextAlignment = StringAlignment.Near;
      futuresLabel.TextLineAlignment = StringAlignment.Center;
      indexLabel.CustomBackColor = System.Drawing.Color.Empty;
      indexLabel.CustomForeColor = System.Drawing.Color.Empty;
      indexLabel.CustomShadowColor = System.Drawing.Color.Empty;
      ((Control) indexLabel).Location = new System.Drawing.Point(122, 1);
      ((Control) indexLabel).Margin = new Padding(0);
      ((Control) indexLabel).Name = "indexLabel";
      indexLabel.PreferSystemRenderingHint = false;
      indexLabel.ShowToolTip = false;
      ((Control) indexLabel).Size = new System.Drawing.Size(109, 18);
      ((Control) indexLabel).TabIndex = 2;
      ((Control) indexLabel).Text = "Index Price";
      ((Label) indexLabel).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      indexLabel.TextAlignment = StringAlignment.Near;
      indexLabel.TextLineAlignment = StringAlignment.Center;
      expirationNumeric.SetSelectAllOnFocus(true);
      expirationNumeric.SetLargeIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      expirationNumeric.BackColor = System.Drawing.Color.FromArgb(63, 75, 100);
      expirationNumeric.SetCtrlIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      expirationNumeric.SetAllowEmpty(true);
      expirationNumeric.SetShiftIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      expirationNumeric.SetBorderColor(System.Drawing.Color.Empty);
      expirationNumeric.SetDecimalPlaces(0);
      expirationNumeric.SetEvenOddMode(EvenOddMode.None);
      expirationNumeric.SetIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      ((Control) expirationNumeric).Location = new System.Drawing.Point(238, 69);
      expirationNumeric.SetGroupLocation(AdvancedButtonGroupLocation.None);
      ((Control) expirationNumeric).Margin = new Padding(0);
      expirationNumeric.SetMaximum(new decimal(new int[4]
      {
        100,
        0,
        0,
        0
      }));
      expirationNumeric.SetMinimum(new decimal(new int[4]));
      ((Control) expirationNumeric).Name = "expirationNumeric";
      ((Control) expirationNumeric).Padding = new Padding(8, 0, 8, 0);
      expirationNumeric.SetReadOnly(false);
      ((Control) expirationNumeric).Size = new System.Drawing.Size(108, 25);
      ((Control) expirationNumeric).TabIndex = 11;
      expirationNumeric.SetShowButtons(true);
      expirationNumeric.SetInvalid(false);
      expirationNumeric.SetValue(new decimal(new int[4]));
      expirationNumeric.SetValueChangedHandler((EventHandler) null);
      expirationNumeric.SetToolTipText((string) null);
      calculateButton.Checked = false;
      calculateButton.DialogResult = DialogResult.None;
      ((Control) calculateButton).ForeColor = System.Drawing.SystemColors.ControlText;
      calculateButton.Group = (AdvancedButtonGroup) null;
      calculateButton.Image = (Image) null;
      ((Label) calculateButton).ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      calculateButton.ImageCheked = (Image) null;
      ((LinkLabel) calculateButton).LinkArea = new LinkArea(0, 0);
      ((Control) calculateButton).Location = new System.Drawing.Point(4, 107);
      ((Control) calculateButton).Margin = new Padding(0);
      calculateButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
      ((Control) calculateButton).Name = "calculateButton";
      calculateButton.NotAllowedReasonMainButtons = (string) null;
      ((LinkLabel) calculateButton).Padding = new Padding(0, 0, 4, 0);
      ((Control) calculateButton).Size = new System.Drawing.Size(307, 26);
      ((Control) calculateButton).TabIndex = 0;
      calculateButton.AdvancedButtonStyle = AdvancedButtonStyle.Main;
      ((Control) calculateButton).Text = "Calculate";
      calculateButton.ToolStripItemGroupIndex = -1;
      calculateButton.ToolStripItemText = "Calculate";
      calculateButton.Tooltip = (string) null;
      calculateButton.TooltipDirection = TooltipDirection2.Default;
      ((Control) calculateButton).Click += new EventHandler(this.OnCalculateClick);
      futuresNumeric.SetSelectAllOnFocus(true);
      futuresNumeric.SetLargeIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      ((Control) futuresNumeric).BackColor = System.Drawing.Color.FromArgb(63, 75, 100);
      futuresNumeric.SetCtrlIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      futuresNumeric.SetAllowEmpty(true);
      futuresNumeric.SetShiftIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      futuresNumeric.SetBorderColor(System.Drawing.Color.Empty);
      futuresNumeric.SetDecimalPlaces(0);
      futuresNumeric.SetEvenOddMode(EvenOddMode.None);
      futuresNumeric.SetIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      ((Control) futuresNumeric).Location = new System.Drawing.Point(6, 19);
      futuresNumeric.SetGroupLocation(AdvancedButtonGroupLocation.None);
      ((Control) futuresNumeric).Margin = new Padding(0);
      futuresNumeric.SetMaximum(new decimal(new int[4]
      {
        100,
        0,
        0,
        0
      }));
      futuresNumeric.SetMinimum(new decimal(new int[4]));
      ((Control) futuresNumeric).Name = "futuresNumeric";
      ((Control) futuresNumeric).Padding = new Padding(8, 0, 8, 0);
      futuresNumeric.SetReadOnly(false);
      ((Control) futuresNumeric).Size = new System.Drawing.Size(108, 25);
      ((Control) futuresNumeric).TabIndex = 1;
      futuresNumeric.SetShowButtons(true);
      futuresNumeric.SetInvalid(false);
      futuresNumeric.SetValue(new decimal(new int[4]));
      futuresNumeric.SetValueChangedHandler((EventHandler) null);
      futuresNumeric.SetToolTipText((string) null);
      indexNumeric.SetSelectAllOnFocus(true);
      indexNumeric.SetLargeIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      ((Control) indexNumeric).BackColor = System.Drawing.Color.FromArgb(63, 75, 100);
      indexNumeric.SetCtrlIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      indexNumeric.SetAllowEmpty(true);
      indexNumeric.SetShiftIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      indexNumeric.SetBorderColor(System.Drawing.Color.Empty);
      indexNumeric.SetDecimalPlaces(0);
      indexNumeric.SetEvenOddMode(EvenOddMode.None);
      indexNumeric.SetIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      ((Control) indexNumeric).Location = new System.Drawing.Point(122, 19);
      indexNumeric.SetGroupLocation(AdvancedButtonGroupLocation.None);
      ((Control) indexNumeric).Margin = new Padding(0);
      indexNumeric.SetMaximum(new decimal(new int[4]
      {
        100,
        0,
        0,
        0
      }));
      indexNumeric.SetMinimum(new decimal(new int[4]));
      ((Control) indexNumeric).Name = "indexNumeric";
      ((Control) indexNumeric).Padding = new Padding(8, 0, 8, 0);
      indexNumeric.SetReadOnly(false);
      ((Control) indexNumeric).Size = new System.Drawing.Size(108, 25);
      ((Control) indexNumeric).TabIndex = 3;
      indexNumeric.SetShowButtons(true);
      indexNumeric.SetInvalid(false);
      indexNumeric.SetValue(new decimal(new int[4]));
      indexNumeric.SetValueChangedHandler((EventHandler) null);
      indexNumeric.SetToolTipText((string) null);
      interestRateNumeric.SetSelectAllOnFocus(true);
      interestRateNumeric.SetLargeIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      ((Control) interestRateNumeric).BackColor = System.Drawing.Color.FromArgb(63, 75, 100);
      interestRateNumeric.SetCtrlIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      interestRateNumeric.SetAllowEmpty(true);
      interestRateNumeric.SetShiftIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      interestRateNumeric.SetBorderColor(System.Drawing.Color.Empty);
      interestRateNumeric.SetDecimalPlaces(0);
      interestRateNumeric.SetEvenOddMode(EvenOddMode.None);
      interestRateNumeric.SetIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      ((Control) interestRateNumeric).Location = new System.Drawing.Point(238, 19);
      interestRateNumeric.SetGroupLocation(AdvancedButtonGroupLocation.None);
      ((Control) interestRateNumeric).Margin = new Padding(0);
      interestRateNumeric.SetMaximum(new decimal(new int[4]
      {
        100,
        0,
        0,
        0
      }));
      interestRateNumeric.SetMinimum(new decimal(new int[4]));
      ((Control) interestRateNumeric).Name = "interestRateNumeric";
      ((Control) interestRateNumeric).Padding = new Padding(8, 0, 8, 0);
      interestRateNumeric.SetReadOnly(false);
      ((Control) interestRateNumeric).Size = new System.Drawing.Size(108, 25);
      ((Control) interestRateNumeric).TabIndex = 5;
      interestRateNumeric.SetShowButtons(true);
      interestRateNumeric.SetInvalid(false);
      interestRateNumeric.SetValue(new decimal(new int[4]));
      interestRateNumeric.SetValueChangedHandler((EventHandler) null);
      interestRateNumeric.SetToolTipText((string) null);
      dividendsNumeric.SetSelectAllOnFocus(true);
      dividendsNumeric.SetLargeIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      ((Control) dividendsNumeric).BackColor = System.Drawing.Color.FromArgb(63, 75, 100);
      dividendsNumeric.SetCtrlIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      dividendsNumeric.SetAllowEmpty(true);
      dividendsNumeric.SetShiftIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      dividendsNumeric.SetBorderColor(System.Drawing.Color.Empty);
      dividendsNumeric.SetDecimalPlaces(0);
      dividendsNumeric.SetEvenOddMode(EvenOddMode.None);
      dividendsNumeric.SetIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      ((Control) dividendsNumeric).Location = new System.Drawing.Point(122, 69);
      dividendsNumeric.SetGroupLocation(AdvancedButtonGroupLocation.None);
      ((Control) dividendsNumeric).Margin = new Padding(0);
      dividendsNumeric.SetMaximum(new decimal(new int[4]
      {
        100,
        0,
        0,
        0
      }));
      dividendsNumeric.SetMinimum(new decimal(new int[4]));
      ((Control) dividendsNumeric).Name = "dividendsNumeric";
      ((Control) dividendsNumeric).Padding = new Padding(8, 0, 8, 0);
      dividendsNumeric.SetReadOnly(false);
      ((Control) dividendsNumeric).Size = new System.Drawing.Size(108, 25);
      ((Control) dividendsNumeric).TabIndex = 9;
      dividendsNumeric.SetShowButtons(true);
      dividendsNumeric.SetInvalid(false);
      dividendsNumeric.SetValue(new decimal(new int[4]));
      dividendsNumeric.SetValueChangedHandler((EventHandler) null);
      dividendsNumeric.SetToolTipText((string) null);
      expirationLabel.CustomBackColor = System.Drawing.Color.Empty;
      expirationLabel.CustomForeColor = System.Drawing.Color.Empty;
      expirationLabel.CustomShadowColor = System.Drawing.Color.Empty;
      ((Control) expirationLabel).Location = new System.Drawing.Point(235, 51);
      ((Control) expirationLabel).Margin = new Padding(0);
      ((Control) expirationLabel).Name = "expirationLabel";
      expirationLabel.PreferSystemRenderingHint = false;
      expirationLabel.ShowToolTip = false;
      ((Control) expirationLabel).Size = new System.Drawing.Size(115, 18);
      ((Control) expirationLabel).TabIndex = 10;
      ((Control) expirationLabel).Text = "Days till expiration";
      ((Label) expirationLabel).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      expirationLabel.TextAlignment = StringAlignment.Near;
      expirationLabel.TextLineAlignment = StringAlignment.Center;
      dividendYieldNumeric.SetSelectAllOnFocus(true);
      dividendYieldNumeric.SetLargeIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      ((Control) dividendYieldNumeric).BackColor = System.Drawing.Color.FromArgb(63, 75, 100);
      dividendYieldNumeric.SetCtrlIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      dividendYieldNumeric.SetAllowEmpty(true);
      dividendYieldNumeric.SetShiftIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      dividendYieldNumeric.SetBorderColor(System.Drawing.Color.Empty);
      dividendYieldNumeric.SetDecimalPlaces(0);
      dividendYieldNumeric.SetEvenOddMode(EvenOddMode.None);
      dividendYieldNumeric.SetIncrement(new decimal(new int[4]
      {
        1,
        0,
        0,
        0
      }));
      ((Control) dividendYieldNumeric).Location = new System.Drawing.Point(6, 69);
      dividendYieldNumeric.SetGroupLocation(AdvancedButtonGroupLocation.None);
      ((Control) dividendYieldNumeric).Margin = new Padding(0);
      dividendYieldNumeric.SetMaximum(new decimal(new int[4]
      {
        100,
        0,
        0,
        0
      }));
      dividendYieldNumeric.SetMinimum(new decimal(new int[4]));
      ((Control) dividendYieldNumeric).Name = "dividendYieldNumeric";
      ((Control) dividendYieldNumeric).Padding = new Padding(8, 0, 8, 0);
      dividendYieldNumeric.SetReadOnly(false);
      ((Control) dividendYieldNumeric).Size = new System.Drawing.Size(108, 25);
      ((Control) dividendYieldNumeric).TabIndex = 7;
      dividendYieldNumeric.SetShowButtons(true);
      dividendYieldNumeric.SetInvalid(false);
      dividendYieldNumeric.SetValue(new decimal(new int[4]));
      dividendYieldNumeric.SetValueChangedHandler((EventHandler) null);
      dividendYieldNumeric.SetToolTipText((string) null);
      interestRateLabel.CustomBackColor = System.Drawing.Color.Empty;
      interestRateLabel.CustomForeColor = System.Drawing.Color.Empty;
      interestRateLabel.CustomShadowColor = System.Drawing.Color.Empty;
      ((Control) interestRateLabel).Location = new System.Drawing.Point(238, 1);
      ((Control) interestRateLabel).Margin = new Padding(0);
      ((Control) interestRateLabel).Name = "interestRateLabel";
      interestRateLabel.PreferSystemRenderingHint = false;
      interestRateLabel.ShowToolTip = false;
      ((Control) interestRateLabel).Size = new System.Drawing.Size(105, 18);
      ((Control) interestRateLabel).TabIndex = 4;
      ((Control) interestRateLabel).Text = "Interest Rate (%)";
      ((Label) interestRateLabel).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      interestRateLabel.TextAlignment = StringAlignment.Near;
      interestRateLabel.TextLineAlignment = StringAlignment.Center;
      dividendYieldLabel.CustomBackColor = System.Drawing.Color.Empty;
      dividendYieldLabel.CustomForeColor = System.Drawing.Color.Empty;
      dividendYieldLabel.CustomShadowColor = System.Drawing.Color.Empty;
      ((Control) dividendYieldLabel).Location = new System.Drawing.Point(6, 51);
      ((Control) dividendYieldLabel).Margin = new Padding(0);
      ((Control) dividendYieldLabel).Name = "dividendYieldLabel";
      dividendYieldLabel.PreferSystemRenderingHint = false;
      dividendYieldLabel.ShowToolTip = false;
      ((Control) dividendYieldLabel).Size = new System.Drawing.Size(108, 18);
      ((Control) dividendYieldLabel).TabIndex = 6;
      ((Control) dividendYieldLabel).Text = "Dividend Yield(%)";
      ((Label) dividendYieldLabel).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      dividendYieldLabel.TextAlignment = StringAlignment.Near;
      dividendYieldLabel.TextLineAlignment = StringAlignment.Center;
      dividendsLabel.CustomBackColor = System.Drawing.Color.Empty;
      dividendsLabel.CustomForeColor = System.Drawing.Color.Empty;
      dividendsLabel.CustomShadowColor = System.Drawing.Color.Empty;
      ((Control) dividendsLabel).Location = new System.Drawing.Point(122, 51);
      ((Control) dividendsLabel).Margin = new Padding(0);
      ((Control) dividendsLabel).Name = "dividendsLabel";
      dividendsLabel.PreferSystemRenderingHint = false;
      dividendsLabel.ShowToolTip = false;
      ((Control) dividendsLabel).Size = new System.Drawing.Size(109, 18);
      ((Control) dividendsLabel).TabIndex = 8;
      ((Control) dividendsLabel).Text = "Dividends";
      ((Label) dividendsLabel).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      dividendsLabel.TextAlignment = StringAlignment.Near;
      dividendsLabel.TextLineAlignment = StringAlignment.Center;
      ((Control) resultPanel).Controls.Add((Control) resultBorderPanel);
      ((Control) resultPanel).Controls.Add((Control) overUnderLabel);
      ((Control) resultPanel).Controls.Add((Control) fairValueLabel);
      ((Control) resultPanel).Location = new System.Drawing.Point(0, 133);
      ((Control) resultPanel).Margin = new Padding(0);
      ((Control) resultPanel).Name = "resultPanel";
      ((Control) resultPanel).Padding = new Padding(0, 12, 0, 12);
      ((Control) resultPanel).Size = new System.Drawing.Size(365, 68);
      ((Control) resultPanel).TabIndex = 3;
      ((Control) resultBorderPanel).Controls.Add((Control) fairValueResultLabel);
      ((Control) resultBorderPanel).Controls.Add((Control) overUnderResultLabel);
      ((Control) resultBorderPanel).Location = new System.Drawing.Point(0, 27);
      ((Control) resultBorderPanel).Margin = new Padding(0);
      ((Control) resultBorderPanel).Name = "resultBorderPanel";
      ((Control) resultBorderPanel).Padding = new Padding(0, 1, 0, 1);
      ((Control) resultBorderPanel).Size = new System.Drawing.Size(365, 32);
      ((Control) resultBorderPanel).TabIndex = 16;
      fairValueResultLabel.BackColor = System.Drawing.Color.Yellow;
      fairValueResultLabel.Font = new System.Drawing.Font("Trebuchet MS", 12f, FontStyle.Bold,
        GraphicsUnit.Pixel);
      fairValueResultLabel.Location = new System.Drawing.Point(0, 1);
      fairValueResultLabel.Margin = new Padding(0);
      fairValueResultLabel.Name = "fairValueResultlabel";
      fairValueResultLabel.Size = new System.Drawing.Size(175, 30);
      fairValueResultLabel.TabIndex = 14;
      fairValueResultLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      overUnderResultLabel.BackColor = System.Drawing.Color.Yellow;
      overUnderResultLabel.Location = new System.Drawing.Point(178, 1);
      overUnderResultLabel.Margin = new Padding(0);
      overUnderResultLabel.Name = "overUnderResultlabel";
      overUnderResultLabel.Size = new System.Drawing.Size(175, 30);
      overUnderResultLabel.TabIndex = 15;
      overUnderResultLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      overUnderLabel.CustomBackColor = System.Drawing.Color.Empty;
      overUnderLabel.CustomForeColor = System.Drawing.Color.Empty;
      overUnderLabel.CustomShadowColor = System.Drawing.Color.Empty;
      ((Control) overUnderLabel).Location = new System.Drawing.Point(178, 9);
      ((Control) overUnderLabel).Margin = new Padding(0, 0, 21, 7);
      ((Control) overUnderLabel).Name = "overUnderLabel";
      overUnderLabel.PreferSystemRenderingHint = false;
      overUnderLabel.ShowToolTip = false;
      ((Control) overUnderLabel).Size = new System.Drawing.Size(175, 14);
      ((Control) overUnderLabel).TabIndex = 13;
      ((Control) overUnderLabel).Text = "Futures over/under pricing";
      ((Label) overUnderLabel).TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      overUnderLabel.TextAlignment = StringAlignment.Center;
      overUnderLabel.TextLineAlignment = StringAlignment.Center;
      fairValueLabel.CustomBackColor = System.Drawing.Color.Empty;
      fairValueLabel.CustomForeColor = System.Drawing.Color.Empty;
      fairValueLabel.CustomShadowColor = System.Drawing.Color.Empty;
      ((Control) fairValueLabel).Location = new System.Drawing.Point(-3, 9);
      ((Control) fairValueLabel).Margin = new Padding(0, 0, 0, 7);
      ((Control) fairValueLabel).Name = "fairValueLabel";
      fairValueLabel.PreferSystemRenderingHint = false;
      fairValueLabel.ShowToolTip = false;
      ((Control) fairValueLabel).Size = new System.Drawing.Size(178, 14);
      ((Control) fairValueLabel).TabIndex = 12;
      ((Control) fairValueLabel).Text = "Fair value";
      ((Label) fairValueLabel).TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      fairValueLabel.TextAlignment = StringAlignment.Center;
      fairValueLabel.TextLineAlignment = StringAlignment.Center;
      AutoScaleDimensions = new SizeF(7f, 18f);
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new System.Drawing.Size(357, 225);
      Controls.Add((Control) resultPanel);
      Controls.Add((Control) controlPanel);
      FormBorderStyle = FormBorderStyle.FixedSingle;
      HelpButton = true;
      MaximizeBox = false;
      Name = "FuturesFairValueScreen";
      StartPosition = FormStartPosition.CenterScreen;
      Text = "FairValueScreen";
      ((Control) controlPanel).ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize) resetButton).EndInit();
      ((System.ComponentModel.ISupportInitialize) expirationNumeric).EndInit();
      ((System.ComponentModel.ISupportInitialize) calculateButton).EndInit();
      ((System.ComponentModel.ISupportInitialize) futuresNumeric).EndInit();
      ((System.ComponentModel.ISupportInitialize) indexNumeric).EndInit();
      ((System.ComponentModel.ISupportInitialize) interestRateNumeric).EndInit();
      ((System.ComponentModel.ISupportInitialize) dividendsNumeric).EndInit();
      ((System.ComponentModel.ISupportInitialize) dividendYieldNumeric).EndInit();
      ((Control) resultPanel).ResumeLayout(false);
      ((Control) resultBorderPanel).ResumeLayout(false);
      ((Control) this).ResumeLayout(false);
    }
  }
}
