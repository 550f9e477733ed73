using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using LorbeVik.Cache.Instruments;

namespace App.Panels
{
	/// <summary>
	/// The scalper panels' shared parts: the top strip (xfr) with the symbol and account lookups and the right-hand
	/// autocenter and mouse-trading buttons, the scalper control the derived panel puts below it, the autocenter menu
	/// item, the account login and the instrument a saved layout asks for until they are applied, and the flag set
	/// while the panel populates. The ladder view names the scalper control ViewPanelContent, the autocenter item
	/// autoCenterPopup, the strip advancedToolStripPanel and its lookups symbolSelector / accountSelector.
	/// </summary>
	internal abstract partial class ScalperPanelBase
	{
		private Positions.ButtonPanel xfr;
		protected Positions.ButtonPanel advancedToolStripPanel => xfr;

		private AccountLookup.AdvancedSymbolLookup xfs;
		private AccountLookup.AccountLookup2 xft;
		// The ladder view hooks its order entry to the strip's lookups under these names.
		protected AccountLookup.AdvancedSymbolLookup symbolSelector => xfs;
		protected AccountLookup.AccountLookup2 accountSelector => xft;

		protected Scalper.ScalperControlBase ViewPanelContent;

		private AdvancedButton xfw;
		private AdvancedButton xfx;

		protected ToolStripMenuItem autoCenterPopup;

		private string xfu;
		private InstrumentDescription xfv;
		private bool zcb;
	}
}
