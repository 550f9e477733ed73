/*
 * Logs a client into a cluster of trading servers and then acts as one session that routes work to
 * per-node streams. Connect tries each listed login address with a short-lived processor, handling
 * two-factor prompts, until one returns tokens and a node list. ProcessServerList then opens one
 * MessageProcessor2 per non-historical node in parallel and records them in streamRegistry.
 * Outgoing orders, subscriptions and requests are sent to a stream chosen by account cluster node,
 * quote route id or message type, and primaryProcessor takes whatever is left. Incoming stream
 * messages are filtered, tagged and passed to the single listener, while a 10-second timer
 * refreshes the access token.
 */
using AdditionalProperties;
using App.Messaging;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons.connection;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Core;
using Extensions;
using FieldModel;
using Gateway;
using HistoryData;
using InstrumentModels;
using MarginCalculation;
using Messages2;
using Messages3;
using Notifications;
using ReferenceModels;
using SessionMessages;
using Synchronization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LorbeVik.Connection;
using TalnoNor.Messages;
using Verification;

namespace ClusterConnection
{
	internal class ClusterMsgProcessor : IMsgProcessor, IQuoteMsgProcessor, VendorSession, IDisposable, IOrderMsgProcessor, IHistoricalMsgProcessor
	{
		/// <summary>
		/// Null unless the caption setting parses as an integer, in which case getConnectResult
		/// uses it in place of the 15000 ms default.
		/// </summary>
		private static int? firstConnectTimeoutMs;

		/// <summary>
		/// Takes orders, reports, margin requests and other messages that resolve to no other
		/// stream; after a login it is the last Trade node in sort order.
		/// </summary>
		private MessageProcessor2 primaryProcessor;

		private VendorConnection owner;

		/// <summary>
		/// Copied from the login result; when set, non-Trade streams and history connections are
		/// opened without SSL.
		/// </summary>
		private bool isFallbackMode;

		/// <summary>
		/// Result of the last successful login: Owner holds the tokens, Topics the node list,
		/// Symbol the login address, IsActive its SSL flag, Tags the full address list and
		/// HasSymbol whether addresses need digest encoding.
		/// </summary>
		private SubscriptionState workingServers;

		/// <summary>
		/// Login address, its SSL flag and the user id from the first-connect result, used later by
		/// processChangePassword to send a sessionless request.
		/// </summary>
		private SubscriptionInfo passwordChangeContext;

		/// <summary>
		/// Guards the isConnected check-and-set in BasicConnection_ConnectionInit so OnConnect is
		/// raised only once per session.
		/// </summary>
		private SyncObject syncRoot;

		/// <summary>
		/// Set by Connect and copied by CreateClusterConnectInfo for every per-node, history and
		/// first-connect connection, so Connect must run before any of those.
		/// </summary>
		private ConnectionSettings connectionParameters;

		/// <summary>
		/// Set only by a Trade stream's ConnectionInit and cleared by DisconnectStreams;
		/// ProcessServerList reads it after the parallel connects finish.
		/// </summary>
		private bool isConnected;

		private StreamRegistry streamRegistry;

		/// <summary>
		/// At most one listener is held; AddListener replaces any earlier one and ForwardMessage
		/// drops messages while it is null.
		/// </summary>
		private IProcessing listener;

		private Timer keepAliveTimer;

		internal string SessionToken => workingServers?.Owner?.AccessToken;

		static ClusterMsgProcessor()
		{
			LoadFirstConnectTimeout();
		}

		internal ClusterMsgProcessor(VendorConnection parent)
		{
			// The timer starts at the end of construction, but RefreshToken returns at once until
			// a session is connected, so early ticks do nothing.
			syncRoot = new SyncObject();
			owner = parent;
			primaryProcessor = CreateDataStreamConnection("Cluster", ServerConnectionMode.Trade);
			streamRegistry = new StreamRegistry();
			StartKeepAliveTimer();
		}

		/// <summary>
		/// Every processor made here has its events wired to this instance; ReleaseConnection must
		/// be called with the same processor to unhook them before disposing.
		/// </summary>
		private MessageProcessor2 CreateDataStreamConnection(string name, ServerConnectionMode mode)
		{
			MessageProcessor2 connection = new MessageProcessor2(name, mode, owner);
			connection.ConnectAddressProc += BasicConnection_ConnectAddressProc;
			connection.OnMessageSndRcv += BasicConnection_OnMessageSndRcv;
			connection.VendorMessage += BasicConnection_VendorMessage;
			connection.OnConnect += BasicConnection_OnConnect;
			connection.OnDisconnect += BasicConnection_OnDisconnect;
			connection.ConnectionInit = (Action<MessageProcessor2>)Delegate.Combine(connection.ConnectionInit, new Action<MessageProcessor2>(BasicConnection_ConnectionInit));
			return connection;
		}

		private void ReleaseConnection(MessageProcessor2 proc)
		{
			proc.ConnectAddressProc -= BasicConnection_ConnectAddressProc;
			proc.OnMessageSndRcv -= BasicConnection_OnMessageSndRcv;
			proc.VendorMessage -= BasicConnection_VendorMessage;
			proc.OnConnect -= BasicConnection_OnConnect;
			proc.OnDisconnect -= BasicConnection_OnDisconnect;
			proc.ConnectionInit = (Action<MessageProcessor2>)Delegate.Remove(proc.ConnectionInit, new Action<MessageProcessor2>(BasicConnection_ConnectionInit));
			proc.Dispose();
		}

		/// <summary>
		/// Connects once to a single login address on a temporary processor to obtain tokens,
		/// servers and verification state, then releases the processor on both the success and the
		/// exception path.
		/// </summary>
		private ConnectionHandler getConnectResult(string address, string addiditionalVerificationPassword, VerificationSettings additionlVerificationInfo)
		{
			// An empty address yields a failed handler rather than an exception, so Connect can
			// move on.
			if (string.IsNullOrEmpty(address))
			{
				return new ConnectionHandler(false);
			}
			ConnectionParameters clusterConnectInfo = CreateClusterConnectInfo(address);
			clusterConnectInfo.Timeout = firstConnectTimeoutMs.HasValue ? firstConnectTimeoutMs.Value : 15000;
			clusterConnectInfo.Password = addiditionalVerificationPassword;
			clusterConnectInfo.VerificationInfo = additionlVerificationInfo;
			// Sends any token left from the previous session; Reconnect clears workingServers
			// first when that token has expired.
			clusterConnectInfo.AccessToken = workingServers?.Owner?.AccessToken;
			MessageProcessor2 connection = CreateDataStreamConnection("FirstConnectProccessor", ServerConnectionMode.None);
			ConnectionHandler connectResult;
			try
			{
				connectResult = (ConnectionHandler)connection.Connect(clusterConnectInfo);
			}
			catch
			{
				ReleaseConnection(connection);
				throw;
			}
			// Stored before the verification check, so a later password change can reach the same
			// address even if this result is turned into a failure below.
			passwordChangeContext = new SubscriptionInfo
			{
				Name = address,
				IsRequired = clusterConnectInfo.IsSsl(),
				Limit = connectResult.UserId
			};
			// When the server demands a password change and the UI callback is absent or returns
			// false, the result becomes a failure with an error message.
			if (connectResult.VerificationInfo.IsEnabled)
			{
				Func<bool> showChangePasswordWindow = LoginNotifier.showChangePasswordWindow;
				if (showChangePasswordWindow == null || !showChangePasswordWindow())
				{
					connectResult.setRes(false);
					connectResult.SetError("Can't change password");
				}
			}
			ReleaseConnection(connection);
			return connectResult;
		}

		/// <summary>
		/// Logging helper; any exception while logging is swallowed so a failed log write never
		/// hides the connect error being returned.
		/// </summary>
		private void PrintErrors(string messgage, List<string> connectAddressList, List<string> servers = null)
		{
			try
			{
				Utils.putLogContent("ClusterMsgProcessor::ConnectError::" + messgage);
				if (connectAddressList != null)
				{
					Utils.putLogContent($"ClusterMsgProcessor::ConnectionList::{string.Join(", ", connectAddressList.ToArray())}");
				}
				if (servers != null)
				{
					Utils.putLogContent($"ClusterMsgProcessor::Servers::{string.Join(", ", servers.ToArray())}");
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Streams are dropped without raising OnDisconnect, so listeners see a reconnect, not a
		/// logout. The token is refreshed first, while the session still counts as connected.
		/// </summary>
		public ConnectParams Reconnect()
		{
			// Token refresh is attempted while isConnected is still true, because RefreshToken
			// does nothing once DisconnectStreams has cleared it.
			RefreshToken();
			DisconnectStreams(false);
			AccessTokens tokens = workingServers?.Owner;
			// An expired token is dropped so the next first-connect logs in with no token at all.
			if (tokens != null && tokens.AccessTokenExpiry < DateTime.UtcNow)
			{
				workingServers = null;
			}
			ConnectResult connectResult = (ConnectResult)Connect(connectionParameters);
			// A licence-expired failure is reported upward as connected, and listeners get a
			// ReconnectingMessage instead of a logout.
			if (!connectResult.isConnected() && connectResult.getResultType().HasValue && connectResult.getResultType().Value == ResultType.RXResultCode_LICENSE_EXPIRED)
			{
				ForwardReconnectMessage();
				connectResult.SetIsConnected(true);
			}
			return connectResult;
		}

		/// <summary>
		/// Tries each login address in turn and returns the result of ProcessServerList, or an
		/// early failure for a trace error or an abandoned verification; any exception is logged
		/// and turned into a plain failed result.
		/// </summary>
		public ConnectParams Connect(ConnectionParamsList connectionsParameters)
		{
			try
			{
				// An open session is closed with Logout first, which raises OnDisconnect before
				// the new login starts.
				if (Connected)
				{
					Disconnect(DisconnectReason.Logout);
				}
				connectionParameters = connectionsParameters as ConnectionSettings;
				List<string> UniqueSortedList = new List<string>();
				connectionsParameters.IsSsl();
				// Splits on spaces, semicolons and commas and drops repeats while keeping
				// first-seen order, so "a;b, a" becomes [a, b].
				foreach (string item in connectionsParameters.getStringIpAddress().Split(new char[3] { ' ', ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (!UniqueSortedList.Contains(item))
					{
						UniqueSortedList.Add(item);
					}
				}
				for (int i = 0; i < UniqueSortedList.Count; i++)
				{
					string address = UniqueSortedList[i];
					ConnectionHandler connectResult = null;
					VerificationSettings verificationInfo = new VerificationSettings();
					string password = null;
					bool flag = false;
					// Retries one address while the server allows another try or verification is
					// active, asking the user for a code each time; the collected password and
					// verification state go into the next attempt.
					do
					{
						connectResult = getConnectResult(address, password, verificationInfo);
						flag = connectResult.canTryAgain() || connectResult.VerificationInfo.IsActive;
						if (!flag)
						{
							break;
						}
						ResultType? resultType = connectResult.getResultType();
						// Only the two TFA result codes, or no result code at all, keep the loop
						// going; any other code stops retrying this address.
						if (resultType.HasValue && resultType.Value != ResultType.JSONResultCode_TFA_AUTH_WRONG && resultType.Value != ResultType.JSONResultCode_TFA_AUTH_REQUIRED)
						{
							break;
						}
						resultType = connectResult.getResultType();
						if (resultType.HasValue && resultType.GetValueOrDefault() == ResultType.JSONResultCode_TFA_AUTH_WRONG && LoginNotifier.ShowVerificationCodeErrorMessage != null)
						{
							LoginNotifier.ShowVerificationCodeErrorMessage(LangControl.Caption("screen.login.Wrong activation code. Please check code on your mail and try again."), LangControl.Caption("screen.login.Wrong activation code"));
						}
						if (LoginNotifier.OnAdditionalVerificationRequired == null)
						{
							// Without a verification callback the login cannot continue, so the
							// whole connect fails rather than trying the next address.
							return new ConnectResult(false, "Can't exist additional verification screen");
						}
						password = LoginNotifier.OnAdditionalVerificationRequired(new AdditionalVerificationParams
						{
							accountName = connectResult.VerificationInfo.Mode,
							withdrawalPassword = connectResult.VerificationInfo.Name,
							resendTfa = !connectResult.VerificationInfo.IsActive
						})?.password;
						verificationInfo = connectResult.VerificationInfo;
						// A null password means the user cancelled, which ends the whole connect,
						// not just this address.
						if (password == null)
						{
							return new ConnectResult(false, "  ");
						}
					}
					while (flag);
					// A trace error from the server ends the connect with that result; later
					// addresses are not tried.
					if (!string.IsNullOrEmpty(connectResult.getConnectTraceErrorMsg()))
					{
						PrintErrors(connectResult.getConnectTraceErrorMsg(), UniqueSortedList);
						return connectResult;
					}
					// Tokens from a later address replace the stored state, but an address that
					// returns no tokens keeps whatever an earlier address stored.
					if (connectResult.Tokens != null)
					{
						workingServers = new SubscriptionState
						{
							Owner = connectResult.Tokens,
							Topics = connectResult.Servers,
							Symbol = address,
							IsActive = connectionsParameters.IsSsl(),
							Tags = UniqueSortedList,
							HasSymbol = AddressEncoding.RequiresDigest(address)
						};
						isFallbackMode = connectResult.IsFallback;
					}
					// The first address that yields at least one server wins; otherwise the loop
					// goes on and ProcessServerList works with the last stored state.
					if (connectResult.Servers.Count > 0)
					{
						break;
					}
				}
				return ProcessServerList();
			}
			catch (Exception ex)
			{
				Utils.putLogContent(ex, "ClusterMsgProcessor::Connect::Error during connection");
				return new ConnectResult(false);
			}
		}

		/// <summary>
		/// Builds and connects one stream per non-historical node using the stored login state,
		/// then judges the session by isConnected, the first handler trace error and whether any
		/// connected handler reported StreamConnected.
		/// </summary>
		private ConnectParams ProcessServerList()
		{
			// No address produced tokens, so there is no node list or address list to log.
			if (workingServers == null)
			{
				PrintErrors("Not found working servers", new List<string> { "Unknown ConnectAddressList" });
				ConnectResult notFoundResult = new ConnectResult(false);
				notFoundResult.SetError("Not found working servers");
				return notFoundResult;
			}
			List<ClusterNodeGroup> list = workingServers.Topics;
			string token = workingServers.Owner?.AccessToken;
			bool useSslDefault = workingServers.IsActive;
			List<string> stringAddressList = workingServers.Tags;
			bool useDigest = workingServers.HasSymbol;
			if (list == null || list.Count == 0)
			{
				PrintErrors("Not found working servers", stringAddressList);
				ConnectResult connectResult = new ConnectResult(false);
				connectResult.SetError("Not found working servers");
				return connectResult;
			}
			if (string.IsNullOrEmpty(token))
			{
				PrintErrors("Token not exist", stringAddressList);
				ConnectResult connectResult2 = new ConnectResult(false);
				connectResult2.SetError("Token not exist");
				return connectResult2;
			}
			string connectTraceErrorMsg = "";
			ResultType? resultType = null;
			// Historical nodes get no permanent stream; CreateHistoryConnection opens one per
			// request instead.
			list = list.Where((ClusterNodeGroup x) => x.GetConnectionMode() != ServerConnectionMode.Historical).ToList();
			list.Sort();
			bool result = false;
			List<ConnectionInfo> list2 = new List<ConnectionInfo>();
			for (int i = 0; i < list.Count; i++)
			{
				// In fallback mode only Trade nodes keep the login SSL flag; for example a Quote
				// node with isFallbackMode true gets useSSL false, while with fallback off every
				// node uses the login flag.
				bool useSSL = (!isFallbackMode || list[i].GetConnectionMode() == ServerConnectionMode.Trade) ? useSslDefault : false;
				string text = list[i].GetUrl(useSSL);
				if (useDigest)
				{
					// Digest encoding uses the login SSL flag even where useSSL was forced off
					// above.
					text = AddressEncoding.DigestFull(text, useSslDefault);
				}
				int nodeId = list[i].GetNodeId();
				ServerConnectionMode serverConnectionMode = list[i].GetConnectionMode();
				MessageProcessor2 connection = CreateDataStreamConnection(text, serverConnectionMode);
				// Registering the stream with its node id is what getConnection and UpdateRouteMap
				// later use to match quote routes to streams.
				streamRegistry.AddStream(connection, nodeId);
				streamRegistry[connection].Host = text;
				if (serverConnectionMode == ServerConnectionMode.Trade)
				{
					// With several Trade nodes the last one in sort order becomes
					// primaryProcessor. Unrouted orders, reports and margin calls go to it.
					// A primary that is no registered stream (the one made in the constructor, or
					// the last session's, released already) is released as it is replaced.
					if (primaryProcessor != null && !streamRegistry.AllStreams.ContainsKey(primaryProcessor))
					{
						ReleaseConnection(primaryProcessor);
					}
					primaryProcessor = connection;
				}
				list2.Add(new ConnectionInfo(text, token, serverConnectionMode, connection));
			}
			// All streams connect at once on pool threads; ThreadProc writes each Handler, and the
			// Join loop makes sure every handler is set before it is read below.
			for (int j = 0; j < list2.Count; j++)
			{
				list2[j].Worker = ThreadPoolHost.QueueWorkItem(new WaitCallback(ThreadProc), list2[j]);
			}
			for (int k = 0; k < list2.Count; k++)
			{
				list2[k].Worker.Join();
			}
			// The loop stops at the first handler with a trace error, so only that error and its
			// result code are reported even if other nodes failed too.
			for (int l = 0; l < list2.Count; l++)
			{
				ConnectionHandler handler = list2[l].Handler;
				if (handler.isConnected())
				{
					result |= handler.StreamConnected;
				}
				if (!string.IsNullOrEmpty(handler.getConnectTraceErrorMsg()))
				{
					connectTraceErrorMsg = handler.getConnectTraceErrorMsg();
					resultType = handler.getResultType();
					break;
				}
			}
			// isConnected was set during the connects only if a Trade stream reached
			// ConnectionInit; without it every opened stream is torn down silently, without
			// OnDisconnect.
			if (!isConnected || !string.IsNullOrEmpty(connectTraceErrorMsg))
			{
				// The generic datastream error is reported as a configuration error when no Trade
				// stream came up.
				if (!isConnected && connectTraceErrorMsg == "connect.connection.datastream.error")
				{
					connectTraceErrorMsg = "Cluster configuration error";
				}
				PrintErrors(connectTraceErrorMsg, stringAddressList);
				if (!isConnected)
				{
					DisconnectStreams(false);
				}
				ConnectResult connectResult3 = new ConnectResult(false);
				connectResult3.SetError(connectTraceErrorMsg);
				connectResult3.SetResultCode(resultType);
				return connectResult3;
			}
			// The session is up but no connected handler reported StreamConnected; the error is
			// returned with display turned off.
			if (!result)
			{
				PrintErrors("Some error was occured, check SingleMessageProcessor errors", stringAddressList);
				ConnectResult connectResult4 = new ConnectResult(false);
				connectResult4.SetError("connect.connection.datastream.error");
				connectResult4.SetIsShowError(false);
				return connectResult4;
			}
			return new ConnectResult(true);
		}

		/// <summary>
		/// Runs for every stream's ConnectionInit, but only the first Trade stream flips
		/// isConnected; OnConnect is raised outside the lock so handlers cannot deadlock against
		/// it.
		/// </summary>
		private void BasicConnection_ConnectionInit(MessageProcessor2 selviFenMsgProcessor)
		{
			lock (syncRoot)
			{
				if (isConnected)
				{
					return;
				}
				if (selviFenMsgProcessor.Mode != ServerConnectionMode.Trade)
				{
					return;
				}
				isConnected = true;
			}
			OnConnect?.Invoke(this);
		}

		/// <summary>
		/// Does nothing when not connected, so a second call raises no second OnDisconnect; the
		/// reason argument is not used.
		/// </summary>
		public void Disconnect(DisconnectReason reason)
		{
			if (Connected)
			{
				DisconnectStreams(true);
			}
		}

		/// <summary>
		/// Releases every registered stream and clears isConnected; OnDisconnect is raised only
		/// when needDisconnect is true. If another thread holds the monitor on this instance, the
		/// call returns without doing anything.
		/// </summary>
		private void DisconnectStreams(bool needDisconnect)
		{
			if (Monitor.TryEnter(this))
			{
				try
				{
					// Both MessageProcessor2 streams and any other registered processors are
					// cleared from the registry, but only MessageProcessor2 ones are released.
					lock (streamRegistry.AllStreams)
					{
						foreach (IMsgProcessor key in streamRegistry.AllStreams.Keys)
						{
							if (key is MessageProcessor2 processor)
							{
								ReleaseConnection(processor);
							}
						}
					}
					streamRegistry.ClearStreams();
				}
				catch (Exception exception)
				{
					Utils.putLogContent(exception);
				}
				isConnected = false;
				if (needDisconnect)
				{
					OnDisconnect?.Invoke(this);
				}
				Monitor.Exit(this);
			}
		}

		public bool Connected => isConnected;

		public void InitRules(Rules ruleSet)
		{
			if (primaryProcessor != null)
			{
				primaryProcessor.InitRules(ruleSet);
			}
		}

		public string VendorName => "ZALTALIX";

		public ServerConnectionMode Mode { get; set; }

		public event ConnectionEventHandler OnConnect;

		public event ConnectionEventHandler OnDisconnect;

		public event MessageSndRcvHandler OnMessageSndRcv;

		protected void RaiseMessage(MessageType msgType)
		{
			if (this.OnMessageSndRcv != null)
			{
				this.OnMessageSndRcv(this, msgType);
			}
		}

		public void RemoveListener(IProcessing listener)
		{
			this.listener = null;
		}

		public void AddListener(IProcessing listener)
		{
			this.listener = listener;
		}

		public void ForwardMessage(Message msg)
		{
			listener?.newMessage(this, msg);
		}

		public event VendorMessageEventHandler VendorMessage;

		/// <summary>
		/// Routes by account cluster node first, then by the message's own cluster node, and only
		/// then by message type; a message whose stream lookup finds nothing falls through to the
		/// type switch.
		/// </summary>
		public void SendMessageToVendor(BrokerResponseWriter message)
		{
			string account = message.GetAccount();
			// A known account goes to the stream of its cluster node, an unknown account to
			// primaryProcessor; portfolio statistics skip this step and are handled by the switch.
			if (!string.IsNullOrEmpty(account) && message.GetMessageType() != VendorMessageType.PortfolioStatistics)
			{
				Account account2 = CacheAccess.OrderCacheProvider().DataCache.getAccountInfo().getAccount(account);
				IOrderMsgProcessor connection = (account2 == null) ? primaryProcessor : GetStreamByClusterNode(account2.ClusterNode);
				if (connection != null)
				{
					((VendorSession)connection).SendMessageToVendor(message);
					return;
				}
			}
			else if (!string.IsNullOrEmpty(message.GetClusterNode()))
			{
				IOrderMsgProcessor connection = GetStreamByClusterNode(message.GetClusterNode()) ?? primaryProcessor;
				if (connection != null)
				{
					((VendorSession)connection).SendMessageToVendor(message);
					return;
				}
			}
			switch (message.GetMessageType())
			{
			case VendorMessageType.Logout:
				// Only fills in the current access token on the message and returns; the message
				// is not sent to any stream here.
				if (message is LogOut logOut)
				{
					logOut.SetToken(workingServers?.Owner?.AccessToken);
					return;
				}
				break;
			case VendorMessageType.GroupList:
			{
				// Splits the group list into one batch per stream by each item's account; items
				// whose stream cannot be found are left out, and a failing batch prunes its
				// accounts from the original message.
				Dictionary<IOrderMsgProcessor, List<GroupItem>> dictionary = new Dictionary<IOrderMsgProcessor, List<GroupItem>>();
				GroupListMessage groupListMessage = (GroupListMessage)message;
				foreach (GroupItem item in groupListMessage.GetItems())
				{
					Account account3 = CacheAccess.OrderCacheProvider().DataCache.getAccountInfo().getAccount(item.GetAccount());
					IOrderMsgProcessor key2 = (account3 == null) ? primaryProcessor : GetStreamByClusterNode(account3.ClusterNode);
					if (key2 == null)
					{
						continue;
					}
					List<GroupItem> items;
					if (!dictionary.ContainsKey(key2))
					{
						dictionary[key2] = items = new List<GroupItem>();
					}
					else
					{
						items = dictionary[key2];
					}
					items.Add(item);
				}
				foreach (KeyValuePair<IOrderMsgProcessor, List<GroupItem>> item2 in dictionary)
				{
					GroupListMessage batch = new GroupListMessage();
					IOrderMsgProcessor key = item2.Key;
					if (key != null)
					{
						item2.Value.ForEach(x => batch.AddItem(x));
						((VendorSession)key).SendMessageToVendor(batch);
						if (batch.HasError())
						{
							groupListMessage.RemoveMissingAccounts((GroupsReply)batch.GetErrorCode());
						}
					}
				}
				break;
			}
			case VendorMessageType.PortfolioStatistics:
			{
				List<ClusterNodeGroup> servers = workingServers.Topics;
				// Sends to the first server with the Trade flag, or to the login address when no
				// such server exists.
				ClusterNodeGroup tradeServer = servers?.FirstOrDefault((ClusterNodeGroup server) => server.GetConnectionMode().HasFlag(ServerConnectionMode.Trade));
				PortfolioStatisticsRequest.RequestPortfolioStatistics((tradeServer != null) ? tradeServer.FindUrl(workingServers.IsActive) : workingServers.Symbol, workingServers.IsActive, (PortfolioStatisticsMessage)message);
				return;
			}
			case VendorMessageType.QuoteHistory:
			{
				HistoryParams quoteParams = ((VmQuote)message).GetParams();
				// Each history request gets its own connection, which the using block disposes
				// after the send.
				using (IHistoricalMsgProcessor historicalMsgProcessor = CreateHistoryConnection(quoteParams))
				{
					if (historicalMsgProcessor == null)
					{
						break;
					}
					((VendorSession)historicalMsgProcessor).SendMessageToVendor(message);
				}
				break;
			}
			case VendorMessageType.TradeHistory:
			{
				HistoryParams tradeParams = ((VmTrade)message).GetParams();
				using (IHistoricalMsgProcessor historicalMsgProcessor2 = CreateHistoryConnection(tradeParams))
				{
					if (historicalMsgProcessor2 == null)
					{
						break;
					}
					((VendorSession)historicalMsgProcessor2).SendMessageToVendor(message);
				}
				break;
			}
			case VendorMessageType.ChangePassword:
				processChangePassword((VmChangePassword)message);
				return;
			case VendorMessageType.MarginPercent:
			{
				// Sent only to the stream serving the rule's quote route; with no route id nothing
				// is sent.
				int? valueOrDefault = ((MarginPercentRequestMessage)message).GetParams()?.getRule()?.QuoteRouteId;
				if (valueOrDefault.HasValue)
				{
					((VendorSession)getConnection(valueOrDefault.Value))?.SendMessageToVendor(message);
					return;
				}
				break;
			}
			case VendorMessageType.ClientNumber:
			{
				ClientNumberMessage clientNumberMessage = (ClientNumberMessage)message;
				((VendorSession)getConnection(clientNumberMessage.GetServerId()))?.SendMessageToVendor(message);
				return;
			}
			case VendorMessageType.InstrumentList:
				((VendorSession)streamRegistry.PrimaryStreams.Keys.FirstOrDefault())?.SendMessageToVendor(message);
				return;
			default:
				// Any other message type goes to primaryProcessor, or nowhere when it is null.
				primaryProcessor?.SendMessageToVendor(message);
				return;
			}
		}

		/// <summary>
		/// Asks the login address for a new token once the current one has 15 seconds or less left;
		/// a reject or any exception disconnects with TokenExpired, and any other reply type is
		/// ignored.
		/// </summary>
		private void RefreshToken()
		{
			if (!isConnected)
			{
				return;
			}
			SubscriptionState state = workingServers;
			if (workingServers == null)
			{
				return;
			}
			AccessTokens tokens = state.Owner;
			if (tokens == null)
			{
				return;
			}
			// Locking the state object keeps overlapping timer ticks and Reconnect from sending
			// two refresh requests for the same token.
			lock (state)
			{
				try
				{
					long refreshThreshold = 15L;
					// With a 10-second tick, a token with 22 seconds left is skipped, then
					// refreshed on the next tick at about 12 seconds.
					if (tokens.SecondsUntilExpiry > refreshThreshold)
					{
						return;
					}
					SessionTokenRequest sessionTokenRequest = new SessionTokenRequest();
					sessionTokenRequest.SetToken(tokens.RefreshToken);
					Message message = SocketConnector.SendSessionLess(sessionTokenRequest, state.Symbol, state.IsActive);
					if (message is SessionTokenRequest sessionTokenResponse)
					{
						// The reply is turned into a new token set that replaces Owner; Topics and
						// the other stored state are kept.
						workingServers.Owner = sessionTokenResponse.CreateResponseHandler();
					}
					else if (message is BusinessReject businessReject)
					{
						Utils.putLogContent("Refresh token error: " + businessReject.GetComment());
						Disconnect(DisconnectReason.TokenExpired);
					}
				}
				catch
				{
					Disconnect(DisconnectReason.TokenExpired);
				}
			}
		}

		/// <summary>
		/// Disconnects if connected, then releases primaryProcessor and any remaining streams and
		/// stops the timer; exceptions during cleanup are logged, not thrown.
		/// </summary>
		public void Dispose()
		{
			if (Connected)
			{
				Disconnect(DisconnectReason.Logout);
			}
			try
			{
				if (primaryProcessor != null)
				{
					ReleaseConnection(primaryProcessor);
					primaryProcessor = null;
				}
				lock (streamRegistry.AllStreams)
				{
					foreach (MessageProcessor2 key in streamRegistry.AllStreams.Keys)
					{
						ReleaseConnection(key);
					}
					streamRegistry.AllStreams.Clear();
				}
				StopKeepAliveTimer();
			}
			catch (Exception exception)
			{
				Utils.putLogContent(exception);
			}
		}

		public bool SubscribeQuote(SubscribeVendorMessage subscribeVendorMessage)
		{
			return SubscribeQuoteHelper(subscribeVendorMessage, isSubscribe: true);
		}

		public bool UnSubscribeQuote(SubscribeVendorMessage subscribeVendorMessage)
		{
			return SubscribeQuoteHelper(subscribeVendorMessage, isSubscribe: false);
		}

		/// <summary>
		/// Groups the symbols by the stream whose route members contain each symbol's QuoteRouteId,
		/// then sends one batch per stream. Symbols with no matching stream are dropped, and the
		/// method returns true in every case.
		/// </summary>
		private bool SubscribeQuoteHelper(SubscribeVendorMessage subscribeVendorMessage, bool isSubscribe)
		{
			Dictionary<IQuoteMsgProcessor, PendingMessages> dictionary = new Dictionary<IQuoteMsgProcessor, PendingMessages>();
			for (int i = 0; i < subscribeVendorMessage.NumberOfSubscribedSumbols(); i++)
			{
				int quoteRouteId = subscribeVendorMessage.GetSubscribedSymbol(i).getRule().QuoteRouteId;
				IQuoteMsgProcessor quoteMsgProcessor = getConnection(quoteRouteId);
				if (quoteMsgProcessor == null)
				{
					continue;
				}
				PendingMessages value = null;
				dictionary.TryGetValue(quoteMsgProcessor, out value);
				if (value == null)
				{
					dictionary[quoteMsgProcessor] = (value = new PendingMessages());
				}
				value.Entries.Add(subscribeVendorMessage.GetSubscribedSymbol(i));
			}
			foreach (IQuoteMsgProcessor key in dictionary.Keys)
			{
				PendingMessages pendingMessages = dictionary[key];
				SubscribeVendorMessage batch = new SubscribeVendorMessage();
				pendingMessages.Entries.ForEach(x => batch.AddSymbol(x.getRule(), x.getQuoteType(), x.getDepth()));
				if (isSubscribe)
				{
					key.SubscribeQuote(batch);
				}
				else
				{
					key.UnSubscribeQuote(batch);
				}
			}
			return true;
		}

		/// <summary>
		/// Returns an empty list when no history connection can be opened; the connection is
		/// disposed after one request.
		/// </summary>
		public List<HistoricalDataUnit> GetHistory(HistoryParams historyParams)
		{
			using (IHistoricalMsgProcessor historicalMsgProcessor = CreateHistoryConnection(historyParams))
			{
				return historicalMsgProcessor?.GetHistory(historyParams) ?? new List<HistoricalDataUnit>();
			}
		}

		/// <summary>
		/// Opens a new historical connection for one request; callers own and dispose it. It
		/// returns null when no address can be found, except for a script agent, which gets an
		/// unaddressed historical stream when no server list exists.
		/// </summary>
		private IHistoricalMsgProcessor CreateHistoryConnection(HistoryParams historyParams)
		{
			if (workingServers == null || workingServers.Topics == null)
			{
				if (Utils.isScriptAgent)
				{
					return CreateDataStreamConnection("HistoryStream::ScriptAgent", ServerConnectionMode.Historical);
				}
				return null;
			}
			bool useSSL;
			string text;
			int? valueOrDefault = historyParams?.getRule()?.QuoteRouteId;
			MessageProcessor2 connection = null;
			if (valueOrDefault.HasValue)
			{
				// A rule whose quote route is served by a stream reuses that stream's address and
				// SSL setting; otherwise the first Historical node is used with the SSL setting of
				// primaryProcessor.
				connection = getConnection(historyParams.getRule().QuoteRouteId) as MessageProcessor2;
			}
			if (connection?.ConnectAddr != null)
			{
				useSSL = connection.ConnectAddr.UseSSL;
				text = AddressEncoding.NormalizeAddress(connection.ConnectAddr.Address);
			}
			else
			{
				List<ClusterNodeGroup> list = workingServers.Topics.Where((ClusterNodeGroup x) => x.GetConnectionMode() == ServerConnectionMode.Historical).ToList();
				if (list.Count == 0)
				{
					return null;
				}
				ClusterNodeGroup server = list[0];
				useSSL = primaryProcessor != null && primaryProcessor.ConnectAddr != null && primaryProcessor.ConnectAddr.UseSSL;
				text = server.GetUrl(useSSL);
			}
			if (isFallbackMode)
			{
				useSSL = false;
			}
			if (workingServers.HasSymbol)
			{
				text = AddressEncoding.DigestFull(text, useSSL);
			}
			MessageProcessor2 connection2 = CreateDataStreamConnection("HistoryStream::" + text, ServerConnectionMode.Historical);
			// Copies the first registered stream's server timeout that is not int.MaxValue into
			// the history timeout; if there is none, the processor's own default stays.
			int? timeOut = streamRegistry.AllStreams.Keys.Select((IMsgProcessor x) => x as MessageProcessor2).Where((MessageProcessor2 y) => y != null && y.ServerTimeOut != int.MaxValue).Select((MessageProcessor2 z) => (int?)z.ServerTimeOut)
				.FirstOrDefault();
			if (timeOut.HasValue)
			{
				connection2.SessionParams.HistoryTimeOut = timeOut.Value;
			}
			ConnectionParameters clusterConnectInfo = CreateClusterConnectInfo(text);
			clusterConnectInfo.SetUseSsl(useSSL);
			connection2.SessionParams.ConnectOnHistory((LoginSession)null, clusterConnectInfo);
			return connection2;
		}

		/// <summary>
		/// Routed by the message's account cluster node, or to primaryProcessor when no account is
		/// set; returns null if no stream matches.
		/// </summary>
		public OrderResult PlaceOrder(PlaceOrderMessage placeOrderMessage)
		{
			Account account = placeOrderMessage.Account;
			IOrderMsgProcessor connection = ((account == null) ? primaryProcessor : GetStreamByClusterNode(account.ClusterNode));
			return connection?.PlaceOrder(placeOrderMessage);
		}

		public OrderResult CancelOrder(CancelOrderMessage cancelOrderMessage)
		{
			Account account = cancelOrderMessage.Account;
			// When the message has no account, the order id is looked up in turn in the live
			// orders, the pending orders, the processed orders and finally the processed orders by
			// numeric id, stopping at the first account found.
			if (account == null && cancelOrderMessage.getOrderID() != null)
			{
				TradeDataCache tradeData = CacheAccess.OrderCacheProvider().DataCache;
				string s = cancelOrderMessage.getOrderID();
				NewOrder newOrder = tradeData.getTradeData().getOrder(s);
				if (newOrder != null)
				{
					account = newOrder.getAccount();
				}
				if (account == null)
				{
					PendingOrder pendingOrder = tradeData.getTradeData().getPendingOrder(s);
					if (pendingOrder != null)
					{
						account = pendingOrder.getAccount();
					}
				}
				if (account == null && tradeData.DCache != null)
				{
					PendingOrder processedOrder = tradeData.DCache.getTradeData().getProcessedOrder(s);
					if (processedOrder != null)
					{
						account = processedOrder.getAccount();
					}
				}
				if (account == null && tradeData.DCache != null && long.TryParse(s, out long pOrderID))
				{
					// A non-numeric order id skips this step. This path is only reached when
					// the caches above found no account.
					List<NewOrder> processedOrders = CacheAccess.OrderCacheProvider().DataCache.getTradeData().getProcessedOrders(pOrderID);
					if (processedOrders != null && processedOrders.Count > 0 && processedOrders[0] != null)
					{
						newOrder = processedOrders[0];
					}
					if (newOrder != null)
					{
						account = newOrder.getAccount();
					}
				}
			}
			IOrderMsgProcessor connection = ((account == null) ? primaryProcessor : GetStreamByClusterNode(account.ClusterNode));
			return connection?.CancelOrder(cancelOrderMessage);
		}

		public OrderResult RollbackPosition(RollbackPositionMessage rollbackPositionMessage)
		{
			Account account = rollbackPositionMessage.Account;
			IOrderMsgProcessor connection = ((account == null) ? primaryProcessor : GetStreamByClusterNode(account.ClusterNode));
			return connection?.RollbackPosition(rollbackPositionMessage);
		}

		public OrderResult ClosePosition(ClosePositionMessage closePositionMessage)
		{
			Account account = closePositionMessage.Account;
			IOrderMsgProcessor connection = ((account == null) ? primaryProcessor : GetStreamByClusterNode(account.ClusterNode));
			return connection?.ClosePosition(closePositionMessage);
		}

		public OrderResult ReplaceOrder(ReplaceOrderMessage replaceOrderMessage)
		{
			Account account = replaceOrderMessage.Account;
			IOrderMsgProcessor connection = ((account == null) ? primaryProcessor : GetStreamByClusterNode(account.ClusterNode));
			return connection?.ReplaceOrder(replaceOrderMessage);
		}

		/// <summary>
		/// Reports always go to primaryProcessor; without one an empty response is returned.
		/// </summary>
		public GenericResponseMessage GetReport(GenericReportInputData paramsTable)
		{
			if (primaryProcessor == null)
			{
				return new GenericResponseMessage();
			}
			return primaryProcessor.GetReport(paramsTable);
		}

		public void GetMargin(MarginCalculatorRequest request)
		{
			primaryProcessor?.GetMargin(request);
		}

		private void BasicConnection_ConnectAddressProc(IMsgProcessor sender, Message message)
		{
			ProcessStreamMessage(sender, message);
		}

		private void BasicConnection_OnMessageSndRcv(VendorSession sender, MessageType messageType)
		{
			RaiseMessage(messageType);
		}

		private void BasicConnection_VendorMessage(object sender, Hashtable message)
		{
			this.VendorMessage?.Invoke(this, message);
		}

		/// <summary>
		/// Any single stream dropping ends the whole session, which releases every other stream and
		/// raises OnDisconnect once.
		/// </summary>
		private void BasicConnection_OnDisconnect(VendorSession sender)
		{
			Disconnect(DisconnectReason.NetworkError);
		}

		private void BasicConnection_OnConnect(VendorSession sender)
		{
		}

		/// <summary>
		/// Filters and tags each stream message before passing it to the listener: some codes are
		/// stamped with the sending stream's key, some are forwarded only from quote streams, and
		/// some are dropped.
		/// </summary>
		private void ProcessStreamMessage(IMsgProcessor streamConnection, Message msg)
		{
			switch (msg.Code)
			{
			case 314:
				// Each stream sends its own finish marker; only the one that completes the set is
				// forwarded, so the listener sees a single marker for the whole cluster.
				if (((HearthBeat)msg).SessionStatus == "finishblocktransfer")
				{
					streamRegistry.MarkSenderDone(streamConnection);
					if (!streamRegistry.AreAllClosed())
					{
						return;
					}
				}
				ForwardMessage(msg);
				break;
			case 14:
			case 17:
			case 27:
			case 50:
			case 51:
			case 106:
				// Stamping the stream key lets later orders for these records find the same stream
				// through GetStreamByClusterNode.
				msg.ClusterNode = GetConnectionKey(streamConnection);
				ForwardMessage(msg);
				break;
			case 1:
			case 87:
			case 102:
			case 103:
			case 107:
			case 113:
			case 114:
				// These codes are forwarded only from streams whose mode includes the Quote flag,
				// so the same data from a Trade-only stream is dropped.
				if ((((VendorSession)streamConnection).Mode & ServerConnectionMode.Quote) == ServerConnectionMode.Quote)
				{
					ForwardMessage(msg);
				}
				break;
			case 105:
			{
				OrderTypeTifMessage orderTypeTifMessage = (OrderTypeTifMessage)msg;
				// The route map is updated before forwarding, so the listener can subscribe to the
				// new route at once.
				UpdateRouteMap(orderTypeTifMessage);
				ForwardMessage(msg);
				break;
			}
			case 10:
			case 15:
			case 255:
				break;
			default:
				ForwardMessage(msg);
				break;
			}
		}

		/// <summary>
		/// Returns the first primary stream whose member set holds the quote route id, or null when
		/// no stream serves it.
		/// </summary>
		private IQuoteMsgProcessor getConnection(int quoteRouteId)
		{
			lock (streamRegistry.PrimaryStreams)
			{
				foreach (IMsgProcessor key in streamRegistry.PrimaryStreams.Keys)
				{
					if (streamRegistry.PrimaryStreams[key].Members.Contains(quoteRouteId))
					{
						return key;
					}
				}
				return null;
			}
		}

		internal IMsgProcessor[] GetStreams()
		{
			IMsgProcessor[] array = new IMsgProcessor[streamRegistry.SecondaryStreams.Count];
			streamRegistry.SecondaryStreams.Keys.CopyTo(array, 0);
			return array;
		}

		internal IMsgProcessor[] GetQuoteStreams()
		{
			IMsgProcessor[] array = new IMsgProcessor[streamRegistry.PrimaryStreams.Count];
			streamRegistry.PrimaryStreams.Keys.CopyTo(array, 0);
			return array;
		}

		/// <summary>
		/// Linear search comparing each secondary stream's key with the stored cluster node string;
		/// null when no stream matches.
		/// </summary>
		private IMsgProcessor GetStreamByClusterNode(string key)
		{
			lock (streamRegistry.SecondaryStreams)
			{
				foreach (IMsgProcessor key2 in streamRegistry.SecondaryStreams.Keys)
				{
					if (GetConnectionKey(key2) == key)
					{
						return key2;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// The key is the stream's hash code as text and "" for null, the same form
		/// ProcessStreamMessage writes into ClusterNode.
		/// </summary>
		private string GetConnectionKey(IMsgProcessor stream)
		{
			if (stream == null)
			{
				return "";
			}
			return stream.GetHashCode().ToString();
		}

		/// <summary>
		/// Runs on a pool thread for one node: builds parameters with a 10-second timeout and the
		/// session token, picks SSL through checkSSL and stores the handler for ProcessServerList
		/// to read after Join.
		/// </summary>
		private void ThreadProc(object obj)
		{
			ConnectionInfo connectionInfo = (ConnectionInfo)obj;
			string text = connectionInfo.Address;
			ServerConnectionMode connMode = connectionInfo.Mode;
			MessageProcessor2 connection = connectionInfo.Stream;
			ConnectionParameters clusterConnectInfo = CreateClusterConnectInfo(text);
			clusterConnectInfo.Timeout = 10000;
			clusterConnectInfo.AccessToken = connectionInfo.SessionToken;
			clusterConnectInfo.SetUseSsl(checkSSL(text, clusterConnectInfo.IsSsl(), connMode));
			// A digest address that ended up without SSL is re-encoded for plain transport.
			if (!clusterConnectInfo.IsSsl() && AddressEncoding.IsAddressWithDigest(text))
			{
				clusterConnectInfo.SetAddress(AddressEncoding.DigestFull(AddressEncoding.NormalizeAddress(text), false));
			}
			ConnectionHandler connectResult = (ConnectionHandler)connection.Connect(clusterConnectInfo);
			connectResult.Mode = connMode;
			connectionInfo.Handler = connectResult;
		}

		/// <summary>
		/// Decides SSL for one node address. A node whose main URL is empty but whose fallback URL
		/// matches gets false, a quote-mode stream in fallback mode gets false, and everything else
		/// keeps the given flag.
		/// </summary>
		private bool checkSSL(string address, bool useSSL, ServerConnectionMode connMode)
		{
			if (!useSSL && !AddressEncoding.IsAddressWithDigest(address))
			{
				return useSSL;
			}
			if (workingServers == null || workingServers.Topics == null)
			{
				return useSSL;
			}
			string text;
			string text2 = address;
			if (workingServers.HasSymbol)
			{
				text2 = AddressEncoding.NormalizeAddress(address);
			}
			foreach (ClusterNodeGroup server in workingServers.Topics)
			{
				text = server.FindUrl(useSSL);
				// A node whose main URL matches ends the search; a node with a different,
				// non-empty main URL is skipped without checking its fallback URL.
				if (text == text2)
				{
					break;
				}
				if (!string.IsNullOrEmpty(text))
				{
					continue;
				}
				text = server.FindFallbackUrl(useSSL);
				if (!string.IsNullOrEmpty(text) && text == text2)
				{
					return false;
				}
			}
			if (isFallbackMode && (connMode & ServerConnectionMode.Quote) == ServerConnectionMode.Quote)
			{
				return false;
			}
			return useSSL;
		}

		/// <summary>
		/// Attaches a route group to streams; inactive messages are ignored.
		/// </summary>
		private void UpdateRouteMap(OrderTypeTifMessage rm)
		{
			if (!rm.ConnectionIsActive())
			{
				return;
			}
			List<ClusterNodeGroup> list = rm.serverList as List<ClusterNodeGroup>;
			// With no server list the group goes to every primary stream, but only if no stream
			// has it yet; for example a group already held by one stream leaves all streams
			// unchanged.
			if (list == null || list.Count == 0)
			{
				lock (streamRegistry.PrimaryStreams)
				{
					foreach (IMsgProcessor key in streamRegistry.PrimaryStreams.Keys)
					{
						if (streamRegistry.PrimaryStreams[key].Members.Contains(rm.Group))
						{
							return;
						}
					}
					foreach (IMsgProcessor key2 in streamRegistry.PrimaryStreams.Keys)
					{
						streamRegistry.PrimaryStreams[key2].Members.Add(rm.Group);
					}
					return;
				}
			}
			lock (streamRegistry.PrimaryStreams)
			{
				// With a server list the group is added only to streams whose node id is listed,
				// skipping streams that already hold it.
				foreach (IMsgProcessor key3 in streamRegistry.PrimaryStreams.Keys)
				{
					ClusterNode node = streamRegistry.PrimaryStreams[key3];
					for (int i = 0; i < list.Count; i++)
					{
						if (list[i].GetNodeId() == node.NodeId && !node.Members.Contains(rm.Group))
						{
							node.Members.Add(rm.Group);
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies the stored login settings into new parameters and overrides only the address.
		/// </summary>
		private ConnectionParameters CreateClusterConnectInfo(string address)
		{
			ConnectionParameters connectionInfo = new ConnectionParameters();
			connectionParameters.CopyTo(connectionInfo);
			connectionInfo.SetAddress(address);
			return connectionInfo;
		}

		private void StartKeepAliveTimer()
		{
			keepAliveTimer = new Timer(KeepAliveTimerCallback);
			keepAliveTimer.Change(10000, 10000);
		}

		private void StopKeepAliveTimer()
		{
			keepAliveTimer.Change(-1, -1);
			keepAliveTimer.Dispose();
			keepAliveTimer = null;
		}

		private void KeepAliveTimerCallback(object o)
		{
			RefreshToken();
		}

		/// <summary>
		/// Sends a password change straight to the login address using the user id from the first
		/// connect; without that id it fails at once with the generic error. A status reply sets
		/// the message, result and any error code, and known rejects give a reason description plus
		/// the server comment.
		/// </summary>
		private void processChangePassword(VmChangePassword changePasswordMsg)
		{
			if (passwordChangeContext == null || !passwordChangeContext.Limit.HasValue)
			{
				changePasswordMsg.SetMessage("Error. Password was not changed.");
				return;
			}
			PasswordChange passwordChange = new PasswordChange();
			passwordChange.SetPassword(changePasswordMsg.getOldPassword());
			passwordChange.SetNewPassword(changePasswordMsg.getNewPassword());
			passwordChange.SetUserId(passwordChangeContext.Limit.Value);
			passwordChange.SetRequestId((int)passwordChange.ReadRequestId());
			string token = workingServers?.Owner?.AccessToken;
			if (!string.IsNullOrEmpty(token))
			{
				passwordChange.Token = token;
			}
			if (!string.IsNullOrEmpty(changePasswordMsg.getTfaCode()))
			{
				passwordChange.SetField(ProtocolFields.Instance.VerificationPassword, changePasswordMsg.getTfaCode());
			}
			Message message = SocketConnector.SendSessionLess(passwordChange, passwordChangeContext.Name, passwordChangeContext.IsRequired);
			if (message is PasswordChange passwordChangeReply)
			{
				ChangePasswordResult resultType = (ChangePasswordResult)(short)passwordChangeReply.GetStatus();
				changePasswordMsg.SetMessage(BaseClassesEx.getValueDescription(resultType));
				changePasswordMsg.SetResult(resultType);
				if (passwordChangeReply.GetSessionIndex() != 0)
				{
					changePasswordMsg.SetErrorCode(passwordChangeReply.GetSessionIndex());
				}
				return;
			}
			if (message is BusinessReject businessReject)
			{
				BusinessReject.RejectReason rejectReason = businessReject.GetRejectReason();
				switch (rejectReason)
				{
				case BusinessReject.RejectReason.AccessCodeEmpty:
				case BusinessReject.RejectReason.AccessCodeExpired:
				case BusinessReject.RejectReason.AccessCodeWrong:
				case BusinessReject.RejectReason.TfaAuthRequired:
				case BusinessReject.RejectReason.TfaAuthWrong:
				case BusinessReject.RejectReason.TfaCodeSendTooManyRequests:
				case BusinessReject.RejectReason.TfaCodeSendInternalError:
				case BusinessReject.RejectReason.WithdrawalPasswordFormatInvalid:
				case BusinessReject.RejectReason.WithdrawalPasswordChangeForbidden:
				case BusinessReject.RejectReason.WithdrawalPasswordTooManyWrongAttempts:
				case BusinessReject.RejectReason.WithdrawalPasswordNotSet:
					changePasswordMsg.SetMessage(BaseClassesEx.getValueDescription(rejectReason));
					changePasswordMsg.setErrorDetails(businessReject.GetComment());
					return;
				}
				// For other rejects the server comment is shown when present; otherwise the
				// message is left as it was.
				string errorDetails = businessReject.GetComment();
				if (!string.IsNullOrEmpty(errorDetails))
				{
					changePasswordMsg.SetMessage(errorDetails);
				}
			}
			else
			{
				changePasswordMsg.SetMessage("Error. Password was not changed.");
			}
		}

		private void ForwardReconnectMessage()
		{
			ReconnectingMessage reconnectingMessage = new ReconnectingMessage();
			ForwardMessage(reconnectingMessage);
		}

		/// <summary>
		/// Runs once from the static constructor; a missing or non-numeric caption leaves the 15000
		/// ms default in force, and any exception is logged.
		/// </summary>
		private static void LoadFirstConnectTimeout()
		{
			try
			{
				string value = LangControl.Caption("general.FirstConnectionTimeOutInMilliseconds");
				if (!string.IsNullOrEmpty(value) && int.TryParse(value, out var result))
				{
					firstConnectTimeoutMs = result;
				}
			}
			catch (Exception ex)
			{
				Utils.putLogContent("Error", "ClusterMsgProcessor::LoadTimeOut::" + ex.Message);
			}
		}
	}
}
