using System.Windows.Forms;

namespace Scalper
{
	/// <summary>
	/// A side panel of the ladder (the control strip, the details panel, the order panel): it follows the
	/// ladder's instrument and account, its texts and theme, and is refreshed on the ladder's timer.
	/// </summary>
	public class ScalperSidePanel : Panel
	{
		public Trading.Orders.IInstrument Instrument { get; set; }

		public com.TalnoNor.Trading.cache.Account Account { get; set; }

		public void SetInstrument(Trading.Orders.IInstrument instrument)
		{
			Instrument = instrument;
			Invalidate();
		}

		public void SetAccount(com.TalnoNor.Trading.cache.Account account)
		{
			Account = account;
			Invalidate();
		}

		/// <summary>The texts of the panel's controls in the current language.</summary>
		public void Localize()
		{
			foreach (Control control in Controls)
			{
				if (control is ILocalizable localizable)
					localizable.Localize();
			}
		}

		/// <summary>The panel takes the theme's colours and redraws.</summary>
		public void ThemeChanged()
		{
			BackColor = AppContext2.Instance.ThemeColors.Colors.Scalper_BackGroundColor;
			Invalidate();
		}
	}
}
