namespace Scalper
{
	/// <summary>
	/// What the scalper panel (App.Panels.ScalperPanel) reads and sets on the control: the instrument and
	/// account login restored from the settings (callBack's "symbol" and "account"), which the panel looks
	/// up once the caches are ready and then clears, whether that restore is done, auto-centering, the
	/// order line and the three impulse indicators of its menu.
	/// </summary>
	partial class ScalperControl
	{
		private LorbeVik.Cache.Instruments.InstrumentDescription symbol;

		public LorbeVik.Cache.Instruments.InstrumentDescription PendingInstrument
		{
			get { return symbol; }
			set { symbol = value; }
		}

		public string PendingAccountLogin
		{
			get { return acc; }
			set { acc = value; }
		}

		public bool IsInstrumentRestored { get; set; }

		public bool AutoCenter
		{
			get { return autoCenter; }
			set { autoCenter = value; }
		}

		public bool ShowOrdersLine
		{
			get { return m_showOrderLine; }
			set { m_showOrderLine = value; }
		}

		public ImpulseIndicator[] ImpulseIndicators
		{
			get { return impulseIndicators; }
		}

		/// <summary>This control draws the price ladder, not the column layout (ScalperElements' control), so the
		/// panel's menu button and ordering checks take their ladder branch.</summary>
		public bool IsColumnsMode
		{
			get { return false; }
		}

		private static readonly ScalperView ladderOnlyView = new ScalperView(ScalperViewMode.Ladder);

		/// <summary>The view shown: this control has only the ladder.</summary>
		public ScalperView CurrentView
		{
			get { return ladderOnlyView; }
		}

		/// <summary>The size-change figures of the ladder, which the panel's menu switches.</summary>
		public SizeChangesDisplay SizeChanges
		{
			get { return new SizeChangesDisplay(scalperRenderer); }
		}

		/// <summary>The settings' "property.AutocenterType": where autocentring keeps the market (centre, bid, ask).</summary>
		public AutocenterType AutocenterType
		{
			get { return autocenterType; }
			set { autocenterType = value; }
		}

		/// <summary>The stored SL, TP and trailing-stop values ("property.SL_VALUE", "property.TP_VALUE", "property.TR_ST_Value").</summary>
		public double StopLossValue
		{
			get { return stopLossValue; }
			set { stopLossValue = value; }
		}

		public double TakeProfitValue
		{
			get { return takeProfitValue; }
			set { takeProfitValue = value; }
		}

		public double TrialingStop
		{
			get { return trailingStopValue; }
			set { trailingStopValue = value; }
		}

		/// <summary>The other settings callBack restores: the product type, the position limit
		/// ("property.LimitPosition"), the cancel-after-close and cancel-before-open switches, the SL/TP
		/// offset modes and their percent values.</summary>
		internal com.TalnoNor.Trading.controls.element.Scalper.ScalperProductType ScalperProductType
		{
			get { return productType; }
			set { productType = value; }
		}

		public double ClosePositionVolume
		{
			get { return limitPosition; }
			set { limitPosition = value; }
		}

		public bool CancewelroTofterClosing
		{
			get { return cancewelroTofterClosePos; }
			set { cancewelroTofterClosePos = value; }
		}

		public bool CancelOrderBeforeOpening
		{
			get { return cancelOrdersBeforeOpenPos; }
			set { cancelOrdersBeforeOpenPos = value; }
		}

		public com.TalnoNor.Trading.util.OffsetModeView StopLossMode
		{
			get { return slOffsetMode; }
			set { slOffsetMode = value; }
		}

		public com.TalnoNor.Trading.util.OffsetModeView TakeProfitMode
		{
			get { return tpOffsetMode; }
			set { tpOffsetMode = value; }
		}

		public double StopLossValuePercent
		{
			get { return stopLossPercent; }
			set { stopLossPercent = value; }
		}

		public double TakeProfitValuePercent
		{
			get { return takeProfitPercent; }
			set { takeProfitPercent = value; }
		}
	}
}
