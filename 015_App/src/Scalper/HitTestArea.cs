namespace Scalper
{
	/// <summary>
	/// The part of the scalper's ladder a mouse point falls on (ScalperControl.HitTest): the price and
	/// order columns, the quantity presets and SL/TP cells of the info panel, the buttons, the bars
	/// and strips around the ladder. Mouse down, click, move and the painting of the error bubbles
	/// decide by it what the point does.
	/// </summary>
	public enum HitTestArea
	{
		None = 0,
		Header,
		Footer,
		PriceScale,
		Line,
		InformationBar,
		OrderMigration,
		AskColumn,
		BidColumn,
		AskArea,
		BidArea,
		OrderArea,
		Quantity1,
		Quantity2,
		Quantity3,
		Preset1Button,
		Preset2Button,
		Preset3Button,
		StopLossButton,
		TakeProfitButton,
		SLBarLeft,
		TPBarLeft,
		BuyButton,
		SellButton,
		FirstButton,
		SecondButton,
		ThirdButton,
		CancelButton,
		ModifyButton,
		ReverseButton,
		ProfitLossLevel,
		VolumeProfile,
		OverlayControl,
	}
}
