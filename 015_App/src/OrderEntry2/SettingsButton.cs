/*
 * A toolbar button showing the settings icons and a translated description, set once in its
 * constructor and again whenever ThemeChanged or Localize is called.
 */
namespace OrderEntry2
{
	[Controls2.ScreenNameAttribute("SettingsButton")]
	public class SettingsButton : StyledButtonBase
	{
		public SettingsButton()
		{
			Name = "Settings";
			ThemeChanged();
			Localize();
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			com.TalnoNor.Trading.Theme theme = AppContext2.Instance.ThemeColors;
			NormalImage = theme.GetBitmap("b_toolbar.icons.17_24x24_icon_settings_default.png", false);
			CheckedImage = theme.GetBitmap("b_toolbar.icons.17_24x24_icon_settings_hover.png", false);
		}

		public override void Localize()
		{
			base.Localize();
			ImageName = Charting.Localization2.Translate("ribbon.enviroment.settings.descr");
		}
	}
}
