using com.TalnoNor.Trading.cache;
using Charting;

/// <summary>
/// The functions and features the server allows the logged-in user, as the panels ask for them
/// without an instance (FeatureFlags.HasFunction(...) ...): the current
/// UserSession's answers.
/// </summary>
public class FeatureFlags
{
	protected FeatureFlags()
	{
	}

	public static bool IsFunctionAllowed(string name) { return UserSession.Current.IsFunctionAllowed(name); }
	public static bool IsFunctionAllowed(string name, Account account) { return UserSession.Current.IsFunctionAllowed(name, account); }

	public static bool IsConnected { get { return UserSession.Current.IsConnected; } }
	public static bool IsSingleAccount { get { return UserSession.Current.IsSingleAccount; } }

	public static TradeHistory.DataCache2 DCache { get { return UserSession.Current.DCache; } }
	public static TradeHistory.DataCache2 GetDataCache() { return UserSession.Current.DCache; }

	public static global::TradeHistory.SessionSettings CurrentSessionSettings { get { return Charting.AppContext.Instance.GetSettings(); } }
}
