/*
 * Presents a cluster of trading servers as one connection. Connect splits the saved URL into
 * distinct addresses and logs on to each through a short-lived processor (FirstConnect), which may
 * loop through extra verification, until one answer lists cluster nodes; the token and node list
 * from that answer are kept in m_addressAndAuthorizationData. ConnectToServers then opens one
 * processor per non-history node, each on its own thread, and waits for all of them; the first
 * trade stream to log on sets m_bInited and raises OnConnect. Order requests go to the stream of
 * the account's cluster node or to _firstConnectionProcessor, and quote subscriptions go to the
 * streams mapped to each instrument's quote route. Every stream's incoming messages pass through
 * ProcessMessage, which tags, filters or merges them for the single listener, while a timer calls
 * RefreshToken every ten seconds until Dispose stops it.
 */
using App.Trading.Gateway;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons.connection;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using LorbeVik.Connection;
using TradingGateway;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ConnectionHandler = Connections.ConnectionHandler;
using ConnectionOptions = App.Messaging.VerificationSettings;
using QuoteSubscription = App.Messages.SubscriptionList;
using QuoteSubscriptionItem = App.Messages.SubscribeItem;
using HistoryParams = Charting3.HistoryRequest;
using PlaceOrderRequest = App.Messages.OrderRequestMessage;
using ReportParams = App.Messages.ReportDefinition;
using OrderReport = Trading.Orders.QuickTableSet;
using SubscriptionEntry = TalnoNor.Messages.ClusterNodeGroup;
using ClusterConnectParams = Connections.ConnectionParams;
using ClusterConnectResult = App.Trading.Gateway.LoginResponse;
using ClusterTokenInfo = App.Messaging.AccessTokens;
using IClusterPositionReport = App.Messages2.OrderTypeTifMessage;
using Strings = Localization.Localizer;

namespace TradeCluster
{
	public partial class ClusterMsgProcessor : IVendorObject, Connections.IQuoteSession, Connections.ConnectionEndpoint, IDisposable, Connections.TradeSession, Connections.VendorConnection2
	{
		/// <summary>
		/// Runs once per process, before any instance exists, so every FirstConnect sees the same
		/// configured timeout.
		/// </summary>
		static ClusterMsgProcessor()
		{
			LoadFirstConnectionTimeOut();
		}

		/// <summary>
		/// The processor made here is a trade-mode stream that is never connected; until
		/// ConnectToNode replaces it, requests meant for the first stream go to it. The token timer
		/// starts at once, so RefreshToken already runs every ten seconds before Connect is called.
		/// </summary>
		internal ClusterMsgProcessor(VendorGateway parent)
		{
			this.m_historyIdCache = new Trading.History.ReloadRequestTracker();
			this._parent = parent;
			this._firstConnectionProcessor = this.CreateProcessor("Cluster", ServerConnectionMode.Trade);
			this.m_pMessagesProcessorSelector = new ClusterStreamRegistry();
			this.StartTokenTimer();
		}

		/// <summary>
		/// Makes the check and the set of m_bInited in OnProcessorLoggedOn one step, because trade
		/// streams log on from separate worker threads.
		/// </summary>
		private readonly object m_loggedOnLock = new object();

		/// <summary>
		/// Attaches all five event handlers and the OnLoggedOn callback to this instance. Every
		/// processor made here should be passed to ReleaseProcessor, which removes the same
		/// handlers before disposing it.
		/// </summary>
		private ZaltalixGateway CreateProcessor(string name, ServerConnectionMode mode)
		{
			ZaltalixGateway processor = new ZaltalixGateway(name, mode, this._parent);
			processor.MessageNotified += this.OnStreamMessage;
			processor.OnMessageSndRcv += this.OnStreamMessageSndRcv;
			processor.VendorMessage += this.OnStreamVendorMessage;
			processor.OnConnect += this.OnStreamConnect;
			processor.OnDisconnect += this.OnStreamDisconnect;
			// OnLoggedOn is a delegate field rather than an event, so the handler is combined by
			// hand.
			processor.OnLoggedOn = (Action<ZaltalixGateway>)Delegate.Combine(processor.OnLoggedOn, new Action<ZaltalixGateway>(this.OnProcessorLoggedOn));
			return processor;
		}

		/// <summary>
		/// Mirrors CreateProcessor. Delegate.Remove finds the handler even though a new delegate is
		/// built, because delegates compare equal by target and method.
		/// </summary>
		private void ReleaseProcessor(ZaltalixGateway proc)
		{
			proc.MessageNotified -= this.OnStreamMessage;
			proc.OnMessageSndRcv -= this.OnStreamMessageSndRcv;
			proc.VendorMessage -= this.OnStreamVendorMessage;
			proc.OnConnect -= this.OnStreamConnect;
			proc.OnDisconnect -= this.OnStreamDisconnect;
			proc.OnLoggedOn = (Action<ZaltalixGateway>)Delegate.Remove(proc.OnLoggedOn, new Action<ZaltalixGateway>(this.OnProcessorLoggedOn));
			proc.Dispose();
		}

		/// <summary>
		/// Makes one login attempt against a single address with a throw-away processor of mode
		/// None, and releases it before returning or rethrowing. An empty address gives a failed
		/// response without any connection. The timeout is the configured value, or 15000 ms when
		/// none was loaded.
		/// </summary>
		private LoginResponse FirstConnect(string address, string addiditionalVerificationPassword, ConnectionOptions additionlVerificationInfo)
		{
			if (string.IsNullOrEmpty(address))
			{
				return new LoginResponse(false);
			}
			ConnectionSettings connectionSettings = this.CreateConnectionSettings(address);
			connectionSettings.Timeout = (ClusterMsgProcessor.m_iFirstConnectionTimeOut ?? 15000);
			connectionSettings.AdditionalVerificationPassword = addiditionalVerificationPassword;
			connectionSettings.Options = additionlVerificationInfo;
			// On the first login there is no stored auth data and the token is null; later calls
			// send the token kept from the previous accepted login.
			connectionSettings.Token = this.m_addressAndAuthorizationData?.m_authAndAddresses?.AccessToken;
			ZaltalixGateway processor = this.CreateProcessor("FirstConnectProccessor", ServerConnectionMode.None);
			LoginResponse loginResponse;
			try
			{
				loginResponse = (LoginResponse)processor.Connect(connectionSettings);
			}
			catch
			{
				// Releasing before the rethrow keeps a failed processor from staying attached to
				// this instance's handlers.
				this.ReleaseProcessor(processor);
				throw;
			}
			// Overwritten on every attempt, so it holds the address and session id of the last
			// login tried.
			this.m_connectReconnectInfo = new ClusterLoginInfo
			{
				Address = address,
				UseSsl = connectionSettings.IsUseSsl(),
				SessionId = loginResponse.SessionId
			};
			// When the account must change its password, the registered callback decides. With no
			// callback, or one that returns false, the response is marked not acceptable and given
			// a FailReason, which Connect then logs and returns.
			if (loginResponse.Account.IsRequired)
			{
				Func<bool> onMustChangePassword = ClusterCallbacks.m_onMustChangePasswordProcedure;
				if (onMustChangePassword == null || !onMustChangePassword())
				{
					loginResponse.CanAccept(false);
					loginResponse.FailReason = "Can't change password";
				}
			}
			this.ReleaseProcessor(processor);
			return loginResponse;
		}

		/// <summary>
		/// Writes the message, then the tried addresses and the servers when they are given. Any
		/// exception is swallowed, so a logging failure never changes a connect result.
		/// </summary>
		private void LogConnectError(string messgage, List<string> connectAddressList, List<string> servers = null)
		{
			try
			{
				Utils.Log("ClusterMsgProcessor::ConnectError::" + messgage, new object[0]);
				if (connectAddressList != null)
				{
					string arg = string.Join(", ", connectAddressList.ToArray());
					Utils.Log(string.Format("ClusterMsgProcessor::ConnectionList::{0}", arg), new object[0]);
				}
				if (servers != null)
				{
					string arg2 = string.Join(", ", servers.ToArray());
					Utils.Log(string.Format("ClusterMsgProcessor::Servers::{0}", arg2), new object[0]);
				}
			}
			catch
			{
			}
		}

		public Connections.StatusBase Reconnect()
		{
			// Streams are closed with needDisconnect false, so listeners get no OnDisconnect
			// during a reconnect. The token is refreshed first, while the session is still
			// marked as logged on, so the new login uses the refreshed token.
			this.RefreshToken();
			this.CloseStreams(false);
			ClusterConnectResult connectResult = (ClusterConnectResult)this.Connect(this._savedParameters);
			// Only a failed result that carries the TokenExpired code tells the listener the
			// session has expired and is marked final. Any other failure is returned unchanged.
			if (!connectResult.IsConnected && connectResult.GetResultCode().HasValue)
			{
				if (connectResult.GetResultCode().Value == ConnectResultCode.TokenExpired)
				{
					this.SendSessionExpired();
					connectResult.IsFinal = true;
				}
			}
			return connectResult;
		}

		/// <summary>
		/// Drops an existing session first, which raises OnDisconnect. Any exception on the way is
		/// logged and turned into a failed result; streams already opened are not closed here.
		/// </summary>
		public Connections.StatusBase Connect(Connections.ParamsBase connectionsParameters)
		{
			try
			{
				if (this.Connected)
				{
					this.Disconnect(DisconnectReason.ByConnected);
				}
				this._savedParameters = (connectionsParameters as ClusterConnectParams);
				List<string> list = new List<string>();
				// The URL is split on spaces, semicolons and commas, dropping empty entries and
				// repeats but keeping order. Example: "a;b, a" gives the list a, b.
				char[] array = new char[]
				{
					' ',
					';',
					','
				};
				foreach (string text in this._savedParameters.Url.Split(array, StringSplitOptions.RemoveEmptyEntries))
				{
					if (!list.Contains(text))
					{
						list.Add(text);
					}
				}
				// Addresses are tried in order. The loop stops at the first answer that lists
				// cluster nodes. A response with a FailReason ends Connect at once, without trying
				// the next address.
				for (int j = 0; j < list.Count; j++)
				{
					string address = list[j];
					LoginResponse loginResponse = null;
					ConnectionOptions additionalVerificationInfo = new ConnectionOptions();
					string additionalVerificationPassword = null;
					bool flag = false;
					// Repeats FirstConnect with the latest verification password and account data.
					// The loop is left when the response is neither acceptable nor active, or when
					// it carries a code other than the two verification codes. Otherwise the user
					// is asked for a code. A missing callback, or a reply without a password, ends
					// Connect with a failure.
					do
					{
						loginResponse = this.FirstConnect(address, additionalVerificationPassword, additionalVerificationInfo);
						flag = (loginResponse.CanAccept() || loginResponse.Account.IsActive);
						if (!flag)
						{
							break;
						}
						ConnectResultCode? resultCode = loginResponse.GetResultCode();
						if (resultCode.HasValue && resultCode != ConnectResultCode.WrongVerificationCode && resultCode != ConnectResultCode.AdditionalVerificationRequired)
						{
							break;
						}
						if (resultCode == ConnectResultCode.WrongVerificationCode && ClusterCallbacks.m_onTokenInvalidAndShowMessage != null)
						{
							ClusterCallbacks.m_onTokenInvalidAndShowMessage(Charting.Localization2.Translate("screen.login.Wrong activation code. Please check code on your mail and try again."),
								Charting.Localization2.Translate("screen.login.Wrong activation code"));
						}
						Func<InputVerificationInfo, VerificationResult> onAdditionalVerification = ClusterCallbacks.m_onAdditionalVerification;
						if (onAdditionalVerification == null)
						{
							return new ClusterConnectResult(false, "Can't exist additional verification screen");
						}
						InputVerificationInfo inputVerificationInfo = new InputVerificationInfo
						{
							Token = loginResponse.Account.Name,
							TokenId = loginResponse.Account.Reference,
							OnCheckAddition = !loginResponse.Account.IsActive
						};
						additionalVerificationPassword = onAdditionalVerification(inputVerificationInfo)?.Password;
						// The account block from this response goes back as Options on the next
						// attempt, together with the password the user typed.
						additionalVerificationInfo = loginResponse.Account;
						if (additionalVerificationPassword == null)
						{
							return new ClusterConnectResult(false, "  ");
						}
					} while (flag);
					if (!string.IsNullOrEmpty(loginResponse.FailReason))
					{
						this.LogConnectError(loginResponse.FailReason, list, null);
						return loginResponse;
					}
					// Each answer that carries token info replaces the stored auth data. So
					// ConnectToServers uses the node list of the last such answer, which is the
					// first one that had nodes when the loop broke.
					if (loginResponse.TokenInfo != null)
					{
						this.m_addressAndAuthorizationData = new ClusterAuthData
						{
							m_authAndAddresses = loginResponse.TokenInfo,
							m_list = loginResponse.Instruments,
							m_address = address,
							m_useSsl = this._savedParameters.IsSsl,
							m_connectAddressList = list,
							m_isRoutedAddress = ClusterAddress.HasRoute(address)
						};
						// When this flag is set, ConnectToServers, ResolveUseSsl and
						// CreateHistoryStream turn SSL off for every stream except trade streams.
						this.m_noConvertConnection = loginResponse.IsAuthenticated;
					}
					if (loginResponse.Instruments.Count > 0)
					{
						break;
					}
				}
				return this.ConnectToServers();
			}
			catch (Exception ex)
			{
				Utils.Log("ClusterMsgProcessor::Connect::Error {0} during connection. Occured at {1}", new object[]
				{
					ex.Message,
					ex.StackTrace
				});
				Utils.LogException(ex);
				return new ClusterConnectResult(false);
			}
		}

		/// <summary>
		/// Checks the stored auth data in order: a node list, a token, at least one trade node and
		/// at least one quote node. Each missing item is logged and returned as a failed result
		/// with a FailReason, and no stream is opened.
		/// </summary>
		private Connections.StatusBase ConnectToServers()
		{
			List<SubscriptionEntry> list = this.m_addressAndAuthorizationData?.m_list;
			string text = this.m_addressAndAuthorizationData?.m_authAndAddresses?.AccessToken;
			bool useSSL = this.m_addressAndAuthorizationData != null && this.m_addressAndAuthorizationData.m_useSsl;
			List<string> list2;
			if (this.m_addressAndAuthorizationData == null)
			{
				list2 = new List<string>();
				list2.Add("Unknown ConnectAddressList");
			}
			else
			{
				list2 = this.m_addressAndAuthorizationData.m_connectAddressList;
			}
			List<string> array = list2;
			bool flag = this.m_addressAndAuthorizationData?.m_isRoutedAddress ?? false;
			if (list == null || list.Count == 0)
			{
				string text2 = "Not found working servers";
				this.LogConnectError(text2, array, null);
				// The message is shown translated when the localization table has a key for it,
				// and as is otherwise.
				string text3 = Charting.Localization2.HasKey("AdditionalProperty." + text2) ? Charting.Localization2.Translate("AdditionalProperty." + text2) : text2;
				ClusterConnectResult connectResult = new ClusterConnectResult(false);
				connectResult.FailReason = text3;
				return connectResult;
			}
			if (string.IsNullOrEmpty(text))
			{
				this.LogConnectError("Token not exist", array, null);
				ClusterConnectResult connectResult2 = new ClusterConnectResult(false);
				connectResult2.FailReason = "Token not exist";
				return connectResult2;
			}
			if (list.Count((SubscriptionEntry x) => x.GetConnectionMode() == ServerConnectionMode.Trade) == 0)
			{
				this.LogConnectError("No trade connections available", array, null);
				return new ClusterConnectResult(false, "No trade connections available");
			}
			if (list.Count((SubscriptionEntry x) => x.GetConnectionMode() == ServerConnectionMode.Quote) == 0)
			{
				this.LogConnectError("No quote connections available", array, null);
				return new ClusterConnectResult(false, "No quote connections available");
			}
			string item_error = "";
			// History nodes are left out here, because CreateHistoryStream opens its own stream
			// for each history request.
			list = (from x in list
					where x.GetConnectionMode() != ServerConnectionMode.History
					select x).ToList<SubscriptionEntry>();
			list.Sort();
			// The first trade stream takes the place of a default processor that is not connected
			// (ConnectToNode), so that one is released here: the processor made in the constructor,
			// or the last session's trade stream, which CloseStreams has released already.
			if (this._firstConnectionProcessor != null && !this._firstConnectionProcessor.Connected)
			{
				this.ReleaseProcessor(this._firstConnectionProcessor);
			}
			bool success = false;
			// Holds the number of streams about to be opened, so the registry knows how many
			// streams this session has.
			this.m_pMessagesProcessorSelector.ExpectedStreams = list.Count;
			List<NodeConnectTask> list3 = new List<NodeConnectTask>();
			for (int i = 0; i < list.Count; i++)
			{
				// With m_noConvertConnection set, only trade nodes keep the saved SSL flag.
				// Example: with IsSsl true, a trade node gets its SSL URL and a quote node its
				// plain one.
				bool isUseSSLCorrect = (!this.m_noConvertConnection || list[i].GetConnectionMode() == ServerConnectionMode.Trade) ? useSSL : false;
				string text5 = list[i].GetUrl(isUseSSLCorrect);
				// For a routed address, each node URL is wrapped by BuildAddress using the saved
				// SSL flag, not the per-node value.
				if (flag)
				{
					text5 = ClusterAddress.BuildAddress(text5, useSSL);
				}
				NodeConnectTask task = new NodeConnectTask(text5, text, list[i]);
				// Each node connects on its own worker thread. When StartThread returns null, that
				// node is left out of both the wait and the result check.
				task.WorkerThread = ThreadHelper.StartThread(new WaitCallback(this.ConnectNode), task);
				if (task.WorkerThread != null)
				{
					list3.Add(task);
				}
			}
			// Waits for every worker before reading any result. The only time limit is the 10000
			// ms login timeout that ConnectToNode sets for each node.
			for (int j = 0; j < list3.Count; j++)
			{
				list3[j].WorkerThread.Join();
			}
			// success becomes true when any node connected. The scan stops at the first node that
			// reported an error, so one failed node is enough to fail the whole connect.
			for (int k = 0; k < list3.Count; k++)
			{
				NodeConnectTask task2 = list3[k];
				LoginResponse result = task2.Result;
				if (task2.Result.IsConnected)
				{
					success |= result.IsConnected;
				}
				if (!string.IsNullOrEmpty(task2.Error))
				{
					item_error = task2.Error;
					break;
				}
			}
			// m_bInited is set only by a trade stream's logon. Without it, all opened streams are
			// closed again and the generic data-stream error is reported as a cluster
			// configuration error. When a trade stream did log on but another node failed, the
			// failure is returned and the open streams stay up.
			if (!this.m_bInited || !string.IsNullOrEmpty(item_error))
			{
				if (!this.m_bInited && item_error == "connect.connection.datastream.error")
				{
					item_error = "Cluster configuration error";
				}
				if (!this.m_bInited)
				{
					this.CloseStreams(false);
				}
				this.LogConnectError(item_error, array, null);
				ClusterConnectResult connectResult4 = new ClusterConnectResult(false);
				connectResult4.FailReason = item_error;
				return connectResult4;
			}
			// Reached when a trade stream logged on and no node reported an error, yet no result
			// reported a connection.
			if (!success)
			{
				this.LogConnectError("Some error was occured, check SingleMessageProcessor errors", array, null);
				ClusterConnectResult connectResult3 = new ClusterConnectResult(false);
				connectResult3.FailReason = "connect.connection.datastream.error";
				connectResult3.IsTimedOut = false;
				return connectResult3;
			}
			return new ClusterConnectResult(true);
		}

		/// <summary>
		/// Only trade-mode processors count. The first one to log on sets m_bInited under the lock
		/// and raises OnConnect once; later trade logons are ignored until CloseStreams resets the
		/// flag. OnConnect runs outside the lock, on the logging-on processor's thread.
		/// </summary>
		private void OnProcessorLoggedOn(ZaltalixGateway selviFenMsgProcessor)
		{
			if (selviFenMsgProcessor.Mode != ServerConnectionMode.Trade)
			{
				return;
			}
			lock (this.m_loggedOnLock)
			{
				if (this.m_bInited)
				{
					return;
				}
				this.m_bInited = true;
			}
			if (this.OnConnect != null)
			{
				this.OnConnect(this);
			}
		}

		/// <summary>
		/// The reason is not used. Nothing happens unless a trade stream has logged on.
		/// </summary>
		public void Disconnect(DisconnectReason reason)
		{
			if (this.Connected)
			{
				this.CloseStreams(true);
			}
		}

		/// <summary>
		/// Locks this instance with TryEnter. If another thread holds that lock, the call returns
		/// without releasing any stream, without resetting m_bInited and without raising
		/// OnDisconnect.
		/// </summary>
		private void CloseStreams(bool needDisconnect)
		{
			if (Monitor.TryEnter(this))
			{
				try
				{
					lock (this.m_pMessagesProcessorSelector.m_vendorStreamsList)
					{
						// Each registered stream is released, so its handlers are gone before the
						// registry is cleared.
						foreach (IVendorObject stream in this.m_pMessagesProcessorSelector.m_vendorStreamsList.Keys)
						{
							ZaltalixGateway processor = stream as ZaltalixGateway;
							if (processor != null)
							{
								this.ReleaseProcessor(processor);
							}
						}
					}
					this.m_pMessagesProcessorSelector.Clear();
				}
				catch (Exception ex)
				{
					Utils.LogException(ex);
				}
				// The flag is reset even when releasing a stream threw. Reconnect passes false
				// here so that no OnDisconnect is raised while it reconnects.
				this.m_bInited = false;
				if (needDisconnect && this.OnDisconnect != null)
				{
					this.OnDisconnect(this);
				}
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// True from the first trade logon until CloseStreams runs.
		/// </summary>
		public bool Connected
		{
			get
			{
				return this.m_bInited;
			}
		}

		/// <summary>
		/// The rules reach only the first processor, not the node streams registered in
		/// m_pMessagesProcessorSelector.
		/// </summary>
		public void InitRules(com.TalnoNor.Trading.cache.Rules ruleSet)
		{
			if (this._firstConnectionProcessor != null)
			{
				this._firstConnectionProcessor.InitRules(ruleSet);
			}
		}

		public string VendorName
		{
			get
			{
				return "ZALTALIX";
			}
		}

		/// <summary>
		/// Only stored here; none of the routing in this class reads it.
		/// </summary>
		public ServerConnectionMode Mode
		{
			get
			{
				return this._mode;
			}
			set
			{
				this._mode = value;
			}
		}

		public event ConnectionHandler OnConnect;

		public event ConnectionHandler OnDisconnect;

		public event Connections.TraceMessageHandler OnMessageSndRcv;

		protected void RaiseMessageSndRcv(MessageFlow msgType)
		{
			if (this.OnMessageSndRcv != null)
			{
				this.OnMessageSndRcv(this, msgType);
			}
		}

		/// <summary>
		/// Holds one listener only: AddListener replaces it, and RemoveListener clears it whatever
		/// argument is passed.
		/// </summary>
		public void RemoveListener(App.Alerts.ConnectionBase listener)
		{
			this._oExternalMessageListener = null;
		}

		public void AddListener(App.Alerts.ConnectionBase listener)
		{
			this._oExternalMessageListener = listener;
		}

		public void ForwardToListener(Message message)
		{
			if (this._oExternalMessageListener != null)
			{
				this._oExternalMessageListener.newMessage(this, message);
			}
		}

		public event Connections.ConnectionMessageHandler VendorMessage;

		/// <summary>
		/// Messages of the listed types go to _firstConnectionProcessor and are dropped when it is
		/// null; all others go through RouteRequest. A changed password is saved only after sending
		/// and only when the request reports CHPWD_OK. CreateConnectionSettings copies it into
		/// every later connection.
		/// </summary>
		public void SendMessageToVendor(Connections.TerminalMessage message)
		{
			// The session's property bag, the ping time, the history reload id, the alert requests and the
			// portfolio statistics, portfolio model and account groups (metadata) requests, the dividends requests, an
			// option position's exercise, a reserved withdrawal, a close-account request, a password change, a
			// transfer and an algorithm's subscription go to the first (trade) stream, as any request of no account or node.
			if (message is Connections.PropertyBagMessage || message is Connections.PingRequest || message is Connections.TradeMessage2
				|| message is Connections.AlertRaisedMessage || message is Connections.AlertChangedMessage || message is Connections.AlertCancelCommand
				|| message is Connections.PortfolioStatisticsRequest || message is Connections.SystemModelMessage || message is Connections.OutputEnvelope
				|| message is Connections.HistoryRangeRequest || message is Connections.PositionStatusMessage
				|| message is global::Connection.ReserveWithdrawOperation || message is Connections.AccountStateRequest
				|| message is global::Screens.PasswordChangeRequest || message is global::Transfers.TransferRequest
				|| message is Connections.AlgorithmSubscribeMessage)
				this._firstConnectionProcessor?.SendMessageToVendor(message);
			else
				this.RouteRequest(message);
			// A changed login password (not the trading password) is the one the session's later connections (history
			// streams, a reconnect) log on with.
			if (message is global::Screens.PasswordChangeRequest passwordChange && !(message is global::Screens.TradingPasswordChangeRequest)
				&& passwordChange.GetErr() == global::Screens.ChangeResult.CHPWD_OK)
				this._savedParameters.Protocol = passwordChange.NewPassword;
		}

		/// <summary>
		/// Sends a request to the stream of its account or node, or by its type
		/// (ClusterMsgProcessor.Requests.cs).
		/// </summary>
		partial void RouteRequest(Connections.TerminalMessage message);

		/// <summary>
		/// Renews the cluster's access token shortly before it expires (ClusterMsgProcessor.Requests.cs).
		/// </summary>
		partial void RefreshToken();

		/// <summary>
		/// Disconnects first when connected, which raises OnDisconnect. It then releases the first
		/// processor and any streams still registered, and stops the token timer. An exception is
		/// logged, and the steps after it in the try block are skipped.
		/// </summary>
		public void Dispose()
		{
			if (this.Connected)
			{
				this.Disconnect(DisconnectReason.ByConnected);
			}
			try
			{
				if (this._firstConnectionProcessor != null)
				{
					this.ReleaseProcessor(this._firstConnectionProcessor);
					this._firstConnectionProcessor = null;
				}
				lock (this.m_pMessagesProcessorSelector.m_vendorStreamsList)
				{
					// The Keys are cast to ZaltalixGateway here, so any other stream type in the
					// list would throw.
					foreach (ZaltalixGateway processor in this.m_pMessagesProcessorSelector.m_vendorStreamsList.Keys)
					{
						this.ReleaseProcessor(processor);
					}
					this.m_pMessagesProcessorSelector.m_vendorStreamsList.Clear();
				}
				this.StopTokenTimer();
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		public bool SubscribeQuote(QuoteSubscription subscribeVendorMessage)
		{
			return this.ChangeQuoteSubscription(subscribeVendorMessage, true);
		}

		public bool UnSubscribeQuote(QuoteSubscription subscribeVendorMessage)
		{
			return this.ChangeQuoteSubscription(subscribeVendorMessage, false);
		}

		/// <summary>
		/// Groups the items by the stream whose mapping holds each instrument's quote route, then
		/// sends each stream one list of its own items. Items with no matching stream are logged
		/// and skipped. The result is true even when nothing was sent. Example: routes 3, 3, 7,
		/// with stream A mapped to 3 and B to 7, send two items to A and one to B.
		/// </summary>
		private bool ChangeQuoteSubscription(QuoteSubscription subscribeVendorMessage, bool subscribe)
		{
			Dictionary<Connections.IQuoteSession, SubscriptionBatch> dictionary = new Dictionary<Connections.IQuoteSession, SubscriptionBatch>();
			for (int i = 0; i < subscribeVendorMessage.Count; i++)
			{
				int quoteRouteId = subscribeVendorMessage[i].Instrument.QuoteRouteId;
				Connections.IQuoteSession streamSubscribedForQuoteRouteId = this.GetStreamSubscribedForQuoteRouteId(quoteRouteId);
				if (streamSubscribedForQuoteRouteId == null)
				{
					Utils.Log(string.Format("Not found quote stream for quote route: {0} Instrument description: {1}", quoteRouteId, subscribeVendorMessage[i].Instrument), new object[0]);
				}
				else
				{
					SubscriptionBatch batch = null;
					dictionary.TryGetValue(streamSubscribedForQuoteRouteId, out batch);
					if (batch == null)
					{
						dictionary[streamSubscribedForQuoteRouteId] = (batch = new SubscriptionBatch());
					}
					batch.Items.Add(subscribeVendorMessage[i]);
				}
			}
			foreach (Connections.IQuoteSession quoteStream in dictionary.Keys)
			{
				ClusterMsgProcessor.QuoteSubscriptionHelper helper = new ClusterMsgProcessor.QuoteSubscriptionHelper();
				SubscriptionBatch batch2 = dictionary[quoteStream];
				helper.Subscription = new QuoteSubscription();
				batch2.Items.ForEach(new Action<QuoteSubscriptionItem>(helper.AddInstrument));
				if (subscribe)
				{
					quoteStream.SubscribeQuote(helper.Subscription);
				}
				else
				{
					quoteStream.UnSubscribeQuote(helper.Subscription);
				}
			}
			return true;
		}

		/// <summary>
		/// Stamps the cluster token on the request and runs it on a stream made for this one call,
		/// disposed when the call ends. With no history stream, the result is an empty list.
		/// </summary>
		public List<Charting3.BaseInterval> GetHistory(HistoryParams historyParams)
		{
			historyParams.SetClusterToken(this.m_addressAndAuthorizationData?.m_authAndAddresses?.AccessToken);
			using (ZaltalixGateway historyStream = this.CreateHistoryStream())
			{
				return historyStream?.GetHistory(historyParams) ?? new List<Charting3.BaseInterval>();
			}
		}

		/// <summary>
		/// Without stored auth data, a stream is returned only in script-agent mode, and that
		/// stream is created but never connected. Otherwise the first history node is used. SSL
		/// follows the first processor's server info, but m_noConvertConnection turns it off, and a
		/// routed address is wrapped as in ConnectToServers.
		/// </summary>
		private ZaltalixGateway CreateHistoryStream()
		{
			if (this.m_addressAndAuthorizationData == null || this.m_addressAndAuthorizationData.m_list == null)
			{
				if (Utils.m_bLoadScriptAgent)
				{
					return this.CreateProcessor("HistoryStream::ScriptAgent", ServerConnectionMode.History);
				}
				return null;
			}
			List<SubscriptionEntry> list = this.m_addressAndAuthorizationData.m_list.Where((SubscriptionEntry x) => x.GetConnectionMode() == ServerConnectionMode.History).ToList<SubscriptionEntry>();
			if (list.Count == 0)
			{
				return null;
			}
			SubscriptionEntry connect = list[0];
			bool flag = this._firstConnectionProcessor != null && this._firstConnectionProcessor.ServerInfo != null && this._firstConnectionProcessor.ServerInfo.UseSsl;
			if (this.m_noConvertConnection)
			{
				flag = false;
			}
			string trueAddress = connect.GetUrl(flag);
			if (this.m_addressAndAuthorizationData.m_isRoutedAddress)
			{
				trueAddress = ClusterAddress.BuildAddress(trueAddress, flag);
			}
			ZaltalixGateway processor = this.CreateProcessor("HistoryStream::" + trueAddress, ServerConnectionMode.History);
			// Reuses the session id of the first registered stream whose SessionId is not
			// int.MaxValue. When no such stream exists, the new stream keeps its own id.
			int? num = this.m_pMessagesProcessorSelector.m_vendorStreamsList.Keys
				.Select((IVendorObject x) => x as ZaltalixGateway)
				.Where((ZaltalixGateway y) => y != null && y.SessionId != int.MaxValue)
				.Select((ZaltalixGateway z) => (int?)z.SessionId)
				.FirstOrDefault<int?>();
			if (num.HasValue)
			{
				processor.Session.SessionId = num.Value;
			}
			ConnectionSettings connectionSettings = this.CreateConnectionSettings(trueAddress);
			connectionSettings.SetUseSsl(flag);
			// The connect is only begun, and the stream is returned right away.
			processor.Session.BeginConnect(null, connectionSettings);
			return processor;
		}

		/// <summary>
		/// A request without an account goes to the first processor. Otherwise ClusterNode must
		/// hold the key GetStreamKey gives for the target stream, the key ProcessMessage stamps on
		/// tagged messages. With no matching stream the result is null and nothing is sent.
		/// </summary>
		public OrderResult PlaceOrder(PlaceOrderRequest placeOrderMessage)
		{
			Account account = placeOrderMessage.Account;
			Connections.TradeSession nDestStream;
			if (account == null)
			{
				nDestStream = this._firstConnectionProcessor;
			}
			else
			{
				nDestStream = this.FindStreamByKey(account.ClusterNode);
			}
			if (nDestStream == null)
			{
				return null;
			}
			return nDestStream.PlaceOrder(placeOrderMessage);
		}

		/// <summary>
		/// The account of the order to cancel, looked up in the terminal's order stores when the
		/// request names none (ClusterMsgProcessor.Requests.cs).
		/// </summary>
		partial void FindOrderAccount(App.Messages.GroupedOrderMessage cancelOrderMessage, ref Account account);

		/// <summary>
		/// Same routing as PlaceOrder, except that a request without an account first tries
		/// FindOrderAccount.
		/// </summary>
		public OrderResult CancelOrder(App.Messages.GroupedOrderMessage cancelOrderMessage)
		{
			Account account = cancelOrderMessage.Account;
			if (account == null)
			{
				this.FindOrderAccount(cancelOrderMessage, ref account);
			}
			Connections.TradeSession nDestStream;
			if (account == null)
			{
				nDestStream = this._firstConnectionProcessor;
			}
			else
			{
				nDestStream = this.FindStreamByKey(account.ClusterNode);
			}
			if (nDestStream == null)
			{
				return null;
			}
			return nDestStream.CancelOrder(cancelOrderMessage);
		}

		/// <summary>
		/// Same routing as PlaceOrder, for closing a position.
		/// </summary>
		public OrderResult ClosePosition(App.Messages.OrderDetailsMessage closePositionMessage)
		{
			Account account = closePositionMessage.Account;
			Connections.TradeSession nDestStream;
			if (account == null)
			{
				nDestStream = this._firstConnectionProcessor;
			}
			else
			{
				nDestStream = this.FindStreamByKey(account.ClusterNode);
			}
			if (nDestStream == null)
			{
				return null;
			}
			return nDestStream.ClosePosition(closePositionMessage);
		}

		/// <summary>
		/// Same routing as PlaceOrder, for rolling back a position.
		/// </summary>
		public OrderResult RollbackPosition(App.Messages.DefaultSideOrderMessage rollbackPositionMessage)
		{
			Account account = rollbackPositionMessage.Account;
			Connections.TradeSession nDestStream;
			if (account == null)
			{
				nDestStream = this._firstConnectionProcessor;
			}
			else
			{
				nDestStream = this.FindStreamByKey(account.ClusterNode);
			}
			if (nDestStream == null)
			{
				return null;
			}
			return nDestStream.RollbackPosition(rollbackPositionMessage);
		}

		/// <summary>
		/// Same routing as PlaceOrder, for replacing an order.
		/// </summary>
		public OrderResult ReplaceOrder(App.Messages.ModifyOrderMessage replaceOrderMessage)
		{
			Account account = replaceOrderMessage.Account;
			Connections.TradeSession nDestStream;
			if (account == null)
			{
				nDestStream = this._firstConnectionProcessor;
			}
			else
			{
				nDestStream = this.FindStreamByKey(account.ClusterNode);
			}
			if (nDestStream == null)
			{
				return null;
			}
			return nDestStream.ReplaceOrder(replaceOrderMessage);
		}

		/// <summary>
		/// Answers with an empty report when there is no first processor.
		/// </summary>
		public OrderReport GetReport(ReportParams paramsTable)
		{
			if (this._firstConnectionProcessor == null)
			{
				return new OrderReport();
			}
			return this._firstConnectionProcessor.GetReport(paramsTable);
		}

		/// <summary>
		/// The request is dropped without notice when there is no first processor.
		/// </summary>
		public void GetMargin(OrderParameters.OrderParameterSet requests)
		{
			this._firstConnectionProcessor?.GetMargin(requests);
		}

		private void OnStreamMessage(IVendorObject sender, Message message)
		{
			this.ProcessMessage(sender, message);
		}

		private void OnStreamMessageSndRcv(Connections.ConnectionEndpoint sender, MessageFlow messageType)
		{
			this.RaiseMessageSndRcv(messageType);
		}

		private void OnStreamVendorMessage(object sender, Hashtable message)
		{
			if (this.VendorMessage != null)
			{
				this.VendorMessage(this, message);
			}
		}

		/// <summary>
		/// Any single stream that drops tears down the whole session: CloseStreams(true) releases
		/// every stream and raises OnDisconnect once.
		/// </summary>
		private void OnStreamDisconnect(Connections.ConnectionEndpoint sender)
		{
			this.Disconnect(DisconnectReason.ByNodeDisconnected);
		}

		/// <summary>
		/// Left empty because the session counts as connected only when a trade stream logs on
		/// (OnProcessorLoggedOn), not when a stream connects.
		/// </summary>
		private void OnStreamConnect(Connections.ConnectionEndpoint sender)
		{
		}

		/// <summary>
		/// Handles each stream's messages on that stream's thread and dispatches on the message
		/// code. Some codes are forwarded as they are, some are stamped with the sender's key, some
		/// pass only from quote streams, one updates the quote route map first, and codes 10, 15
		/// and 255 are never forwarded.
		/// </summary>
		private void ProcessMessage(IVendorObject sender, Message message)
		{
			switch (message.Code)
			{
				case 314:
					// A history stream opened for one request takes no part in the login's block
					// transfer: its connect's start marker would leave the listener not ready.
					if (sender.Mode == ServerConnectionMode.History && (((App.Messages2.PropertyMessage)message).name ?? string.Empty).EndsWith("blocktransfer"))
					{
						return;
					}
					// The block-transfer end marker is forwarded only once every stream has
					// reported it, so the listener sees one marker for the whole cluster.
					// Each stream's messages come on its own thread: marking and checking are one step, so
					// that of two streams ending at once only the later one forwards the marker.
					if (((App.Messages2.PropertyMessage)message).name == "finishblocktransfer")
					{
						lock (this.m_pMessagesProcessorSelector.m_vendorStreamsList)
						{
							// Records that the sender has finished. IsTransferFinished then tells
							// whether all the streams have.
							this.m_pMessagesProcessorSelector.MarkTransferFinished(sender);
							if (!this.m_pMessagesProcessorSelector.IsTransferFinished())
							{
								return;
							}
						}
					}
					this.ForwardToListener(message);
					return;
				case 14:
				case 17:
				case 27:
				case 28:
				case 50:
				case 51:
				case 106:
					// Stamped with the key that FindStreamByKey compares, so a later request
					// carrying this value reaches the stream that sent the message.
					message.ClusterNode = this.GetStreamKey(sender);
					this.ForwardToListener(message);
					return;
				case 1:
				case 87:
				case 102:
				case 103:
				case 107:
				case 113:
				case 114:
					// Tests the Quote bit of the mode. Messages of these codes from any other
					// stream leave the switch through break and are dropped.
					if ((sender.Mode & ServerConnectionMode.Quote) != ServerConnectionMode.Quote)
					{
						break;
					}
					this.ForwardToListener(message);
					return;
				case 105:
					IClusterPositionReport clusterPositionReport = (IClusterPositionReport)message;
					// The route map is updated before the listener sees the message, so a
					// subscription the listener starts in reply already finds its stream.
					this.RegisterQuoteRoute(clusterPositionReport);
					this.ForwardToListener(message);
					return;
				case 10:
				case 15:
				case 255:
					break;
				default:
					this.ForwardToListener(message);
					break;
			}
		}

		/// <summary>
		/// Returns the first stream, in key order, whose mapping lists the route id, or null when
		/// none does.
		/// </summary>
		private Connections.IQuoteSession GetStreamSubscribedForQuoteRouteId(int quoteRouteId)
		{
			lock (this.m_pMessagesProcessorSelector.m_messagesProcessorAndVendorStreamsList)
			{
				foreach (IVendorObject stream in this.m_pMessagesProcessorSelector.m_messagesProcessorAndVendorStreamsList.Keys)
				{
					if (this.m_pMessagesProcessorSelector.m_messagesProcessorAndVendorStreamsList[stream].m_afterFirstQuoteRouteIDs.Contains(quoteRouteId))
					{
						return stream;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Copies the keys into a new array, so the caller can loop over it while streams are added
		/// or removed.
		/// </summary>
		internal IVendorObject[] GetStreamsSnapshot()
		{
			IVendorObject[] array = new IVendorObject[this.m_pMessagesProcessorSelector.m_vendorKeyStreamDictionary.Count];
			this.m_pMessagesProcessorSelector.m_vendorKeyStreamDictionary.Keys.CopyTo(array, 0);
			return array;
		}

		internal IVendorObject[] GetQuoteStreams()
		{
			IVendorObject[] array = new IVendorObject[this.m_pMessagesProcessorSelector.m_messagesProcessorAndVendorStreamsList.Count];
			this.m_pMessagesProcessorSelector.m_messagesProcessorAndVendorStreamsList.Keys.CopyTo(array, 0);
			return array;
		}

		/// <summary>
		/// Scans every stream and compares its key string. An unknown key gives null, which the
		/// order methods turn into a null result.
		/// </summary>
		private IVendorObject FindStreamByKey(string key)
		{
			lock (this.m_pMessagesProcessorSelector.m_vendorKeyStreamDictionary)
			{
				foreach (IVendorObject stream in this.m_pMessagesProcessorSelector.m_vendorKeyStreamDictionary.Keys)
				{
					if (this.GetStreamKey(stream) == key)
					{
						return stream;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The key is the decimal string of the object's hash code, so it belongs to one processor
		/// object. After a reconnect the new processors have keys of their own.
		/// </summary>
		private string GetStreamKey(IVendorObject stream)
		{
			if (stream == null)
			{
				return "";
			}
			return stream.GetHashCode().ToString();
		}

		/// <summary>
		/// Worker-thread entry. Result and Error are written into the task and read by
		/// ConnectToServers only after Join.
		/// </summary>
		private void ConnectNode(object obj)
		{
			NodeConnectTask task = (NodeConnectTask)obj;
			task.Result = this.ConnectToNode(task.Address, task.Node, task.Token, out task.Error);
		}

		/// <summary>
		/// Registers the processor under its node id before connecting, so it is already in the
		/// registry when messages arrive during its login.
		/// </summary>
		private LoginResponse ConnectToNode(string address, SubscriptionEntry clusterNodeGroup, string token, out string error)
		{
			ServerConnectionMode result = clusterNodeGroup.GetConnectionMode();
			int id = clusterNodeGroup.GetNodeId();
			error = "";
			ZaltalixGateway processor = this.CreateProcessor(address, result);
			this.m_pMessagesProcessorSelector.AddStream(processor, id);
			this.m_pMessagesProcessorSelector[processor].m_strAddress = address;
			ConnectionSettings connectionSettings = this.CreateConnectionSettings(address);
			connectionSettings.Timeout = 10000;
			connectionSettings.Token = token;
			// The test runs before this processor connects. With several trade nodes connecting at
			// once, which one ends up as the first processor depends on thread timing.
			if (result == ServerConnectionMode.Trade && (this._firstConnectionProcessor == null || !this._firstConnectionProcessor.Connected))
			{
				this._firstConnectionProcessor = processor;
			}
			// When SSL ends up off for a routed address, the address is rebuilt as its single
			// plain address.
			connectionSettings.SetUseSsl(this.ResolveUseSsl(address, connectionSettings.IsUseSsl(), result));
			if (!connectionSettings.IsUseSsl() && ClusterAddress.HasRoute(address))
			{
				connectionSettings.SetAddress(ClusterAddress.BuildAddress(ClusterAddress.SingleAddress(address), false));
			}
			LoginResponse loginResponse = (LoginResponse)processor.Connect(connectionSettings);
			if (!loginResponse.IsConnected)
			{
				// Any FailReason becomes this node's error, which fails the whole connect in
				// ConnectToServers.
				error = loginResponse.FailReason;
			}
			loginResponse.ConnectionMode = result;
			return loginResponse;
		}

		/// <summary>
		/// Keeps the given flag when SSL is off and the address is not routed, or when there is no
		/// node list. Otherwise it scans the nodes: a node whose primary URL equals the address
		/// ends the scan, and a node with no primary URL whose fallback URL equals the address
		/// gives false. After the scan, quote streams get false when m_noConvertConnection is set.
		/// </summary>
		private bool ResolveUseSsl(string address, bool useSSL, ServerConnectionMode connMode)
		{
			if (!useSSL && !ClusterAddress.HasRoute(address))
			{
				return useSSL;
			}
			if (this.m_addressAndAuthorizationData == null || this.m_addressAndAuthorizationData.m_list == null)
			{
				return useSSL;
			}
			string text = address;
			if (this.m_addressAndAuthorizationData.m_isRoutedAddress)
			{
				text = ClusterAddress.SingleAddress(address);
			}
			foreach (SubscriptionEntry connect in this.m_addressAndAuthorizationData.m_list)
			{
				string text2 = connect.FindUrl(useSSL);
				if (text2 == text)
				{
					break;
				}
				if (string.IsNullOrEmpty(text2))
				{
					text2 = connect.FindFallbackUrl(useSSL);
					if (!string.IsNullOrEmpty(text2) && text2 == text)
					{
						return false;
					}
				}
			}
			if (this.m_noConvertConnection && (connMode & ServerConnectionMode.Quote) == ServerConnectionMode.Quote)
			{
				return false;
			}
			return useSSL;
		}

		/// <summary>
		/// Ignores routes that are not enabled. Without node groups, the route is added to every
		/// quote mapping, unless some mapping already lists it. With groups, it is added once to
		/// each mapping whose node id matches a group.
		/// </summary>
		private void RegisterQuoteRoute(IClusterPositionReport rm)
		{
			if (!rm.IsRouteEnabled)
			{
				return;
			}
			List<SubscriptionEntry> list = rm.NodeGroups;
			if (list == null || list.Count == 0)
			{
				lock (this.m_pMessagesProcessorSelector.m_messagesProcessorAndVendorStreamsList)
				{
					foreach (IVendorObject stream in this.m_pMessagesProcessorSelector.m_messagesProcessorAndVendorStreamsList.Keys)
					{
						if (this.m_pMessagesProcessorSelector.m_messagesProcessorAndVendorStreamsList[stream].m_afterFirstQuoteRouteIDs.Contains(rm.RouteId))
						{
							return;
						}
					}
					foreach (IVendorObject stream2 in this.m_pMessagesProcessorSelector.m_messagesProcessorAndVendorStreamsList.Keys)
					{
						this.m_pMessagesProcessorSelector.m_messagesProcessorAndVendorStreamsList[stream2].m_afterFirstQuoteRouteIDs.Add(rm.RouteId);
					}
					return;
				}
			}
			lock (this.m_pMessagesProcessorSelector.m_messagesProcessorAndVendorStreamsList)
			{
				foreach (IVendorObject keyDest in this.m_pMessagesProcessorSelector.m_messagesProcessorAndVendorStreamsList.Keys)
				{
					StreamMapping mapping = this.m_pMessagesProcessorSelector.m_messagesProcessorAndVendorStreamsList[keyDest];
					for (int i = 0; i < list.Count; i++)
					{
						if (list[i].GetNodeId() == mapping.m_nMapping && !mapping.m_afterFirstQuoteRouteIDs.Contains(rm.RouteId))
						{
							mapping.m_afterFirstQuoteRouteIDs.Add(rm.RouteId);
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies the saved connect parameters, including a password saved after a change, and then
		/// sets the address. Connect must have stored _savedParameters first; otherwise CopyTo is
		/// called on null.
		/// </summary>
		private ConnectionSettings CreateConnectionSettings(string address)
		{
			ConnectionSettings connectionSettings = new ConnectionSettings();
			this._savedParameters.CopyTo(connectionSettings);
			connectionSettings.SetAddress(address);
			return connectionSettings;
		}

		/// <summary>
		/// The first tick comes ten seconds after construction and then every ten seconds, on a
		/// thread-pool thread.
		/// </summary>
		private void StartTokenTimer()
		{
			this.m_tokenTimer = new Timer(new TimerCallback(this.OnTokenTimer));
			this.m_tokenTimer.Change(10000, 10000);
		}

		/// <summary>
		/// Stops further ticks before disposing the timer. Only Dispose calls this.
		/// </summary>
		private void StopTokenTimer()
		{
			this.m_tokenTimer.Change(-1, -1);
			this.m_tokenTimer.Dispose();
			this.m_tokenTimer = null;
		}

		private void OnTokenTimer(object o)
		{
			this.RefreshToken();
		}

		/// <summary>
		/// Tells the listener the session has expired (ClusterMsgProcessor.Requests.cs).
		/// </summary>
		partial void SendSessionExpired();

		/// <summary>
		/// Reads the timeout from the localization table. An empty or non-numeric value leaves it
		/// null, so FirstConnect uses 15000 ms. Example: "20000" gives a 20-second first login.
		/// </summary>
		private static void LoadFirstConnectionTimeOut()
		{
			try
			{
				string text = Charting.Localization2.Translate("general.FirstConnectionTimeOutInMilliseconds");
				int value;
				if (!string.IsNullOrEmpty(text) && int.TryParse(text, out value))
				{
					ClusterMsgProcessor.m_iFirstConnectionTimeOut = new int?(value);
				}
			}
			catch (Exception ex)
			{
				Utils.Log("Error", new object[]
				{
					"ClusterMsgProcessor::LoadTimeOut::" + ex.Message
				});
			}
		}

		private sealed partial class QuoteSubscriptionHelper
		{
			internal QuoteSubscription Subscription;

			public QuoteSubscriptionHelper()
			{
			}

			/// <summary>
			/// Gives List.ForEach a method group that adds each item to the list being built for
			/// one stream.
			/// </summary>
			internal void AddInstrument(QuoteSubscriptionItem x)
			{
				this.Subscription.Add(x);
			}
		}
	}
}
