using System.Collections.Generic;

namespace Scalper
{
	/// <summary>
	/// The parts of the ladder's layout the pieces name besides those ScalperControl.State holds: the side
	/// panel of the other layouts (control strip: not created in this layout, the pieces skip it when null), the order panel and order buttons that follow the traded instrument and account, the
	/// trader buttons strip over the ladder's foot, the strategy order settings (strategy mode is never switched
	/// on here), the per-instrument lists the instrument switch clears, and the painters and flags the pieces
	/// reach under other names.
	/// </summary>
	partial class ScalperControl
	{
		private ScalperSidePanel controlPanel;
		// The instrument and account the order panel works on (the Instrument and TradingAccount setters keep them in step).
		private readonly ScalperSidePanel orderPanel = new ScalperSidePanel();
		// The order and quick-order buttons of the other layouts: none in this one.
		private readonly ScalperOrderButton[] orderButtons = new ScalperOrderButton[0];
		private readonly ScalperOrderButton[] quickButtons = new ScalperOrderButton[0];
		// The trader buttons strip laid out at the ladder's foot (buttonsRect); the click handler asks it first
		// as the toolbar.
		private readonly ScalperOverlayPanel overlayPanel = new ScalperOverlayPanel();
		private StrategyOrderPanel strategyPanel;

		// What belongs to the traded instrument and is dropped when it changes: the prices marked on the ladder,
		// the ids of the orders waiting out the cooldown, the selected price levels.
		private readonly List<double> orderMarkers = new List<double>();
		private readonly List<string> cooldownOrders = new List<string>();
		private readonly HashSet<double> selectedLevels = new HashSet<double>();
		// The working orders drawn as lines, per side (showBuyLines / showSellLines); the renderer's name of the
		// ladder's order lines is DraggingOrder.
		private List<DraggingOrder> buyOrderLines;
		private List<DraggingOrder> sellOrderLines;

		// The entry order types whose position the ladder lets the user protect with a stop-loss or take-profit
		// (limit 10030, market 10031, stop-limit 10033 and 10077: the types the ladder itself places).
		private readonly HashSet<int> allowedOrderTypes = new HashSet<int> { 10030, 10031, 10033, 10077 };

		// The instrument switch asks the ladder to be rebuilt (priceLadder.NeedsRebuild = needsRebuild, which the
		// quote piece (.5) acts on); StopScalper sets the stopped state in the level settings (= scalperStopped).
		private ScalperControl priceLadder => this;
		private ScalperControl scalperLevelSettings => this;
		private bool NeedsRebuild { get { return needsRebuild; } set { needsRebuild = value; } }
		// The position whose SL/TP line is moved in the advanced mode: none in this layout (the cursor check
		// that reads it is skipped while it is null).
		private OrderTypes.PositionBase m_advancedMovementInfo;
		// The close column of the side panel's order grid (BuildPanel makes it read-only, right-aligned).
		private readonly LadderColumn TmpCloseColumn = new LadderColumn();
		// The expiry the side panel's order request carries (RefreshFromOrder keeps it while the expiry label shows).
		private System.DateTime ExpireDate;
	}
}
