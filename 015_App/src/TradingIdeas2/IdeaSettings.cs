namespace TradingIdeas2
{
	/// <summary>
	/// The trading ideas' display settings. Unread ideas are drawn highlighted; no setting of this terminal turns
	/// the highlight off.
	/// </summary>
	internal static class IdeaSettings
	{
		public static bool IsUnreadHighlightDisabled()
		{
			return false;
		}
	}
}
