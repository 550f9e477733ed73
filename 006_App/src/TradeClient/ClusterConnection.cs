/*
 * Presents a cluster of FIX nodes to the rest of the client as one data, quote, trade and history
 * provider. Connect logs in to each listed address in turn through a short-lived processor,
 * handling verification prompts, until a node returns a token and a server list.
 * GetConnectByTokenResult then opens one FixMsgProcessor per trade and quote server on pool
 * threads, registers each in connectionManager, and keeps the last trade processor as the default
 * route. Orders and account requests go to the trade stream whose hash-code string matches the
 * account's ClusterNode, and quote requests go to the stream that has claimed the quote route id.
 * Messages from every processor pass through InputProcessorMessage to the single listener, while a
 * timer refreshes the token near expiry and Disconnect tears every stream down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LorbeVik.Connection;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons.connection;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using App.Messaging;

namespace TradeClient
{
	internal class ClusterConnection : IDataProvider, IQuoteMsgProvider, IVendorMsgProvider, IDisposable, ITradeMsgProvider, IHistoryProvider
	{
		/// <summary>
		/// Default trade route, used when a request has no account or its account is not cached.
		/// The constructor sets a placeholder and GetConnectByTokenResult replaces it with the last
		/// trade server's processor.
		/// </summary>
		private FixMsgProcessor tradeStreamProccessor;

		/// <summary>
		/// Passed to every FixMsgProcessor this class creates.
		/// </summary>
		private readonly DataProviderHost owner;

		/// <summary>
		/// Copied from the login result's DisableQuoteSsl. While true, quote and history
		/// connections take non-SSL addresses and only trade servers follow the caller's SSL
		/// setting.
		/// </summary>
		private bool allUseSsl;

		/// <summary>
		/// Token, server list, active address and address list from the last login that returned a
		/// token. A null value means no usable login, and Reconnect clears it once the token has
		/// expired.
		/// </summary>
		private ClusterConnectionInfo connectionInfo;

		/// <summary>
		/// Node address, SSL flag and verification code from the most recent ConnectByToken call;
		/// ConnectPassworChangedHandler sends its request to that node.
		/// </summary>
		private ChangePasswordModel connChangePasswordModel;

		private ConnectionMonitor connectionMonitor;

		/// <summary>
		/// Copied into every FIXConnectionParameters by GetFixConnectionParameters, so any connect
		/// or history call needs a prior Connect with a ConnectionParameters instance.
		/// </summary>
		private ConnectionParameters savedConnectionParameters;

		/// <summary>
		/// Set by the first trade processor that reports in through PreventClearVendorName, and
		/// cleared by Disconnect. RefreshToken only runs while it is set.
		/// </summary>
		private bool authSuccessfully;

		private ConnectionsManager connectionManager;

		/// <summary>
		/// Login receive timeout in milliseconds, read once by the static constructor; null makes
		/// ConnectByToken use 15000.
		/// </summary>
		private static int? clusterConnectionTimeOut;

		private ServerConnectionMode mode;

		/// <summary>
		/// Only one listener is held; AddListener replaces any earlier one.
		/// </summary>
		private IMessageListener listener;

		private Timer refreshTokenTimer;

		/// <summary>
		/// Guards the check-and-set of authSuccessfully so that CONNECTED is raised once per
		/// session even when several trade processors report at the same moment.
		/// </summary>
		private readonly object authLock = new object();

		internal string Token => connectionInfo?.TokenInfo?.Token;

		/// <summary>
		/// True if any managed stream is connected; compare Connected, which requires all of them.
		/// </summary>
		private bool Connected2 => connectionManager.AreAnyConnected();

		/// <summary>
		/// Also true after trade authentication when no stream is connected, so teardown still runs
		/// for a half-built session.
		/// </summary>
		private bool IsConnectedOrWaitLogon => Connected2 || authSuccessfully;

		static ClusterConnection()
		{
			// Runs once per process, so a changed timeout setting takes effect only after a
			// restart.
			LoadCluterConnectionTimeOut();
		}

		internal ClusterConnection(DataProviderHost parent)
		{
			// Created here and not read anywhere in this class.
			connectionMonitor = new ConnectionMonitor();
			owner = parent;
			// Placeholder so that trade calls made before Connect have a target. It is not
			// registered with connectionManager, which is why GetConnectByTokenResult destroys it
			// when it is replaced.
			tradeStreamProccessor = GenerateProccessor("Cluster", ServerConnectionMode.Trade);
			connectionManager = new ConnectionsManager();
			// Starts the token refresh timer, which fires every 10 seconds for the life of the
			// object.
			GenerateConnectByTokenThread();
		}

		private FixMsgProcessor GenerateProccessor(string name, ServerConnectionMode mode)
		{
			// Every processor, whether a login, stream or history processor, raises its events
			// into the same handlers, so DestroyProccessor must unhook this exact set.
			FixMsgProcessor fixMsgProcessor = new FixMsgProcessor(name, mode, owner);
			fixMsgProcessor.ProcessMessage += Proccessor_ProcessMSG;
			fixMsgProcessor.OnMessageSndRcv += FixMsgProcessor_OnMessageSndRcv;
			fixMsgProcessor.VendorMessage += FixMsgProcessor_VendorMessage;
			fixMsgProcessor.OnConnect += Processor_OnConnect;
			fixMsgProcessor.OnDisconnect += Processor_OnDisconnect;
			fixMsgProcessor.PreventClearVendorName += PreventClearTradeProccessor;
			return fixMsgProcessor;
		}

		private void DestroyProccessor(FixMsgProcessor proc)
		{
			// Handlers are removed before Dispose so that a disconnect raised while the processor
			// shuts down does not reach Processor_OnDisconnect and drop the whole cluster.
			proc.ProcessMessage -= Proccessor_ProcessMSG;
			proc.OnMessageSndRcv -= FixMsgProcessor_OnMessageSndRcv;
			proc.VendorMessage -= FixMsgProcessor_VendorMessage;
			proc.OnConnect -= Processor_OnConnect;
			proc.OnDisconnect -= Processor_OnDisconnect;
			proc.PreventClearVendorName -= PreventClearTradeProccessor;
			proc.Dispose();
		}

		private FixConnectResult ConnectByToken(string address, string addiditionalVerificationPassword, AuthInfo additionlVerificationInfo)
		{
			// Empty addresses come from Connect's split only when the input itself is empty; the
			// result reports an error without any network call.
			if (string.IsNullOrEmpty(address))
			{
				return new FixConnectResult("Empty connection string", ConnectErrorKind.Common);
			}
			FIXConnectionParameters fIXConnectionParameters = GetFixConnectionParameters(address);
			// With no configured value, 15000 is used, so the first login waits up to 15 seconds
			// for each reply.
			fIXConnectionParameters.MessageReceiveTimeout = clusterConnectionTimeOut.HasValue ? clusterConnectionTimeOut.Value : 15000;
			fIXConnectionParameters.AdditionalVerificationPassword = addiditionalVerificationPassword;
			fIXConnectionParameters.AdditionalVerificationInfo = additionlVerificationInfo;
			// Sends the token from the previous login, if any, so a node can resume that session
			// instead of asking for credentials again.
			fIXConnectionParameters.Token = connectionInfo?.TokenInfo?.Token;
			FixMsgProcessor fixMsgProcessor = GenerateProccessor("FirstConnectProccessor", ServerConnectionMode.None);
			FixConnectResult connRes;
			// The throwaway processor is destroyed on every exit path; only the result object
			// outlives this method.
			try
			{
				connRes = (FixConnectResult)fixMsgProcessor.Connect(fIXConnectionParameters);
			}
			catch
			{
				DestroyProccessor(fixMsgProcessor);
				throw;
			}
			// Replaced on every attempt, including failed ones and repeats inside the verification
			// loop, so a later password change targets the last node tried.
			connChangePasswordModel = new ChangePasswordModel
			{
				NodeFixAddress = address,
				NodeUseSsl = fIXConnectionParameters.UseSsl(),
				NodeVerificationCode = connRes.AdditionalVerificationCode
			};
			// An account that has not been activated needs an immediate password change. With no
			// callback, or a callback that returns false, the result is turned into a failure.
			if (connRes.AuthInfo.NotActivated)
			{
				Func<bool> requestChangePassword = LoginCallbacks.RequestChangePassword;
				if (requestChangePassword == null || !requestChangePassword())
				{
					connRes.SetSuccess(false);
					connRes.SetErrorString("Can't change password");
				}
			}
			DestroyProccessor(fixMsgProcessor);
			return connRes;
		}

		private void LogError(string messgage, List<string> connectAddressList, List<string> servers = null)
		{
			// Logging failures are swallowed so that an error report cannot itself break the
			// connect path.
			try
			{
				Utils.Log("ClusterMsgProcessor::ConnectError::" + messgage);
				if (connectAddressList != null)
				{
					Utils.Log($"ClusterMsgProcessor::ConnectionList::{string.Join(", ", connectAddressList.ToArray())}");
				}
				if (servers != null)
				{
					Utils.Log($"ClusterMsgProcessor::Servers::{string.Join(", ", servers.ToArray())}");
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Refreshes the token, then drops all streams. Refresh only runs while authSuccessfully is
		/// set, which the disconnect clears, so it runs first; a token expired all the same is
		/// dropped here and Connect starts a fresh login.
		/// </summary>
		public IConnection Reconnect()
		{
			// Runs while authSuccessfully is still set, because Disconnect(false) clears it;
			// Disconnect(false) also raises no OnDisconnect.
			RefreshToken();
			Disconnect(false);
			TokenInfo tokenInfo = connectionInfo?.TokenInfo;
			if (tokenInfo != null && tokenInfo.ExpirationTime < DateTime.UtcNow)
			{
				connectionInfo = null;
			}
			// Reuses the parameters saved by the last Connect. Before any Connect they are null,
			// so the call fails and returns the "Error during connection" result.
			ConnectionResult connection = (ConnectionResult)Connect(savedConnectionParameters);
			// A closed session is reported to the listener as a SessionClosedMessage, and the
			// result is marked handled so that callers can tell it was already reported.
			if (!connection.IsSuccess() && connection.ServerError().HasValue && connection.ServerError().Value == ServerConnectionError.SessionClosed)
			{
				NotifySessionClosed();
				connection.SetHandled(true);
			}
			return connection;
		}

		public IConnection Connect(IConnectionParameters connectionsParameters)
		{
			try
			{
				// An existing or half-built session is torn down before new parameters are saved.
				if (IsConnectedOrWaitLogon)
				{
					Disconnect(DisconnectReason.UNKNOWN);
				}
				// Any other IConnectionParameters type leaves this field null.
				// GetFixConnectionParameters then throws, and the catch below turns that into
				// "Error during connection".
				savedConnectionParameters = connectionsParameters as ConnectionParameters;
				List<string> list = new List<string>();
				connectionsParameters.UseSsl();
				// Addresses may be separated by spaces, semicolons or commas. For example "a;b, a"
				// splits into a, b, a, and the loop below keeps a, b in first-seen order.
				string[] array = connectionsParameters.Address().Split(new char[3] { ' ', ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string item in array)
				{
					if (!list.Contains(item))
					{
						list.Add(item);
					}
				}
				// Addresses are tried in order; the first login that returns a non-empty server
				// list ends the loop.
				for (int num = 0; num < list.Count; num++)
				{
					string text = list[num];
					FixConnectResult connectResult = null;
					AuthInfo connectByTokenInfo = new AuthInfo();
					string text3 = null;
					bool needsVerification = false;
					// Repeats the login against the same address while the server asks for
					// verification, each time carrying the code the user entered.
					do
					{
						connectResult = ConnectByToken(text, text3, connectByTokenInfo);
						if (connectResult.IsSuccess())
						{
							ConnectionHistory.AddAddress(text);
						}
						// Verification is needed either when the result says so or when the
						// server's auth info requires a code.
						needsVerification = connectResult.NeedsVerification() || connectResult.AuthInfo.CodeRequired;
						if (!needsVerification)
						{
							break;
						}
						// A server error other than WrongActivationCode or ActivationCodeRequired
						// leaves the loop with the current result. No server error at all goes on
						// to prompt for a code.
						ServerConnectionError? serverConnectionError = connectResult.ServerError();
						if (serverConnectionError.HasValue)
						{
							serverConnectionError = connectResult.ServerError();
							if (serverConnectionError != ServerConnectionError.WrongActivationCode)
							{
								serverConnectionError = connectResult.ServerError();
								if (serverConnectionError != ServerConnectionError.ActivationCodeRequired)
								{
									break;
								}
							}
						}
						serverConnectionError = connectResult.ServerError();
						// A wrong code is reported to the user first, and the code is then asked
						// for again.
						if (serverConnectionError == ServerConnectionError.WrongActivationCode && LoginCallbacks.ShowVerificationError != null)
						{
							LoginCallbacks.ShowVerificationError(Localization.GetString("screen.login.Wrong activation code. Please check code on your mail and try again."), Localization.GetString("screen.login.Wrong activation code"));
						}
						// Without a verification screen the whole Connect fails, even if later
						// addresses might not need a code.
						if (LoginCallbacks.ShowAdditionalVerification == null)
						{
							return new ConnectionResult("Can't exist additional verification screen");
						}
						Func<VerificationRequest, VerificationResponse> showVerification = LoginCallbacks.ShowAdditionalVerification;
						VerificationRequest verificationRequest = new VerificationRequest
						{
							Login = connectResult.AuthInfo.Login,
							VerificationTarget = connectResult.AuthInfo.VerificationTarget,
							IsFirstVerification = !connectResult.AuthInfo.CodeRequired
						};
						// The entered code and the server's AuthInfo are both passed to the next
						// ConnectByToken call.
						text3 = showVerification(verificationRequest)?.Password;
						connectByTokenInfo = connectResult.AuthInfo;
						// A null response, such as a cancelled prompt, ends Connect with a blank
						// error string and skips any remaining addresses.
						if (text3 == null)
						{
							return new ConnectionResult("  ");
						}
					}
					while (needsVerification);
					// Warnings and empty error strings count as success. A real error on any
					// address but the last moves on to the next address; on the last address its
					// result is returned.
					if (connectResult.ErrorKind() != ConnectErrorKind.Warning && !string.IsNullOrEmpty(connectResult.ErrorString()))
					{
						LogError(connectResult.ErrorString(), list);
						if (num < list.Count - 1)
						{
							continue;
						}
						return connectResult;
					}
					// Only a login that returns a token replaces connectionInfo; otherwise the
					// value from an earlier address or session stays.
					if (connectResult.TokenInfo != null)
					{
						connectionInfo = new ClusterConnectionInfo
						{
							TokenInfo = connectResult.TokenInfo,
							Servers = connectResult.Servers,
							ActiveAddress = text,
							UseSsl = connectionsParameters.UseSsl(),
							AddressList = list,
							UseWebSocket = AddressUtils.IsWebSocketAddress(text)
						};
						allUseSsl = connectResult.DisableQuoteSsl;
					}
					// An address that logged in without servers falls through to the next one.
					// Once the list runs out, GetConnectByTokenResult works from whatever
					// connectionInfo holds.
					if (connectResult.Servers.Count > 0)
					{
						break;
					}
				}
				return GetConnectByTokenResult();
			}
			catch (Exception lx)
			{
				// Any exception, including one thrown from ConnectByToken, becomes a generic
				// failed result instead of propagating.
				Utils.Log(lx, "ClusterMsgProcessor::Connect::Error during connection");
				return new ConnectionResult("Error during connection");
			}
		}

		private IConnection GetConnectByTokenResult()
		{
			// Reached when no address returned a token.
			if (connectionInfo == null)
			{
				LogError("Not found working servers", new List<string> { "Unknown ConnectAddressList" });
				return new ConnectionResult("Not found working servers");
			}
			List<ServerInfo> servers = connectionInfo.Servers;
			string token = connectionInfo.TokenInfo?.Token;
			bool useSsl = connectionInfo.UseSsl;
			List<string> clusterConnectAddressList = connectionInfo.AddressList;
			bool useWebSocket = connectionInfo.UseWebSocket;
			if (servers == null || servers.Count == 0)
			{
				LogError("Not found working servers", clusterConnectAddressList);
				return new ConnectionResult("Not found working servers");
			}
			if (string.IsNullOrEmpty(token))
			{
				LogError("Token not exist", clusterConnectAddressList);
				return new ConnectionResult("Token not exist");
			}
			// A usable session needs at least one trade server and one quote server; otherwise
			// nothing is opened.
			if (servers.Count((ServerInfo x) => x.GetMode() == ServerConnectionMode.Trade) == 0)
			{
				LogError("No trade connections available", clusterConnectAddressList);
				return new ConnectionResult("No trade connections available");
			}
			if (servers.Count((ServerInfo x) => x.GetMode() == ServerConnectionMode.Quote) == 0)
			{
				LogError("No quote connections available", clusterConnectAddressList);
				return new ConnectionResult("No quote connections available");
			}
			string text = "";
			ServerConnectionError? serverConnectionError;
			serverConnectionError = null;
			// History servers get no standing stream. GetDispoableConnectionByQuoteRouteId opens
			// them per request.
			servers = servers.Where((ServerInfo x) => x.GetMode() != ServerConnectionMode.History).ToList();
			// The sort order sets which trade server ends up last in the list and so becomes the
			// default trade route.
			servers.Sort();
			bool hasDataStream = false;
			List<ConnectTask> list = new List<ConnectTask>();
			for (int j = 0; j < servers.Count; j++)
			{
				// Trade servers always follow useSsl, and other servers follow it only while
				// allUseSsl is false. For example, with allUseSsl and useSsl both true, a trade
				// server gets its SSL address and a quote server gets its plain one.
				bool flag = !allUseSsl || servers[j].GetMode() == ServerConnectionMode.Trade ? useSsl : false;
				string address = servers[j].GetAddress(flag);
				if (useWebSocket)
				{
					// The WebSocket address is built with useSsl, not with the per-server flag
					// chosen above.
					address = AddressUtils.BuildWebSocketAddress(address, useSsl);
				}
				int nodeId = servers[j].GetNodeId();
				ServerConnectionMode serverConnectionMode = servers[j].GetMode();
				FixMsgProcessor tempTradeProccessor = GenerateProccessor(address, serverConnectionMode);
				// The processor is registered with its node id before it connects, so that events
				// it raises during Connect find it in connectionManager.
				connectionManager.AddConnection(tempTradeProccessor, nodeId);
				connectionManager[tempTradeProccessor].ConnectTo = address;
				if (serverConnectionMode == ServerConnectionMode.Trade)
				{
					// A trade processor that is no managed stream (the one made in the constructor,
					// or the last session's, destroyed already) is destroyed as it is replaced.
					if (tradeStreamProccessor != null && !connectionManager.AllStreams.Keys.Contains(tradeStreamProccessor))
					{
						DestroyProccessor(tradeStreamProccessor);
					}
					tradeStreamProccessor = tempTradeProccessor;
				}
				// Each task carries the address, token, mode and processor to
				// ConnectByTokenThreadProc, which writes its result back onto the task.
				list.Add(new ConnectTask(address, token, serverConnectionMode, tempTradeProccessor));
			}
			for (int i = 0; i < list.Count; i++)
			{
				// All servers connect in parallel, and the joins below wait for every one before
				// any result is read.
				list[i].WorkerThread = ThreadPoolSafe.QueueUserWorkItem(ConnectByTokenThreadProc, list[i]);
			}
			for (int k = 0; k < list.Count; k++)
			{
				list[k].WorkerThread.Join();
			}
			// hasDataStream gathers HasDataStream from successful results, and the scan stops at
			// the first result with an error string, whose text and server error become the
			// failure.
			for (int l = 0; l < list.Count; l++)
			{
				FixConnectResult rValue = list[l].Result;
				if (rValue.IsSuccess())
				{
					hasDataStream |= rValue.HasDataStream;
				}
				if (!string.IsNullOrEmpty(rValue.ErrorString()))
				{
					text = rValue.ErrorString();
					serverConnectionError = rValue.ServerError();
					break;
				}
			}
			// authSuccessfully is set during the connects by the first trade processor that
			// reports through PreventClearVendorName. Without it, or with any connect error, the
			// whole session is torn down.
			if (!authSuccessfully || !string.IsNullOrEmpty(text))
			{
				// The data stream error text is replaced when trade authentication never happened.
				if (!authSuccessfully && text == "connect.connection.datastream.error")
				{
					text = "Cluster configuration error";
				}
				// OnDisconnect is raised only if something was connected or authenticated.
				Disconnect(IsConnectedOrWaitLogon);
				LogError(text, clusterConnectAddressList);
				ConnectionResult result = new ConnectionResult(text);
				result.SetServerError(serverConnectionError);
				return result;
			}
			// Every stream connected and authenticated but none carries a data stream. The result
			// is marked not to be saved.
			if (!hasDataStream)
			{
				Disconnect(DisconnectReason.DATASTREAM_ERROR);
				LogError("Some error was occured, check SingleMessageProcessor errors", clusterConnectAddressList);
				ConnectionResult obj = new ConnectionResult("connect.connection.datastream.error");
				obj.SetSave(false);
				return obj;
			}
			return new ConnectionResult();
		}

		private void PreventClearTradeProccessor(FixMsgProcessor selviFenMsgProcessor)
		{
			// Only trade processors count toward authentication; quote and history processors are
			// ignored.
			if (selviFenMsgProcessor.Mode != ServerConnectionMode.Trade)
			{
				return;
			}
			lock (authLock)
			{
				// The first trade processor flips the flag and raises CONNECTED. Later ones return
				// here, so the event fires once per session and is raised outside the lock.
				if (authSuccessfully)
				{
					return;
				}
				authSuccessfully = true;
			}
			OnConnect?.Invoke(this, ConnectionState.CONNECTED);
		}

		public void Disconnect(DisconnectReason reason)
		{
			// The reason is not passed on. When anything is up, teardown always raises
			// OnDisconnect.
			if (IsConnectedOrWaitLogon)
			{
				Disconnect(true);
			}
		}

		private void Disconnect(bool needDisconnect)
		{
			// A call from another thread while a teardown is running returns at once without
			// waiting. The monitor is taken on this instance, so outside code that locks the same
			// object also blocks teardown.
			if (!Monitor.TryEnter(this))
			{
				return;
			}
			try
			{
				lock (connectionManager.AllStreams)
				{
					// DestroyProccessor unhooks Processor_OnDisconnect before disposing, so
					// destroying the streams does not call back into this method.
					foreach (IDataProvider stream in connectionManager.AllStreams.Keys)
					{
						FixMsgProcessor proc = stream as FixMsgProcessor;
						if (proc != null)
						{
							DestroyProccessor(proc);
						}
					}
				}
				connectionManager.Clear();
			}
			catch (Exception ex)
			{
				Utils.Log(ex);
			}
			// Cleared even if the teardown above threw, so a later Connect starts a fresh session.
			authSuccessfully = false;
			if (needDisconnect)
			{
				OnDisconnect?.Invoke(this);
			}
			Monitor.Exit(this);
		}

		/// <summary>
		/// Requires every managed stream to be connected, while Connected2 needs only one.
		/// </summary>
		public bool Connected => connectionManager.AreAllConnected();

		public void InitRules(Rules ruleSet)
		{
			// Rules reach only the default trade processor, not the other managed streams.
			tradeStreamProccessor?.InitRules(ruleSet);
		}

		public string VendorName => "ZALTALIX";

		public ServerConnectionMode Mode
		{
			get
			{
				return mode;
			}
			set
			{
				mode = value;
			}
		}

		public event ConnectStateChangedEvent OnConnect;

		public event ConnectionPropertyChangedEvent OnDisconnect;

		public event MessageSndRcvEvent OnMessageSndRcv;

		protected void RaiseMessageSndRcv(MessageType msgType)
		{
			OnMessageSndRcv?.Invoke(this, msgType);
		}

		public void RemoveListener(IMessageListener listener)
		{
			// Clears the listener whatever the argument, so removing a listener that is not
			// registered also drops the current one.
			this.listener = null;
		}

		public void AddListener(IMessageListener listener)
		{
			this.listener = listener;
		}

		public void PublishMessage(Message msg)
		{
			listener?.newMessage(this, msg);
		}

		public event VendorMessageEventHandler VendorMessage;

		public void SendMessageToVendor(IProviderMessage message)
		{
			string accountCode = message.GetAccount();
			if (!string.IsNullOrEmpty(accountCode) && message.GetMessageType() != ProviderMessageType.SpecialOrderListRequest)
			{
				Account account = CacheManager.GetInstance().DataCache.GetAccountCache().GetAccount(accountCode);
				// An account missing from the cache goes to the default trade stream. A cached
				// account whose ClusterNode matches no trade stream gives null, and the message
				// falls through to the switch.
				IDataProvider processor = (account == null) ? tradeStreamProccessor : GetProcessorByHash(account.ClusterNode);
				if (processor != null)
				{
					processor.SendMessageToVendor(message);
					return;
				}
			}
			else if (message.GetAccounts().Any((string cn) => !string.IsNullOrEmpty(cn)))
			{
				// Each entry of the account list is looked up as a processor hash, and an entry
				// with no match goes to the default trade stream. The message returns here only if
				// every entry found a processor; otherwise it also goes through the switch.
				bool flag = true;
				string[] accounts = message.GetAccounts();
				foreach (string key in accounts)
				{
					IDataProvider processor = GetProcessorByHash(key) ?? tradeStreamProccessor;
					if (processor == null)
					{
						flag = false;
						continue;
					}
					processor.SendMessageToVendor(message);
				}
				if (flag)
				{
					return;
				}
			}
			switch (message.GetMessageType())
			{
			case ProviderMessageType.ClusterTokenRequest:
			{
				ClusterTokenRequestMessage tokenMessage = message as ClusterTokenRequestMessage;
				if (tokenMessage != null)
				{
					// Answered locally by writing the current token into the message; nothing is
					// sent to a node.
					tokenMessage.SetToken(connectionInfo?.TokenInfo?.Token);
					return;
				}
				break;
			}
			case ProviderMessageType.CanPlaceOrder:
			{
				// Items are grouped per trade processor, so each node gets one message holding
				// only its own items. Items whose processor resolves to null are dropped.
				Dictionary<IDataProvider, List<CanPlaceOrderMessageItem>> dictionary = new Dictionary<IDataProvider, List<CanPlaceOrderMessageItem>>();
				CanPlaceOrderMessage canPlaceOrderMessage = (CanPlaceOrderMessage)message;
				foreach (CanPlaceOrderMessageItem messageItem in canPlaceOrderMessage.GetMessageItems())
				{
					Account account2 = CacheManager.GetInstance().DataCache.GetAccountCache().GetAccount(messageItem.GetAccount());
					IDataProvider key = (account2 == null) ? tradeStreamProccessor : GetProcessorByHash(account2.ClusterNode);
					if (key == null)
					{
						continue;
					}
					List<CanPlaceOrderMessageItem> value;
					if (!dictionary.ContainsKey(key))
					{
						value = new List<CanPlaceOrderMessageItem>();
						dictionary[key] = value;
					}
					else
					{
						value = dictionary[key];
					}
					value.Add(messageItem);
				}
				foreach (KeyValuePair<IDataProvider, List<CanPlaceOrderMessageItem>> item in dictionary)
				{
					CanPlaceOrderMessage message2 = new CanPlaceOrderMessage();
					IDataProvider key2 = item.Key;
					if (key2 != null)
					{
						item.Value.ForEach(delegate(CanPlaceOrderMessageItem x)
						{
							message2.AddMessageItem(x);
						});
						key2.SendMessageToVendor(message2);
						if (message2.IsDisconnected())
						{
							// A disconnected state reported by any group's message is copied back
							// onto the caller's original message.
							canPlaceOrderMessage.ChangeTokenStateByCode((ProviderError)message2.GetErrorCode());
						}
					}
				}
				break;
			}
			case ProviderMessageType.SpecialOrderListRequest:
			{
				List<ServerInfo> servers = connectionInfo.Servers;
				// Uses the primary address of the first server with the Trade flag. Without one it
				// falls back to the address used at login.
				ServerInfo tradeServer = servers?.FirstOrDefault((ServerInfo server) => server.GetMode().HasFlag(ServerConnectionMode.Trade));
				SpecialOrderListLoader.Request(tradeServer != null ? tradeServer.GetPrimaryAddress(connectionInfo.UseSsl) : connectionInfo.ActiveAddress, connectionInfo.UseSsl, (OfferSpecialOrderListRequestMessage)message);
				return;
			}
			case ProviderMessageType.ShareCapitalInfoRequest:
			{
				HistoryGetParameters shareCapitalParams = ((GetShareCapitalInfoMessage)message).GetMessage();
				// History-type requests use a one-off connection that the using block disposes
				// after the send. When no connection can be built, nothing is sent.
				using (FixMsgProcessor dispHistoryConnection = GetDispoableConnectionByQuoteRouteId(shareCapitalParams?.GetInstrument().QuoteRouteId))
				{
					if (dispHistoryConnection == null)
					{
						break;
					}
					dispHistoryConnection.SendMessageToVendor(message);
				}
				break;
			}
			case ProviderMessageType.CandleStickRequest:
			{
				HistoryGetParameters candleParams = ((GetCandlestickMessage)message).GetMessage();
				using (FixMsgProcessor dispHistoryConnection2 = GetDispoableConnectionByQuoteRouteId(candleParams?.GetInstrument().QuoteRouteId))
				{
					if (dispHistoryConnection2 == null)
					{
						break;
					}
					dispHistoryConnection2.SendMessageToVendor(message);
				}
				break;
			}
			case ProviderMessageType.ChangePasswordRequest:
				ConnectPassworChangedHandler((ChangePasswordRequestMessage)message);
				return;
			case ProviderMessageType.ContractDescriptionRequest:
			{
				int? quoteRouteId = ((ContractDescriptionRequestMessage)message).GetMessage()?.GetInstrument()?.QuoteRouteId;
				using (FixMsgProcessor dispHistoryConnection3 = GetDispoableConnectionByQuoteRouteId(quoteRouteId))
				{
					if (dispHistoryConnection3 == null)
					{
						break;
					}
					dispHistoryConnection3.SendMessageToVendor(message);
				}
				break;
			}
			case ProviderMessageType.MarginCallLevelRequest:
			{
				MarginCallLevelRequestMessage marginMessage = (MarginCallLevelRequestMessage)message;
				// The margin level key is used as a quote route id to find the stream; with no
				// match the message is dropped.
				GetProcessorByQuoteRouteId(marginMessage.GetMarginLevelKey())?.SendMessageToVendor(message);
				return;
			}
			case ProviderMessageType.GetPositionReports:
				// Position report requests go to the first quote stream, if there is one.
				connectionManager.QuoteStreams.Keys.FirstOrDefault()?.SendMessageToVendor(message);
				return;
			default:
				tradeStreamProccessor?.SendMessageToVendor(message);
				return;
			}
		}

		private void RefreshToken()
		{
			// Runs from the timer every 10 seconds and from Reconnect, but only for an
			// authenticated session that has a token.
			if (!authSuccessfully)
			{
				return;
			}
			ClusterConnectionInfo info = connectionInfo;
			TokenInfo tokenInfo = info != null ? info.TokenInfo : null;
			if (tokenInfo == null)
			{
				return;
			}
			// Locking on the info object keeps a timer tick and a Reconnect from refreshing the
			// same token at once.
			lock (info)
			{
				try
				{
					long num = 15L;
					// The token is refreshed only once TimeToExpiration has dropped to 15 or
					// below, in whatever unit TokenInfo reports it.
					if (tokenInfo.TimeToExpiration > num)
					{
						return;
					}
					RefreshTokenOperation(info);
				}
				catch
				{
					// Any exception during refresh drops the whole session instead of keeping a
					// token that may have expired.
					Disconnect(DisconnectReason.TOKEN_EXPIRED);
				}
			}
		}

		private void RefreshTokenOperation(ClusterConnectionInfo coInfo)
		{
			TokenRefreshMessage req = new TokenRefreshMessage();
			req.SetRefreshToken(coInfo.TokenInfo.RefreshToken);
			// The node used at login is tried first.
			Message response = FixRequestSender.Send(req, coInfo.ActiveAddress, coInfo.UseSsl);
			if (!(response is TokenRefreshMessage))
			{
				ErrorMessage fail = response as ErrorMessage;
				if (fail != null)
				{
					Utils.Log("Refresh token error: " + fail.GetText());
				}
				else
				{
					Utils.Log("Refresh token error: node not responce " + coInfo.ActiveAddress);
				}
				// On failure, every other listed address is tried in turn until one returns a
				// refreshed token. response keeps the reply from the last attempt.
				foreach (string address in coInfo.AddressList)
				{
					if (!(address == coInfo.ActiveAddress))
					{
						response = FixRequestSender.Send(req, address, coInfo.UseSsl);
						if (response is TokenRefreshMessage)
						{
							break;
						}
					}
				}
				// Only a final ErrorMessage ends the session. If no node answered at all, the old
				// token is kept and the next timer tick tries again.
				if (response is ErrorMessage)
				{
					Disconnect(DisconnectReason.TOKEN_EXPIRED);
					return;
				}
			}
			TokenRefreshMessage refreshed = response as TokenRefreshMessage;
			if (refreshed != null)
			{
				// Replaced on the shared info object, so Token and later requests pick up the new
				// value at once.
				coInfo.TokenInfo = refreshed.GetTokenInfo();
			}
		}

		public void Dispose()
		{
			// Streams are torn down first, and OnDisconnect is raised if anything was up.
			if (IsConnectedOrWaitLogon)
			{
				Disconnect(DisconnectReason.UNKNOWN);
			}
			try
			{
				// The default trade processor is destroyed on its own here and then set to null,
				// so trade calls made after Dispose return nothing.
				if (tradeStreamProccessor != null)
				{
					DestroyProccessor(tradeStreamProccessor);
					tradeStreamProccessor = null;
				}
				lock (connectionManager.AllStreams)
				{
					foreach (FixMsgProcessor key in connectionManager.AllStreams.Keys)
					{
						DestroyProccessor(key);
					}
					connectionManager.AllStreams.Clear();
				}
				// The timer is stopped last, after the streams are gone.
				DestroyRefreshTokenThread();
			}
			catch (Exception ex)
			{
				Utils.Log(ex);
			}
		}

		public bool SubscribeQuote(SubscribeVendorMessage subscribeVendorMessage)
		{
			return SubscribeQuote(subscribeVendorMessage, subscribe: true);
		}

		public bool UnSubscribeQuote(SubscribeVendorMessage subscribeVendorMessage)
		{
			return SubscribeQuote(subscribeVendorMessage, subscribe: false);
		}

		private bool SubscribeQuote(SubscribeVendorMessage subscribeVendorMessage, bool subscribe)
		{
			// Groups items by the quote stream that serves each instrument's route id. For
			// example, items on routes 5, 5 and 7, with stream A holding 5 and stream B holding 7,
			// become one two-item message to A and one one-item message to B.
			Dictionary<IDataProvider, QuoteSubscriptionBatch> dictionary = new Dictionary<IDataProvider, QuoteSubscriptionBatch>();
			for (int i = 0; i < subscribeVendorMessage.getMessagesCount(); i++)
			{
				int quoteRouteId = subscribeVendorMessage.getMessageItem(i).GetInstrument().QuoteRouteId;
				// Items whose route id no stream has claimed are dropped, and the method still
				// returns true.
				IDataProvider processorByQuoteRouteId = GetProcessorByQuoteRouteId(quoteRouteId);
				if (processorByQuoteRouteId != null)
				{
					QuoteSubscriptionBatch value = null;
					dictionary.TryGetValue(processorByQuoteRouteId, out value);
					if (value == null)
					{
						value = (dictionary[processorByQuoteRouteId] = new QuoteSubscriptionBatch());
					}
					value.ProccessMessages.Add(subscribeVendorMessage.getMessageItem(i));
				}
			}
			foreach (IDataProvider processor in dictionary.Keys)
			{
				QuoteSubscriptionBatch messages = dictionary[processor];
				SubscribeVendorMessage message = new SubscribeVendorMessage();
				messages.ProccessMessages.ForEach(delegate(SubscribeVendorMessageItem x)
				{
					message.add(x.GetInstrument(), x.GetDestination(), x.GetSourceSymbol());
				});
				if (subscribe)
				{
					processor.SubscribeQuote(message);
				}
				else
				{
					processor.UnSubscribeQuote(message);
				}
			}
			return true;
		}

		public List<PriceQuote> GetHistory(HistoryGetParameters historyParams)
		{
			using (FixMsgProcessor dispHistoryConnection = GetDispoableConnectionByQuoteRouteId(historyParams?.GetInstrument().QuoteRouteId))
			{
				// A missing connection or a null history both give an empty list, never null. The
				// connection is disposed as the using block ends.
				List<PriceQuote> history = dispHistoryConnection != null ? dispHistoryConnection.GetHistory(historyParams) : null;
				if (history == null)
				{
					history = new List<PriceQuote>();
				}
				return history;
			}
		}

		private FixMsgProcessor GetDispoableConnectionByQuoteRouteId(int? quoteRouteId)
		{
			// Without a login, only a script agent gets a processor, and that processor is not
			// connected to any address.
			if (connectionInfo == null || connectionInfo.Servers == null)
			{
				if (Utils.IsScriptAgent)
				{
					return GenerateProccessor("HistoryStream::ScriptAgent", ServerConnectionMode.History);
				}
				return null;
			}
			bool useSsl2;
			string historyConnectionAdress;
			ConnectionAttributes connectionAttributes = new ConnectionAttributes();
			// A history server from the login's server list is preferred.
			List<ServerInfo> list = connectionInfo.Servers.Where((ServerInfo x) => x.GetMode() == ServerConnectionMode.History).ToList();
			if (list.Count != 0)
			{
				ServerInfo historyServer = list[0];
				// SSL follows the live trade connection's SSL flag unless allUseSsl is set.
				useSsl2 = !allUseSsl ? tradeStreamProccessor != null && tradeStreamProccessor.ActiveConnection != null && tradeStreamProccessor.ActiveConnection.UseSsl : false;
				historyConnectionAdress = historyServer.GetAddress(useSsl2);
				connectionAttributes = historyServer.GetConnectionAttributes();
			}
			else
			{
				// Without a history server, the history request goes to the host of the quote
				// stream serving the instrument's route id. A route no stream serves, or a stream
				// with no active connection, gives null.
				FixMsgProcessor quoteProcessor = null;
				if (quoteRouteId.HasValue)
				{
					quoteProcessor = GetProcessorByQuoteRouteId(quoteRouteId.Value) as FixMsgProcessor;
				}
				if (quoteProcessor?.ActiveConnection == null)
				{
					return null;
				}
				useSsl2 = quoteProcessor.ActiveConnection.UseSsl;
				historyConnectionAdress = AddressUtils.GetHostAddress(quoteProcessor.ActiveConnection.Address);
			}
			if (allUseSsl)
			{
				useSsl2 = false;
			}
			if (connectionInfo.UseWebSocket)
			{
				historyConnectionAdress = AddressUtils.BuildWebSocketAddress(historyConnectionAdress, useSsl2);
			}
			// The caller owns the returned processor and must dispose it.
			FixMsgProcessor localProc = GenerateProccessor("HistoryStream::" + historyConnectionAdress, ServerConnectionMode.History);
			// Tags the session with the node id of the first managed processor whose NodeId is not
			// int.MaxValue. When none match, FirstOrDefault yields null and the session keeps its
			// own id.
			int? historyConnectionId = connectionManager.AllStreams.Keys.Select((IDataProvider x) => x as FixMsgProcessor).Where((FixMsgProcessor y) => y != null && y.NodeId != int.MaxValue).Select((FixMsgProcessor z) => (int?)z.NodeId).FirstOrDefault();
			if (historyConnectionId.HasValue)
			{
				localProc.Session.AddressId = historyConnectionId.Value;
			}
			FIXConnectionParameters authReq = GetFixConnectionParameters(historyConnectionAdress);
			authReq.SetUseSsl(useSsl2);
			// The session is connected directly with the built parameters instead of through the
			// processor's Connect, and no token is set on those parameters.
			localProc.Session.Connect(null, authReq);
			localProc.SetConnectionAttributes(connectionAttributes);
			return localProc;
		}

		public IOrderResponse PlaceOrder(PlaceOrderMessage placeOrderMessage)
		{
			Account account = placeOrderMessage.Account;
			// Same routing rule as SendMessageToVendor. A cached account whose ClusterNode matches
			// no trade stream gives a null response and sends nothing.
			IDataProvider processorByHash = (account == null) ? tradeStreamProccessor : GetProcessorByHash(account.ClusterNode);
			if (processorByHash == null)
			{
				return null;
			}
			return processorByHash.PlaceOrder(placeOrderMessage);
		}

		public IOrderResponse CancelOrder(CancelOrderMessage cancelOrderMessage)
		{
			Account account = cancelOrderMessage.Account;
			// Without an account, the order id is used to find one: first in the order cache, then
			// among pending orders, then in DCache's pending orders, then by external id.
			if (account == null && cancelOrderMessage.GetOrderId() != null)
			{
				DataCache instance = CacheManager.GetInstance().DataCache;
				string orderId = cancelOrderMessage.GetOrderId();
				Order order = instance.GetOrderCache().GetOrder(orderId);
				if (order != null)
				{
					account = order.GetAccount();
				}
				if (account == null)
				{
					PendingOrder pendingOrder = instance.GetOrderCache().GetPendingOrder(orderId);
					if (pendingOrder != null)
					{
						account = pendingOrder.GetAccount();
					}
				}
				if (account == null && instance.DCache != null)
				{
					PendingOrder pendingOrder2 = instance.DCache.GetOrderCache().FindPendingOrder(orderId);
					if (pendingOrder2 != null)
					{
						account = pendingOrder2.GetAccount();
					}
				}
				if (account == null && instance.DCache != null)
				{
					// An order id that is not numeric skips the external id lookup.
					long num;
					List<Order> list = long.TryParse(orderId, out num) ? instance.GetOrderCache().GetOrdersByExternalId(num) : null;
					if (list != null && list.Count > 0 && list[0] != null)
					{
						order = list[0];
					}
					if (order != null)
					{
						account = order.GetAccount();
					}
				}
			}
			// An account that no lookup found sends the cancel to the default trade stream.
			IDataProvider processorByHash = (account == null) ? tradeStreamProccessor : GetProcessorByHash(account.ClusterNode);
			if (processorByHash == null)
			{
				return null;
			}
			return processorByHash.CancelOrder(cancelOrderMessage);
		}

		public IOrderResponse RollbackPosition(RollbackPositionMessage rollbackPositionMessage)
		{
			Account account = rollbackPositionMessage.Account;
			// Same routing as PlaceOrder: no account means the default trade stream, and an
			// unmatched ClusterNode gives null.
			IDataProvider processorByHash = (account == null) ? tradeStreamProccessor : GetProcessorByHash(account.ClusterNode);
			if (processorByHash == null)
			{
				return null;
			}
			return processorByHash.RollbackPosition(rollbackPositionMessage);
		}

		public IOrderResponse ClosePosition(ClosePositionMessage closePositionMessage)
		{
			Account account = closePositionMessage.Account;
			IDataProvider processorByHash = (account == null) ? tradeStreamProccessor : GetProcessorByHash(account.ClusterNode);
			if (processorByHash == null)
			{
				return null;
			}
			return processorByHash.ClosePosition(closePositionMessage);
		}

		public IOrderResponse ReplaceOrder(ReplaceOrderMessage replaceOrderMessage)
		{
			Account account = replaceOrderMessage.Account;
			IDataProvider processorByHash = (account == null) ? tradeStreamProccessor : GetProcessorByHash(account.ClusterNode);
			if (processorByHash == null)
			{
				return null;
			}
			return processorByHash.ReplaceOrder(replaceOrderMessage);
		}

		public ReportTable GetReport(ReportParamsTable paramsTable)
		{
			// Reports come only from the default trade stream; with none, an empty table is
			// returned.
			if (tradeStreamProccessor == null)
			{
				return new ReportTable();
			}
			return tradeStreamProccessor.GetReport(paramsTable);
		}

		public void GetMargin(MarginRequestMessage request)
		{
			tradeStreamProccessor?.GetMargin(request);
		}

		private void Proccessor_ProcessMSG(IDataProvider sender, Message message)
		{
			InputProcessorMessage(sender, message);
		}

		private void FixMsgProcessor_OnMessageSndRcv(IVendorMsgProvider sender, MessageType messageType)
		{
			RaiseMessageSndRcv(messageType);
		}

		private void FixMsgProcessor_VendorMessage(object sender, Hashtable message)
		{
			VendorMessage?.Invoke(this, message);
		}

		private void Processor_OnDisconnect(IVendorMsgProvider sender)
		{
			// Losing any one processor drops the whole cluster.
			Disconnect(DisconnectReason.CONNECTION_LOST);
		}

		private void Processor_OnConnect(IVendorMsgProvider sender, ConnectionState state)
		{
			// FULLY_CONNECTED is raised only once every managed stream is connected, and never in
			// response to a processor that reports FULLY_CONNECTED itself.
			if (!Connected || state == ConnectionState.FULLY_CONNECTED)
			{
				return;
			}
			OnConnect?.Invoke(this, ConnectionState.FULLY_CONNECTED);
		}

		private void InputProcessorMessage(IDataProvider sender, Message message)
		{
			switch (message.Code)
			{
			// Account-related messages are stamped with the sender's hash-code string. Later
			// orders for that account match it in GetProcessorByHash and go back to the same node.
			case MessageCode.MessageCodeAccountStatus:
			case MessageCode.MessageCodeAccountOperation:
			case MessageCode.MessageCodeConfirmLogon:
			case MessageCode.MessageCodeAssetInfo:
			case MessageCode.MessageCodeAssetBalance:
			case MessageCode.MessageCodePasswordExpiration:
				message.ClusterNode = GetProcessorHash(sender);
				PublishMessage(message);
				break;
			case MessageCode.MessageCodeQuote:
			case MessageCode.MessageCodeLevel2:
			case MessageCode.MessageCodeDayBar:
			case MessageCode.MessageCodeTradeTick:
			case MessageCode.MessageCodeInstrumentState:
			case MessageCode.MessageCodeMarketDepth:
			case MessageCode.MessageCodeSessionStatistics:
				// Market data is published only from processors whose mode includes the Quote
				// flag, so the same data arriving on a trade stream is dropped.
				if ((sender.Mode & ServerConnectionMode.Quote) == ServerConnectionMode.Quote)
				{
					PublishMessage(message);
				}
				break;
			case MessageCode.MessageCodeMultipleServer:
				// The route map is updated before the message is published, so quote requests that
				// follow already find their stream.
				HandleMultipleServerError((MultipleServerError)message);
				PublishMessage(message);
				break;
			case MessageCode.MessageCodeBlockTransfer:
				// Each stream's finish command is recorded, and only the one that completes the
				// last outstanding stream is published. Other block transfer commands are
				// published at once.
				if (((BlockTransferMessage)message).Command == "finishblocktransfer")
				{
					connectionManager.MarkBlockTransferFinished(sender);
					if (!connectionManager.AllBlockTransfersFinished())
					{
						break;
					}
				}
				PublishMessage(message);
				break;
			case MessageCode.MessageCodeConnectionState:
			// Connection state, heartbeat and internal messages stay inside this class.
			case MessageCode.MessageCodeHeartbeat:
			case MessageCode.MessageCodeInternal:
				break;
			default:
				PublishMessage(message);
				break;
			}
		}

		private IDataProvider GetProcessorByQuoteRouteId(int quoteRouteId)
		{
			// Returns the first stream, in dictionary order, that has claimed the route id, or
			// null.
			lock (connectionManager.QuoteStreams)
			{
				foreach (IDataProvider key in connectionManager.QuoteStreams.Keys)
				{
					if (connectionManager.QuoteStreams[key].QuoteRouteIds.Contains(quoteRouteId))
					{
						return key;
					}
				}
			}
			return null;
		}

		internal IDataProvider[] GetTradeStreams()
		{
			// Returns a snapshot array, so later changes to connectionManager do not affect the
			// caller's copy.
			IDataProvider[] array = new IDataProvider[connectionManager.TradeStreams.Count];
			connectionManager.TradeStreams.Keys.CopyTo(array, 0);
			return array;
		}

		internal IDataProvider[] GetQuoteStreams()
		{
			IDataProvider[] array = new IDataProvider[connectionManager.QuoteStreams.Count];
			connectionManager.QuoteStreams.Keys.CopyTo(array, 0);
			return array;
		}

		private IDataProvider GetProcessorByHash(string key)
		{
			// Matches the ClusterNode string that InputProcessorMessage stamped from
			// GetProcessorHash, so routing only works for streams of the current session.
			lock (connectionManager.TradeStreams)
			{
				foreach (IDataProvider key2 in connectionManager.TradeStreams.Keys)
				{
					if (GetProcessorHash(key2) == key)
					{
						return key2;
					}
				}
			}
			return null;
		}

		private string GetProcessorHash(IDataProvider stream)
		{
			if (stream == null)
			{
				// A null stream gives an empty string.
				return "";
			}
			// The key is the processor's hash code as decimal text and lasts only as long as that
			// processor object.
			return stream.GetHashCode().ToString();
		}

		private void ConnectByTokenThreadProc(object obj)
		{
			// Runs on a pool thread. The result is written onto the task and read by
			// GetConnectByTokenResult after the join.
			ConnectTask procInfo = (ConnectTask)obj;
			string textAddress = procInfo.Address;
			ServerConnectionMode mode = procInfo.Mode;
			FixMsgProcessor stream = procInfo.Processor;
			FIXConnectionParameters connectionParams = GetFixConnectionParameters(textAddress);
			// Stream connects wait 10 seconds per reply, independent of the login timeout.
			connectionParams.MessageReceiveTimeout = 10000;
			connectionParams.Token = procInfo.Token;
			connectionParams.SetUseSsl(GetUseSslForAddress(textAddress, connectionParams.UseSsl(), mode));
			// When SSL is turned off for an address that is written as secure, the address is
			// rebuilt as a plain WebSocket address on the same host.
			if (!connectionParams.UseSsl() && AddressUtils.IsSecureAddress(textAddress))
			{
				connectionParams.SetAddress(AddressUtils.BuildWebSocketAddress(AddressUtils.GetHostAddress(textAddress), false));
			}
			FixConnectResult result = (FixConnectResult)stream.Connect(connectionParams);
			result.ProcMode = mode;
			procInfo.Result = result;
		}

		private bool GetUseSslForAddress(string address, bool useSSL, ServerConnectionMode connMode)
		{
			// A plain address with SSL off keeps useSSL as it is.
			if (!useSSL && !AddressUtils.IsSecureAddress(address))
			{
				return useSSL;
			}
			if (connectionInfo == null || connectionInfo.Servers == null)
			{
				return useSSL;
			}
			string text;
			string strB = address;
			// With WebSocket addresses, the comparison below uses the host part, since server
			// entries hold bare addresses.
			if (connectionInfo.UseWebSocket)
			{
				strB = AddressUtils.GetHostAddress(address);
			}
			// The scan stops at a server whose primary address matches. A server with no primary
			// address whose alternate address matches disables SSL at once.
			foreach (ServerInfo x in connectionInfo.Servers)
			{
				text = x.GetPrimaryAddress(useSSL);
				if (text == strB)
				{
					break;
				}
				if (string.IsNullOrEmpty(text))
				{
					text = x.GetAlternateAddress(useSSL);
					if (!string.IsNullOrEmpty(text) && text == strB)
					{
						return false;
					}
				}
			}
			// After the scan, quote-mode connections lose SSL while allUseSsl is set, and
			// everything else keeps useSSL.
			if (allUseSsl && (connMode & ServerConnectionMode.Quote) == ServerConnectionMode.Quote)
			{
				return false;
			}
			return useSSL;
		}

		private void HandleMultipleServerError(MultipleServerError rm)
		{
			// Messages without servers leave the route map unchanged.
			if (!rm.HasServers())
			{
				return;
			}
			// A server collection that is not a List<ServerInfo> is handled like an empty list.
			List<ServerInfo> list = rm.Servers as List<ServerInfo>;
			if (list == null || list.Count == 0)
			{
				lock (connectionManager.QuoteStreams)
				{
					foreach (IDataProvider key in connectionManager.QuoteStreams.Keys)
					{
						// With no server list, the route id is given to every quote stream, unless
						// some stream already serves it.
						if (connectionManager.QuoteStreams[key].QuoteRouteIds.Contains(rm.QuoteRouteId))
						{
							return;
						}
					}
					foreach (IDataProvider key2 in connectionManager.QuoteStreams.Keys)
					{
						connectionManager.QuoteStreams[key2].QuoteRouteIds.Add(rm.QuoteRouteId);
					}
					return;
				}
			}
			lock (connectionManager.QuoteStreams)
			{
				foreach (IDataProvider key3 in connectionManager.QuoteStreams.Keys)
				{
					StreamInfo streamInfo = connectionManager.QuoteStreams[key3];
					for (int j = 0; j < list.Count; j++)
					{
						// With a server list, the route id is added to each quote stream whose
						// node id appears in the list, once per stream.
						if (list[j].GetNodeId() == streamInfo.NodeId && !streamInfo.QuoteRouteIds.Contains(rm.QuoteRouteId))
						{
							streamInfo.QuoteRouteIds.Add(rm.QuoteRouteId);
						}
					}
				}
			}
		}

		private FIXConnectionParameters GetFixConnectionParameters(string address)
		{
			FIXConnectionParameters obj = new FIXConnectionParameters();
			// Depends on savedConnectionParameters set by Connect; only the address differs from
			// the saved values.
			savedConnectionParameters.CopyTo(obj);
			obj.SetAddress(address);
			return obj;
		}

		private void GenerateConnectByTokenThread()
		{
			refreshTokenTimer = new Timer(RefreshTokenCallBack);
			// The first tick comes 10 seconds after construction and then every 10 seconds.
			refreshTokenTimer.Change(10000, 10000);
		}

		private void DestroyRefreshTokenThread()
		{
			// -1 is Timeout.Infinite, which stops further ticks before the timer is disposed.
			refreshTokenTimer.Change(-1, -1);
			refreshTokenTimer.Dispose();
			refreshTokenTimer = null;
		}

		private void RefreshTokenCallBack(object o)
		{
			RefreshToken();
		}

		private void ConnectPassworChangedHandler(ChangePasswordRequestMessage changePasswordMsg)
		{
			// A password change needs the verification code from a prior login; without it nothing
			// is sent.
			if (connChangePasswordModel == null || !connChangePasswordModel.NodeVerificationCode.HasValue)
			{
				changePasswordMsg.SetErrorString("Error. Password was not changed.");
				return;
			}
			ChangePasswordFixMessage obj = new ChangePasswordFixMessage();
			obj.SetOldPassword(changePasswordMsg.GetOldPassword());
			obj.SetNewPassword(changePasswordMsg.GetNewPassword());
			obj.SetVerificationCode(connChangePasswordModel.NodeVerificationCode.Value);
			obj.SetClientSystem((int)obj.GetDevice());
			string token = connectionInfo?.TokenInfo?.Token;
			if (!string.IsNullOrEmpty(token))
			{
				obj.Token = token;
			}
			if (!string.IsNullOrEmpty(changePasswordMsg.GetAccount()))
			{
				obj.AddParameter(FixTag.Account, changePasswordMsg.GetAccount());
			}
			// The request goes to the node recorded by the last ConnectByToken, not to a stream.
			Message fixMessage = FixRequestSender.Send(obj, connChangePasswordModel.NodeFixAddress, connChangePasswordModel.NodeUseSsl);
			ChangePasswordFixMessage confirmPasswordModified = fixMessage as ChangePasswordFixMessage;
			if (confirmPasswordModified != null)
			{
				ChangePasswordState value = (ChangePasswordState)confirmPasswordModified.GetResult();
				changePasswordMsg.SetErrorString(EnumLocalizer.GetText(value));
				changePasswordMsg.SetCode(value);
				// A reply reports either remaining password days or, only when those are zero,
				// remaining expiration days.
				if (confirmPasswordModified.GetPasswordDays() != 0)
				{
					changePasswordMsg.SetPasswordDaysRemains(confirmPasswordModified.GetPasswordDays());
					return;
				}
				if (confirmPasswordModified.GetExpirationDays() != 0)
				{
					changePasswordMsg.SetExpirationDaysRemains(confirmPasswordModified.GetExpirationDays());
					return;
				}
				return;
			}
			ErrorMessage generateFail = fixMessage as ErrorMessage;
			if (generateFail != null)
			{
				ErrorMessage.ErrorCode errorCode = generateFail.GetErrorCode();
				switch (errorCode)
				{
				// Known password-rule errors get localized text plus the server's own text. Other
				// errors use the server's text only when it is not empty.
				case ErrorMessage.ErrorCode.OldPasswordNotMatch:
				case ErrorMessage.ErrorCode.PasswordChangeForbidden:
				case ErrorMessage.ErrorCode.VerificationCodeMissing:
				case ErrorMessage.ErrorCode.VerificationCodeInvalid:
				case ErrorMessage.ErrorCode.VerificationCodeExpired:
				case ErrorMessage.ErrorCode.NewPasswordMinLength:
				case ErrorMessage.ErrorCode.NewPasswordMaxLength:
				case ErrorMessage.ErrorCode.NewPasswordNeedsDigits:
				case ErrorMessage.ErrorCode.NewPasswordNeedsLetters:
				case ErrorMessage.ErrorCode.NewPasswordReused:
				case ErrorMessage.ErrorCode.NewPasswordSameAsLogin:
					changePasswordMsg.SetErrorString(EnumLocalizer.GetText(errorCode));
					changePasswordMsg.SetErrorStringFromServer(generateFail.GetText());
					return;
				}
				string message = generateFail.GetText();
				if (!string.IsNullOrEmpty(message))
				{
					changePasswordMsg.SetErrorString(message);
				}
			}
			else
			{
				// Any other reply type, or none, gets a generic failure text.
				changePasswordMsg.SetErrorString("Error. Password was not changed.");
			}
		}

		private void NotifySessionClosed()
		{
			SessionClosedMessage message = new SessionClosedMessage();
			PublishMessage(message);
		}

		private static void LoadCluterConnectionTimeOut()
		{
			try
			{
				// The timeout comes from the localization string table. A missing or non-numeric
				// value, or an exception, leaves it null, so the 15000 default applies.
				string value = Localization.GetString("general.FirstConnectionTimeOutInMilliseconds");
				if (!string.IsNullOrEmpty(value) && int.TryParse(value, out var result))
				{
					clusterConnectionTimeOut = result;
				}
			}
			catch (Exception ex)
			{
				Utils.Log("Error", "ClusterMsgProcessor::LoadTimeOut::" + ex.Message);
			}
		}
	}
}
