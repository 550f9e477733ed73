/*
 * A badge button for the trading ideas panel. It takes its normal and checked images and its badge
 * colours from the theme, and its label from the translations.
 */
namespace OrderEntry2 {
  [Controls2.ScreenName("TradingIdeasButton")]
  public class TradingIdeasButton: BadgeButton {
    public TradingIdeasButton() {
      Name = "TradingIdeas";

      // Theme and text are applied in the constructor so the button is ready before any parent
      // theme pass reaches it.
      ThemeChanged();
      Localize();
    }

    public override void ThemeChanged() {
      base.ThemeChanged();

      var theme  = AppContext2.Instance.ThemeColors;
      var colors = theme.Colors;

      NormalImage = theme.GetBitmap("a_header.account_details_widget_trading_ideas_default.png", false);
      CheckedImage = theme.GetBitmap("a_header.account_details_widget_trading_ideas_hover.png", false);
      BadgeForeground = BrushFactory.CreateSolidBrush(colors.TradingIdeas_ForeGround_CounterColor);
      BadgeBackground = BrushFactory.CreateSolidBrush(colors.TradingIdeas_BackGround_CounterColor);
    }

    public override void Localize() {
      base.Localize();

      ImageName = Charting.Localization2.Translate("panel.tradingIdeasV2");
    }
  }
}
