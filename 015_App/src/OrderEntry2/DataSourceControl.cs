/*
 * A collapsible header strip that sits on top of an instrument view and shows or hides it.
 * Clicking the header flips the collapsed state. This runs only when the view's allowed state is
 * Allowed, and it subscribes or unsubscribes the view and raises StateChanged so the owner can
 * call LayoutAt again. Painting draws the localized header text centred with an arrow image, a
 * separator and a border, then hands the graphics to the instrument view. It relies on Localize
 * and ThemeChanged having set the font, text, brushes and images that painting uses.
 */
#pragma warning disable 168, 219

using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls;

namespace OrderEntry2 {
  [Controls2.ScreenName("OeDataSourceControl")]
  public partial class DataSourceControl: UserControl, Resources.IThemeable, ILocalizable, CellBase, App.Shared.ICommandHandler<DataSourceCommand>,
                                     IChartQuantityHost {
    public event EventHandler StateChanged;

    public IInstrument Instrument {
      get {
        return instrumentView.Instrument;
      }

      // Assignments are dropped when the parent disallowed the control. When ApplyInstrument
      // returns false, ToggleState flips the collapsed state, which also subscribes or
      // unsubscribes the view and raises StateChanged.
      set {
        if (!isAllowedByParent) {
          return;
        }

        if (!instrumentView.ApplyInstrument(value, isCollapsed)) {
          ToggleState();
        }
      }
    }

    public bool IsAllowDataSource {
      get {
        return instrumentView.IsAllowDataSource;
      }
    }

    /// <summary>
    /// The value is only read by ThemeChanged to pick the background colours, so a change shows
    /// after the next ThemeChanged call.
    /// </summary>
    public bool IsTradingIdeaMode {
      get {
        return isTradingIdeaMode;
      }

      set {
        isTradingIdeaMode = value;
      }
    }

    public bool IsExpanded {
      get {
        return !isCollapsed;
      }
    }

    public string Guid {
      get {
        return guid;
      }
    }

    public DataSourceControl(bool isAllowedByParent) {
      // This first value is overwritten below once the instrument view exists, so it does not
      // decide the starting state.
      isCollapsed       = true;
      guid              = GuidFactory.NewGuid();
      DoubleBuffered    = true;
      this.isAllowedByParent = isAllowedByParent;
      instrumentView    = new Charting.IInstrumentView(this);
      // Each new quote repaints the control so the instrument view's values are redrawn.
      instrumentView.OnNewQuote += Invalidate;
      // The control starts expanded when the instrument view already carries custom text, and
      // collapsed otherwise.
      isCollapsed       = string.IsNullOrEmpty(instrumentView.CustomText);
      InitializeComponent();
    }

    /// <summary>
    /// Stacks the control at y and moves y past it. The header takes rows 0 to 24, the separator
    /// row 26, and the instrument view rows 26 to 103. This is why the expanded height is 104 (26 +
    /// 78) and the collapsed height 25 shows the header only. For example, y = 100 while collapsed
    /// becomes 125.
    /// </summary>
    public void LayoutAt(int x, ref int y, int width) {
      Location = new Point(x, y);
      Width = width;

      headerBounds = new Rectangle(0, 0, width, 25);
      separatorBounds = new Rectangle(0, 26, width, 1);
      instrumentView.SetBounds(new Rectangle(0, 26, width, 78));

      Height = isCollapsed ? 25 : 104;
      y += Height;
    }

    public void Localize() {
      instrumentView.Localize();

      // OnPaint measures and draws with this font and the text below.
      font = AppContext2.Instance.GetFonts().GetDefaultFont();

      text = Charting.Localization2.Translate("controls.DataSource.Text");
    }

    public void ThemeChanged() {
      instrumentView.ThemeChanged();

      var theme  = AppContext2.Instance.ThemeColors;
      var colors = theme.Colors;

      // The default colour is applied at once, and the hovered one is kept for OnMouseEnter.
      BackColor  = backColorDefault = IsTradingIdeaMode ? colors.DataSourceTradingIdeaOeBackgroundColor : colors.OeMarketDataControl_BackgroundDefaultColor;
      backColorHovered       =        IsTradingIdeaMode ? colors.DataSourceTradingIdeaOeBackgroundHoveredColor : colors.OeMarketDataControl_BackgroundHoverColor;
      hoveredTextBrush       = BrushFactory.CreateSolidBrush(colors.DataSourceOeHoveredTextColor);
      disabledTextBrush      = BrushFactory.CreateSolidBrush(colors.DataSourceOeDisabledTextColor);
      defaultTextBrush       = BrushFactory.CreateSolidBrush(colors.DataSourceOeDefaultTextColor);
      hoveredBorderPen       = BrushFactory.CreatePen(colors.DataSourceOeHoveredBorderPenColor);
      defaultBorderPen       = BrushFactory.CreatePen(colors.DataSourceOeDefaultBorderPenColor);
      separatorBrush         = theme.Brushes.GetSeparatorBrush();

      collapseImage = theme.GetBitmap("components.DataSource.9x5_oe_arrow_collapse_default.png", false);
      collapseHoverImage = theme.GetBitmap("components.DataSource.9x5_oe_arrow_collapse_hover.png", false);
      expandImage = theme.GetBitmap("components.DataSource.9x5_oe_arrow_expand_default.png", false);
      expandHoverImage = theme.GetBitmap("components.DataSource.9x5_oe_arrow_expand_hover.png", false);
      expandDisabledImage = theme.GetBitmap("components.DataSource.9x5_oe_arrow_expand_disabled.png", false);

      instrumentView.SetLabelBrush(BrushFactory.CreateSolidBrush(colors.DataSourceOeLabelTextColor));
      instrumentView.SetTextBrush(BrushFactory.CreateSolidBrush(colors.DataSourceOeValueTextColor));
    }

    protected override void OnMouseEnter(EventArgs e) {
      base.OnMouseEnter(e);
      BackColor = backColorHovered;
    }

    protected override void OnMouseLeave(EventArgs e) {
      base.OnMouseLeave(e);

      BackColor = backColorDefault;
      // The header flag is cleared so the next paint uses the default text brush, pen and arrow.
      isHeaderHovered = false;
    }

    protected override void OnMouseMove(MouseEventArgs e) {
      base.OnMouseMove(e);

      instrumentView.MouseMove(e.X, e.Y);
      isHeaderHovered = headerBounds.Contains(e.X, e.Y);
      UpdateTooltip();
    }

    protected override void OnMouseClick(MouseEventArgs e) {
      base.OnMouseClick(e);

      // Clicks outside the header, or while the data source is not Allowed, do not change the
      // state.
      if (!headerBounds.Contains(e.X, e.Y) || instrumentView.DataSourceAllowedState != global::App.Trading.MultiInstruments.DataTelroNexte.Allowed) {
        return;
      }

      ToggleState();
    }

    private void ToggleState() {
      isCollapsed = !isCollapsed;

      if (isCollapsed) {
        instrumentView.Unsubscribe();
      } else {
        instrumentView.Subscribe();
      }

      StateChanged?.Invoke(this, EventArgs.Empty);
    }

    protected override void OnPaint(PaintEventArgs e) {
      base.OnPaint(e);

      var g = e.Graphics;
      // The disabled brush stays in use unless the data source is Allowed.
      Brush textColour = disabledTextBrush;

      if (instrumentView.DataSourceAllowedState == global::App.Trading.MultiInstruments.DataTelroNexte.Allowed) {
        textColour = isHeaderHovered ? hoveredTextBrush : defaultTextBrush;
      }

      var offset          = 8;
      var imageWidth      = 9;
      var hintSize        = g.MeasureString(text, font);
      var textWidth       = (int)hintSize.Width;

      // Centres text, gap and arrow together in the header. With a width of 200 and text 60 wide,
      // (60 + 8 + 9) / 2 = 38, so the text starts at 62 and the arrow at 62 + 60 + 8 = 130.
      var x = headerBounds.Width / 2 - (textWidth + offset + imageWidth) / 2;
      var y = headerBounds.Height / 2 - font.Height / 2;

      g.DrawString(text, font, textColour, x, y);
      g.DrawImage(GetArrowImage(), new Rectangle(x + textWidth + offset, 13, 9, 5));
      g.FillRectangle(separatorBrush, separatorBounds);

      var penBounds = isHeaderHovered ? hoveredBorderPen : defaultBorderPen;

      // The pens are null until ThemeChanged has run, and then no border is drawn.
      if (penBounds != null) {
        App.Rendering.GraphicsExtensions.DrawRectangleInset(g, penBounds, headerBounds, 0, 0, 0, 0);
      }

      instrumentView.Draw(g);
    }

    private Image GetArrowImage() {
      // An expanded control shows the collapse arrow, and a collapsed one shows the expand arrow.
      if (!isCollapsed) {
        return GetCollapseImage();
      }

      return GetExpandImage();
    }

    private Image GetCollapseImage() {
      if (!isHeaderHovered) {
        return collapseImage;
      }

      return collapseHoverImage;
    }

    private Image GetExpandImage() {
      // The disabled arrow takes precedence over hover while the data source is not Allowed.
      if (instrumentView.DataSourceAllowedState != global::App.Trading.MultiInstruments.DataTelroNexte.Allowed) {
        return expandDisabledImage;
      }

      if (!isHeaderHovered) {
        return expandImage;
      }

      return expandHoverImage;
    }

    private void UpdateTooltip() {
      var tooltipText = instrumentView.GetAllowedStateText(isCollapsed);
      var tooltip =
        isHeaderHovered ?
          new Charting.TooltipInfo(tooltipText, AdvancedControls.TooltipPlacement.Bottom, headerBounds)
          :
          null;

      // When not over the header the tooltip is null. So after the first move out, null equals the
      // stored null and the clear call below is not repeated.
      if (currentTooltip == tooltip) {
        return;
      }

      currentTooltip = tooltip;

      if (tooltip == null) {
        TooltipTypes.ToolTipR.Instance().SetToolTip(this, string.Empty, true, false);

        return;
      }

      // The tooltip bounds are in client coordinates and are converted to screen coordinates for
      // the shared tooltip.
      var location = RectangleToScreen(tooltip.Bounds);

      TooltipTypes.ToolTipR.Instance().SetTooltip(this, tooltip.Text, tooltip.Direction, location, false, false);
    }

    private void ReleaseInstrument() {
      // This goes through the Instrument setter, so it is skipped when the parent disallowed the
      // control and may toggle the state.
      Instrument = null;
    }

    public void ProcessCommand(DataSourceCommand command, params object[] parameters) {
      // Only the TEXT command is forwarded to the instrument view, and any other value is ignored.
      if (command == DataSourceCommand.TEXT) {
        instrumentView.ProcessCommand(command, parameters);
      }
    }

    public void ProcessCommand(string command, params object[] parameters) {
      // Enum.TryParse matches member names case-sensitively and also accepts numeric strings. A
      // string that does not parse is ignored.
      if (Enum.TryParse(command, out DataSourceCommand cmd)) {
        ProcessCommand(cmd, parameters);
      }
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }

      // The instrument is released whether or not disposing is true.
      ReleaseInstrument();
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }
  }
}
