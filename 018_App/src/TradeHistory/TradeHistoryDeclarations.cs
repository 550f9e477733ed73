/*
 * Declares shared delegates, enums and interfaces for the trade-history code: quote and
 * subscription callbacks from a QuoteController, symbol lookup, a generic file store, a contact
 * profile, a news listener, and the kinds of a trade permission check.
 */
using System;
using System.Collections.Generic;
using App.Alerts;
using App.Messages;
using Charting;
using Connections;
using OrderTypes;
using LorbeVik.Cache.Instruments;

namespace TradeHistory
{
	/// <summary>
	/// A new field defaults to Stopped (0).
	/// </summary>
	/// <summary>
	/// The context an instrument is built in: the default one (None), or for one route only.
	/// </summary>
	public enum ServiceState
	{
		Stopped = 0,
		Started = 1,
		/// <summary>
		/// Aliases reuse the two values, so 0 reads as Stopped, None and ay_DEFAULT alike, and 1 as
		/// Started and ay_FOR_THIS_ROUTE.
		/// </summary>
		None = Stopped,
		ay_DEFAULT = Stopped,
		ay_FOR_THIS_ROUTE = Started
	}

	public delegate void SubscribeVendorHandler(QuoteController sender, SubscriptionList subscribeVendorMessage);

	public delegate void QuoteReceivedHandler(QuoteController sender, com.TalnoNor.Trading.message.QuoteMessage quoteMessage);

	public delegate void QuoteListenersHandler(IQuoteListener[] listeners, com.TalnoNor.Trading.message.QuoteMessage quote);

	/// <summary>
	/// Maps a name to a ConnectionEndpoint.
	/// </summary>
	public delegate ConnectionEndpoint SymbolResolver(string name);

	public delegate void FavoritesHandler(ClientSettings SessionSettings, List<InstrumentDescription> favoriteSymbols);

	public delegate void NamesHandler(TradingDataManager sender, string[] names);

	/// <summary>
	/// Returns an array of matches for one symbol string.
	/// </summary>
	public interface ISymbolFinder
	{
		SymbolInfo[] FindSymbols(string symbol);
	}

	public enum StatusCode
	{
		Value0 = 0,
		Value1 = 1,
		Value2 = 2,
		Value3 = 3,
		Value4 = 4,
		Value5 = 5,
		Value6 = 6,
		Value7 = 7,
		Value8 = 8,
		Value9 = 9,
		/// <summary>
		/// The trading action a permission check was made for (TradeAllowance.LastCheckKind), in
		/// the order TradeAllowance checks them.
		/// </summary>
		NewOrder = Value0,
		/// <summary>
		/// Each alias takes one positional value, from 0 for NewOrder up to 9 for CancelOrder, and
		/// no two aliases share a value.
		/// </summary>
		InstrumentAccess = Value1,
		ClosePosition = Value2,
		PositionModify = Value3,
		SlTpPosition = Value4,
		ModifyOrder = Value5,
		OrderSlTp = Value6,
		ExecuteAtMarket = Value7,
		Session = Value8,
		CancelOrder = Value9
	}

	/// <summary>
	/// WriteFile's filePath defaults to null and it reports its result as a bool; CopyFile's
	/// overwrite flag has no default.
	/// </summary>
	public interface IFileStore<T>
	{
		bool FileExists(string path);
		T ReadFile(string filePath);
		bool WriteFile(T file, string filePath = null);
		void CopyFile(string fileSource, string fileDest, bool overwrite);
	}

	public delegate void CacheHandler(DataCache2 cache);

	public delegate void InstrumentHistoryHandler(com.TalnoNor.Trading.InstrumentHistoryInfo info, com.TalnoNor.Trading.message.InstrumentMessage im);

	public interface IContactProfile
	{
		string ContactName { get; }
		string ContactPsevdonim { get; }
		string ContactStatus { get; }
		int AuthStatus { get; }
		/// <summary>
		/// Photos and their hashes come in pairs: ContactPhoto and CurrentPhotoHash are settable,
		/// while BasePhoto and ContactPhotoHash are read-only.
		/// </summary>
		System.Drawing.Image ContactPhoto { get; set; }
		System.Drawing.Image BasePhoto { get; }
		string ContactPhotoHash { get; }
		string CurrentPhotoHash { get; set; }
		string PhotoPath { get; }
		bool SeeMessages();
		int HaveUnreadMessages { get; set; }
		string FirstName { get; }
		string LastName { get; }
		string Country { get; }
		string Email { get; }
		string City { get; }
		string Address { get; }
		string Phone { get; }
		DateTime Birthday { get; }
		int Gender { get; }
		string Website { get; }
		string AboutMe { get; }
		bool IsLoadingPhoto { get; set; }
		bool IsMyFollower { get; }
		double ContactRating { get; }
		bool ShowGeneralInfo { get; }
		bool ShowPerfomance { get; }
		bool ShowInSearch { get; }
		bool ShowContacts { get; }
		DateTime RegistrationDate { get; }
		DateTime LastLoginDate { get; }
		double PerfomanceValue { get; }
	}

	public interface INewsListener
	{
		void OnAddNews(NewsItem news);
	}

	public enum PositionSearchMode
	{
		/// <summary>
		/// ByTradableId shares 0 with ByInstrument, so the two can't be told apart by value;
		/// IOrderBook.GetOrdersFor defaults to ByAccount (1).
		/// </summary>
		ByInstrument = 0,
		ByAccount = 1,
		/// <summary>
		/// The exact instrument: its tradable id must match too.
		/// </summary>
		ByTradableId = ByInstrument
	}

	public enum OrderKind
	{
		Normal = 0,
		Extended = 1,
		Final = 2
	}

	/// <summary>
	/// ConditionCheck and StateMatcher are predicates, the second taking an untyped state object.
	/// </summary>
	public delegate bool ConditionCheck();

	public delegate void SignalHandler(SygnalProvider sygnal);

	public delegate bool StateMatcher(object state);

	public delegate void ModeHandler(ModuleMode mode, string fileName, string moduleName);
}
