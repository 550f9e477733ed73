namespace Localization
{
	/// <summary>
	/// The texts the program keeps ready-made in the current language, loaded again when it changes.
	/// </summary>
	public partial class Localizer
	{
		static partial void OnLanguageChanged()
		{
			OrderTypes.PositionBase.InitializeLabels();
			OrderTypes.OrderStatusMapper.LoadAdditionalPropertyLabels();
			TradeHistory.TradeAccessResult.LoadReasonMessages();
			Trading.Orders.InstrumentQuoteState3.LoadNotAvailableText();
		}
	}
}
