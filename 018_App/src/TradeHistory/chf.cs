/*
 * Holds helpers for trade history, news delivery and report setup: two comparers order log entries
 * and position snapshots by time, ExceptionLog gathers exceptions into one text block, and
 * InstrumentHistoryInfo describes what to load for one instrument. NewsSubscriptions keeps the
 * active routes learned from RegisterRoute and a per-route listener list keyed by RouteKey. The
 * first listener on a route sends a vendor subscribe, and removing the last one sends an
 * unsubscribe. PublishNews turns a message into a NewsItem and hands it to that route's listeners
 * and then to NewsReceived. AllowedReport parses the server's parameter text into
 * AllowedReportParam entries whose values become labelled combo items.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using App.Alerts;
using App.Messages2;
using Charting;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Connections;
using OrderTypes;
using TradeHistory;

namespace TradeHistory
{
	using TimestampedItem = OrderTypes.LogEntry;

	/// <summary>
	/// Sorts newest first: y is compared with x, so an entry at 10:05 sorts before one at 10:00.
	/// Both arguments must be LogEntry objects, or the cast throws.
	/// </summary>
	internal class ReverseTimeComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			return DateTime.Compare(((TimestampedItem)y).dateTime, ((TimestampedItem)x).dateTime);
		}
	}

	public class TickOrderComparer : IComparer, IComparer<PositionSnapshot>
	{
		/// <summary>
		/// The non-generic form compares ticks only, so snapshots with the same time compare as
		/// equal here.
		/// </summary>
		public int Compare(object x, object y)
		{
			return ((PositionSnapshot)x).Date.Ticks.CompareTo(((PositionSnapshot)y).Date.Ticks);
		}

		public int Compare(PositionSnapshot x, PositionSnapshot y)
		{
			int num = x.Date.Ticks.CompareTo(y.Date.Ticks);
			if (num == 0)
			{
				// Ties on time are broken by Profit in descending order. For example, at the same
				// tick a snapshot with profit 50 sorts before one with profit 20.
				num = y.Profit.CompareTo(x.Profit);
			}
			return num;
		}
	}

	public sealed class ExceptionLog
	{
		private List<Exception> exceptions;

		public ExceptionLog()
		{
			exceptions = new List<Exception>();
		}

		public void AddException(Exception ex)
		{
			exceptions.Add(ex);
		}

		public void ClearExceptions()
		{
			exceptions.Clear();
		}

		/// <summary>
		/// Each entry is stamped with Utils.ServerTime as read while this method runs, not the time
		/// the exception was added. With no exceptions the result is an empty string.
		/// </summary>
		public override string ToString()
		{
			string text = "";
			foreach (Exception ex in exceptions)
			{
				text += " ---------- ";
				text += string.Format("Time: {0} \t", Utils.ServerTime.ToString());
				text += string.Format("Message: {0} \t", ex.Message);
				text += string.Format("Source: {0} \t", ex.Source);
				text += string.Format("StackTrace: {0} \t", ex.StackTrace);
			}
			return text;
		}
	}
}

namespace com.TalnoNor.Trading
{
	[Serializable]
	public class InstrumentHistoryInfo
	{
		/// <summary>
		/// The instrument is left out of serialization, so it is null on a deserialized copy and
		/// only the name fields identify the instrument there.
		/// </summary>
		[NonSerialized]
		public IInstrument instrument;
		
		public string InstrumentName;
		
		public string InstrumentFullName;
		
		public DateTime From;

		public DateTime To;
		public bool LoadQuotes;
		public bool LoadTrades;
		public bool Load_Ticks;
		public bool Load_1M;
		public bool Load_1D;
	}
}

namespace TradeHistory
{
	public sealed class RouteKey
	{
		public readonly string routeName;

		public readonly int? routeId;

		public RouteKey(string route, int? routeId)
		{
			routeName = route;
			this.routeId = routeId;
		}

		/// <summary>
		/// Identity rests on routeName alone and routeId is ignored, so two keys for the same name
		/// with different ids hit the same listener list. A key whose routeName is null never
		/// equals anything through this method.
		/// </summary>
		public override bool Equals(object obj)
		{
			RouteKey other = obj as RouteKey;
			bool flag = AreEqual(other, null);
			return !flag && routeName != null && routeName.Equals(other.routeName);
		}

		public bool MatchesRoute(IInstrument obj)
		{
			return routeName != null && obj != null && routeName.Equals(obj.RouteName);
		}

		public override int GetHashCode()
		{
			return routeName?.GetHashCode() ?? 0;
		}

		/// <summary>
		/// Unlike Equals, this also reports two keys whose names are both null as equal, because it
		/// compares the names with ==.
		/// </summary>
		public static bool AreEqual(RouteKey n1, RouteKey n2)
		{
			bool flag = (object)n1 == (object)n2;
			bool result;
			if (flag)
			{
				result = true;
			}
			else
			{
				if ((object)n1 == null || (object)n2 == null)
				{
					result = false;
				}
				else
				{
					result = (n1.routeName == n2.routeName);
				}
			}
			return result;
		}

		public static bool AreNotEqual(RouteKey n1, RouteKey n2)
		{
			return !AreEqual(n1, n2);
		}
	}

	public partial class NewsSubscriptions : IDisposable
	{
		public const int AllRoutes = -1;

		/// <summary>
		/// Static, so read marks are shared by every NewsSubscriptions instance. Each list holds
		/// the ids of read news for one host and user key.
		/// </summary>
		private static readonly ConcurrentDictionary<string, List<string>> readNews = new ConcurrentDictionary<string, List<string>>();

		private DataCache2 dataCache;

		private readonly Dictionary<RouteKey, List<INewsListener>> listeners = new Dictionary<RouteKey, List<INewsListener>>();

		/// <summary>
		/// Maps route id to route name for active routes only; RegisterRoute fills it.
		/// </summary>
		private readonly ConcurrentDictionary<int, string> routes = new ConcurrentDictionary<int, string>();

		public event Action<NewsItem> NewsReceived;

		/// <summary>
		/// Returns a copy, so callers can iterate it while routes keep changing.
		/// </summary>
		public Dictionary<int, string> RouteNames
		{
			get
			{
				return new Dictionary<int, string>(routes);
			}
		}

		internal NewsSubscriptions(DataCache2 dc)
		{
			dataCache = dc;
		}

		/// <summary>
		/// Only routes already registered get a subscription, so routes registered later are not
		/// picked up for this listener. The id comes from the route cache and is null when the
		/// cache has no route of that name.
		/// </summary>
		public void SubscribeAll(INewsListener listener)
		{
			foreach (string text in routes.Values)
			{
				int? routeId = GetRouteId(text);
				RouteKey item = new RouteKey(text, routeId);
				Subscribe(listener, item);
			}
		}

		public void UnsubscribeAll(INewsListener listener)
		{
			foreach (string text in routes.Values)
			{
				RouteKey item = new RouteKey(text, GetRouteId(text));
				Unsubscribe(listener, item);
			}
		}

		/// <summary>
		/// The vendor is asked to subscribe only when the first listener for a route appears. The
		/// listener list itself is changed under the same lock.
		/// </summary>
		private void Subscribe(INewsListener listener, RouteKey item)
		{
			List<INewsListener> list;
			lock (listeners)
			{
				if (!listeners.TryGetValue(item, out list))
				{
					listeners[item] = (list = new List<INewsListener>());
					SendSubscription(item, true);
				}
				if (!list.Contains(listener))
				{
					list.Add(listener);
				}
			}
		}

		/// <summary>
		/// Removing a listener from an unknown route does nothing. When the last listener goes, the
		/// key is dropped and an unsubscribe is sent.
		/// </summary>
		private void Unsubscribe(INewsListener listener, RouteKey item)
		{
			lock (listeners)
			{
				bool flag = !listeners.TryGetValue(item, out List<INewsListener> list);
				if (!flag)
				{
					list.Remove(listener);
					if (list.Count == 0)
					{
						listeners.Remove(item);
						SendSubscription(item, false);
					}
				}
			}
		}

		/// <summary>
		/// Vendor send failures are logged and swallowed, so the listener lists change even when
		/// the request did not go out.
		/// </summary>
		private void SendSubscription(RouteKey item, bool isSubscribe)
		{
			try
			{
				dataCache.SendToVendor(new SubscriptionRequest((isSubscribe ? SubscriptionAction.Subscribe : SubscriptionAction.Unsubscribe), item.routeId));
			}
			catch (Exception e)
			{
				Utils.LogException(e);
			}
		}

		/// <summary>
		/// Inactive routes, and routes whose IsActive is null, are ignored. If an id is registered
		/// again, the first name stays.
		/// </summary>
		public void RegisterRoute(RouteMessage route)
		{
			bool? enabled = route.IsActive;
			if (enabled.GetValueOrDefault())
			{
				if (!routes.ContainsKey(route.RouteId))
				{
					routes[route.RouteId] = route.RouteName;
				}
			}
		}

		public void PublishNews(NewsMessage nMess)
		{
			NewsItem news = new NewsItem(nMess, dataCache);
			// An empty title is filled from news.Id before ansg reads the message.
			if (nMess.title == null || nMess.title == "")
			{
				nMess.title = news.Id;
			}
			news.Apply(nMess);
			NotifyNews(news);
		}

		/// <summary>
		/// Nothing is delivered until the data cache is ready. The key is rebuilt from the route
		/// name found by news.RouteId, and an unknown id gives an empty name.
		/// </summary>
		protected void NotifyNews(NewsItem news)
		{
			bool isReady = dataCache.IsReady;
			if (isReady)
			{
				RouteKey item = new RouteKey(GetRouteName(news.RouteId), news.RouteId);
				lock (listeners)
				{
					if (!listeners.TryGetValue(item, out List<INewsListener> list))
					{
						// When the route has no listener list, this returns before NewsReceived is
						// raised, so event handlers only see news for routes that have listeners.
						return;
					}
					for (int i = 0; i < list.Count; i++)
					{
						list[i].OnAddNews(news);
					}
				}
				Action<NewsItem> action = NewsReceived;
				action?.Invoke(news);
			}
		}

		public static void MarkRead(NewsItem news)
		{
			string key = GetReadNewsKey();
			// The key joins the first connection's host name and user name with a dash, so read
			// marks are kept apart per server and login.
			List<string> list = readNews.GetOrAdd(key, new List<string>());
			if (!list.Contains(news.Id))
			{
				list.Add(news.Id);
			}
		}

		public static bool IsRead(NewsItem news)
		{
			string key = GetReadNewsKey();
			return readNews.TryGetValue(key, out List<string> list) && list.Contains(news.Id);
		}

		private static string GetReadNewsKey()
		{
			return TradeApplication.Instance.FirstConnection.HostName + "-" + TradeApplication.Instance.FirstConnection.UserName;
		}

		/// <summary>
		/// Passing AllRoutes (-1) queries every registered route in turn; any other value queries
		/// that one id. With no vendor stream or no routes, the result is an empty list.
		/// </summary>
		public List<NewsItem> LoadHistory(DateTime startTime, DateTime endTime, int routeId, int maxCountPerRoute, CancellationToken token)
		{
			bool flag = dataCache.VendorStream == null;
			List<NewsItem> result;
			if (flag)
			{
				result = new List<NewsItem>();
			}
			else
			{
				List<int> list;
				if (routeId == AllRoutes)
				{
					list = new List<int>(routes.Keys);
				}
				else
				{
					list = new List<int>
					{
						routeId
					};
				}
				if (list.Count == 0)
				{
					result = new List<NewsItem>();
				}
				else
				{
					List<NewsItem> list2 = new List<NewsItem>();
					foreach (int num in list)
					{
						bool isCancellationRequested = token.IsCancellationRequested;
						if (isCancellationRequested)
						{
							// Cancellation throws away the items already gathered and returns an
							// empty list rather than a partial one.
							return new List<NewsItem>();
						}
						ScheduleRequest request = new ScheduleRequest();
						request.StartDate = TradeApplication.Instance.Session.ToUtcTime(startTime, dataCache, false);
						request.EndDate = TradeApplication.Instance.Session.ToUtcTime(endTime, dataCache, false);
						// The per-route maximum goes into Priority and the route id into Count.
						// Slots is read after the send returns, so each request's results come
						// back on that request object.
						request.Priority = maxCountPerRoute;
						request.Count = new int?(num);
						dataCache.VendorStream?.SendMessageToVendor(request);
						List<NewsItem> slots = request.Slots;
						for (int j = 0; j < slots.Count; j++)
						{
							bool isCancellationRequested2 = token.IsCancellationRequested;
							if (isCancellationRequested2)
							{
								return new List<NewsItem>();
							}
							NewsItem item = slots[j];
							if (item != null)
							{
								// Each returned item is attached to this data cache; null entries
								// are kept in the result as they are.
								item.DataCache = dataCache;
							}
						}
						list2.AddRange(slots);
					}
					result = list2;
				}
			}
			return result;
		}

		private int? GetRouteId(string routename)
		{
			Route route = dataCache?.RouteCache.FindRouteByName(routename);
			bool flag = route == null;
			int? result;
			if (flag)
			{
				result = default(int?);
			}
			else
			{
				result = new int?(route.RouteId);
			}
			return result;
		}

		private string GetRouteName(int? routeId)
		{
			bool flag = !routeId.HasValue;
			string result;
			if (flag)
			{
				result = string.Empty;
			}
			else
			{
				Route route = dataCache?.RouteCache.FindRouteById(routeId.Value);
				result = ((route != null) ? route.Name : null);
				if (result == null)
				{
					result = string.Empty;
				}
			}
			return result;
		}

		/// <summary>
		/// Listeners are cleared under the lock and the vendor is asked to unsubscribe each route.
		/// </summary>
		public void ClearAll()
		{
			lock (listeners)
			{
				foreach (RouteKey key in listeners.Keys)
				{
					SendSubscription(key, false);
				}
				listeners.Clear();
			}
			routes.Clear();
		}

		public void Dispose()
		{
			// ClearAll must run before dataCache is set to null, because sending the unsubscribes
			// goes through the cache.
			ClearAll();
			dataCache = null;
		}
	}
}

namespace com.TalnoNor.Trading
{
	[Serializable]
	public class AllowedReport : DataCacheBusinessObject, IComparable
	{
		public const string SMART_LOADING_MAX_PERIOD_LENTH_NAME = "SmartLoadingMaxPeriodLenth";

		private string FKey;

		private int FId;

		private long smartLoadingMaxPeriodLenth = 0L;

		private bool FExternalType = true;

		public List<AllowedReportParam> ReportParams;

		public string Key
		{
			get
			{
				return FKey;
			}
		}

		/// <summary>
		/// Strips the marker from the key. For example, "_REPORTKEY_Balance" becomes "Balance". The
		/// technical marker is only removed when the plain marker is absent, and a null or empty
		/// key gives "".
		/// </summary>
		public string KeyForServer
		{
			get
			{
				bool flag = string.IsNullOrEmpty(FKey);
				string result;
				if (flag)
				{
					result = "";
				}
				else
				{
					if (FKey.Contains("_REPORTKEY_"))
					{
						result = FKey.Replace("_REPORTKEY_", "");
					}
					else
					{
						result = FKey.Replace("_TECHNICALREPORTKEY_", "");
					}
				}
				return result;
			}
		}

		public int Id
		{
			get
			{
				return FId;
			}
		}

		public bool ExternalType
		{
			get
			{
				return FExternalType;
			}
			set
			{
				FExternalType = value;
			}
		}

		public long SmartLoadingMaxPeriodLenth
		{
			get
			{
				return smartLoadingMaxPeriodLenth;
			}
		}

		public AllowedReport(string key, int id, DataCache2 dataCache) : base(dataCache)
		{
			FKey = key;
			FId = id;
			ReportParams = new List<AllowedReportParam>();
		}

		/// <summary>
		/// Tries the "AdditionalProperty." translation first. If the translator hands the same key
		/// back, meaning nothing was found, it translates the bare key instead.
		/// </summary>
		public override string ToString()
		{
			string text = FKey.Replace("_REPORTKEY_", "");
			string text2 = Localization2.Translate("AdditionalProperty." + text);
			bool flag = text2 != "AdditionalProperty." + text;
			string result;
			if (flag)
			{
				result = text2;
			}
			else
			{
				result = Localization2.Translate(text);
			}
			return result;
		}

		/// <summary>
		/// Each ParamValue is a comma list of id:label pairs. For example, "1:Open,2:Closed" adds
		/// Open with value 1 and Closed with value 2. Pairs that do not split into two non-empty
		/// parts are skipped.
		/// </summary>
		public void Initialize(List<ReportParam> parameters)
		{
			foreach (ReportParam reportParam in parameters)
			{
				AllowedReportParam allowedReportParam = new AllowedReportParam(reportParam.ParamName, reportParam.ParamType);
				if (!string.IsNullOrEmpty(reportParam.ParamValue))
				{
					string[] array = reportParam.ParamValue.Split(new char[]
					{
						','
					});
					foreach (string text in array)
					{
						if (!string.IsNullOrEmpty(text))
						{
							string[] array3 = text.Split(new char[]
							{
								':'
							});
							if (array3.Length == 2 && !string.IsNullOrEmpty(array3[0]) && !string.IsNullOrEmpty(array3[1]))
							{
								string text2 = array3[1];
								int num = int.Parse(array3[0]);
								allowedReportParam.AddValue(text2, num);
							}
						}
					}
				}
				ReportParams.Add(allowedReportParam);
			}
		}

		public int CompareTo(object obj)
		{
			AllowedReport allowedReport = (AllowedReport)obj;
			// Orders by id through subtraction, and obj must be an AllowedReport or the cast
			// throws.
			return FId - allowedReport.FId;
		}

		/// <summary>
		/// Input such as "[Name=3(1:A,2:B)]" splits on commas into "[Name=3(1:A" and "2:B)]". The
		/// first piece gives the name "Name", the type 3 and the value A=1, and the inner loop
		/// reads on until a piece holding ")" closes the list. Then i jumps to that piece. An entry
		/// without "(", such as "Name=5", gives a parameter with no values.
		/// </summary>
		public void ParseParams(string param)
		{
			bool flag = string.IsNullOrEmpty(param) || param == " ";
			if (!flag)
			{
				// The list is replaced only for non-blank input. If parsing throws, the error is
				// logged and the parameters parsed before the failure are kept.
				ReportParams = new List<AllowedReportParam>();
				try
				{
					string[] array = param.Split(new char[]
					{
						','
					}, StringSplitOptions.RemoveEmptyEntries);
					for (int i = 0; i < array.Length; i++)
					{
						string text = array[i].Trim(new char[]
						{
							'[',
							']',
							' '
						});
						if (text.Contains("SmartLoadingMaxPeriodLenth"))
						{
							string[] array2 = text.Split(new char[]
							{
								'='
							});
							smartLoadingMaxPeriodLenth = (long)Math.Round(Utils.ParseNumber(array2[1]));
						}
						else
						{
							bool flag3 = !text.Contains("(");
							if (!flag3)
							{
								string paramName = text.Substring(0, text.LastIndexOf('='));
								int paramType = int.Parse(text.Substring(text.LastIndexOf('=') + 1, text.IndexOf('(') - 1 - text.LastIndexOf('=')));
								AllowedReportParam allowedReportParam = new AllowedReportParam(paramName, (AllowedReportParamType)paramType);
								string text2 = text.Substring(text.LastIndexOf('(') + 1);
								int value = int.Parse(text2.Substring(0, text2.IndexOf(':')));
								string text3 = text2.Substring(text2.IndexOf(':') + 1);
								bool flag9 = text3.Contains(")");
								allowedReportParam.AddValue(text3.Replace(")", ""), value);
								// If no closing ")" is found, num stays at array.Length, so every
								// remaining piece is treated as a value of this parameter.
								int num = flag9 ? i : array.Length;
								for (int j = i + 1; !flag9 && j < array.Length; j++)
								{
									text2 = array[j].Trim(new char[]
									{
										'[',
										']'
									});
									int value2 = int.Parse(text2.Substring(0, text2.IndexOf(':')));
									text3 = text2.Substring(text2.IndexOf(':') + 1);
									bool flag4 = false;
									if (text3.Contains(")"))
									{
										text3 = text3.Replace(")", "");
										num = j;
										flag4 = true;
									}
									allowedReportParam.AddValue(text3, value2);
									if (flag4)
									{
										break;
									}
								}
								i = num;
								ReportParams.Add(allowedReportParam);
							}
							else
							{
								ReportParams.Add(new AllowedReportParam(text.Substring(0, text.LastIndexOf('=')), (AllowedReportParamType)int.Parse(text.Substring(text.LastIndexOf('=') + 1))));
							}
						}
					}
				}
				catch (Exception ex)
				{
					Utils.LogException(ex, "AllowedReport::ParseParams");
				}
				// The first account or user lookup parameter is moved to the front, and the others
				// keep their order.
				AllowedReportParam allowedReportParam2 = null;
				for (int k = 0; k < ReportParams.Count; k++)
				{
					if (ReportParams[k].ParamType == AllowedReportParamType.AccountLookup || ReportParams[k].ParamType == AllowedReportParamType.UsersLookup || ReportParams[k].ParamType == AllowedReportParamType.AccountLookupOnlyOneSelect)
					{
						allowedReportParam2 = ReportParams[k];
						break;
					}
				}
				if (allowedReportParam2 != null)
				{
					ReportParams.Remove(allowedReportParam2);
					ReportParams.Insert(0, allowedReportParam2);
				}
			}
		}

		/// <summary>
		/// Finds the first "value='" after the first occurrence of paramName and returns the text
		/// up to the next quote. For example, "acc value='42'" with "acc" gives "42". A missing
		/// name, a missing marker, a missing closing quote or an empty value all give "".
		/// </summary>
		public static string GetParameterValue(string parameters, string paramName)
		{
			int num = parameters.IndexOf(paramName);
			bool flag = num < 0;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				string text = "value='";
				num = parameters.IndexOf(text, num);
				if (num < 0)
				{
					result = "";
				}
				else
				{
					num += text.Length;
					int num2 = parameters.IndexOf("'", num);
					if (num2 < 0 || num2 - num == 0)
					{
						result = "";
					}
					else
					{
						result = parameters.Substring(num, num2 - num);
					}
				}
			}
			return result;
		}
	}

	[Serializable]
	public class AllowedReportParam
	{
		public readonly AllowedReportParamType ParamType;

		public readonly string Name;

		private List<Utils.ComboItem> listValues;

		public List<Utils.ComboItem> ListValues
		{
			get
			{
				return listValues;
			}
		}

		public AllowedReportParam(string name, AllowedReportParamType type)
		{
			Name = name;
			ParamType = type;
			listValues = new List<Utils.ComboItem>();
		}

		/// <summary>
		/// The label is translated before it is stored, and the value is kept as given.
		/// </summary>
		public void AddValue(string text, object value)
		{
			Utils.ComboItem item = new Utils.ComboItem(Localization2.TranslateProperty(text), value);
			listValues.Add(item);
		}
	}
}
