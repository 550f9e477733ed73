/*
 * Presents a cluster of server nodes to the rest of the application as one vendor stream for
 * trading, quotes and history. Connect logs in through the listed addresses with a temporary
 * processor, asking the user for extra verification through UiCallbacks when the server demands
 * it, and keeps the session token and server list in clusterInfo. ConnectToNodes then opens one
 * processor per server, each on its own thread, and registers them in processorPool; the first
 * trade-mode processor to signal ready becomes primaryStream and sets isConnected. Outgoing
 * requests are routed to a node by account cluster node key or quote route id, falling back to
 * primaryStream, while messages from all nodes pass through ProcessMessage to a single listener. A
 * 10-second timer refreshes the session token shortly before it expires.
 */
namespace App.Cluster
{
    using com.TalnoNor.Commons.ConfigurationManager;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.commons.connection;
    using com.TalnoNor.Trading.main;
    using com.TalnoNor.Trading.message;
    using com.TalnoNor.Trading.quote;
    using com.TalnoNor.Trading.util;
    using com.TalnoNor.Trading.vendorstream;
    using Messaging2;
    using Newtonsoft.Json;
    using Aggregation;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using LorbeVik.Connection;
    using __n112e61be51151b9c10de1d92;
    using __n207e792794091da86ed3932c;
    using __n2959dba4728dcb5ede474769;
    using __n2b8b3ae9539348712c3a0c33;
    using __n57fdd5a05a52fad18647916c;
    using __n6b285dcbf5f9f87339b269a9;
    using __n703841a823fdae69c88b983d;
    using __n72a924d4f068500bef976e82;
    using __n7af3a0905d874f57980a2ecd;
    using __n8ce0b721cd7a7867d495e09e;
    using __n91b1ae632f1d7cfa6b0f5729;
    using __n9b574e27f77b69376fe2dcdc;
    using __nc23de058c30d2611e4befb1a;
    using __nc3ca25a93c7434f8a9ab41bd;
    using __nd5971906aac64936602e0437;
    using __ne1a24fb2e9198b156805c214;

    internal partial class ClusterMessageProcessor : IVendorStream, IQuoteDataProvider, DataStream, IDisposable, ITradeDataProvider, IHistoryDataProvider
    {
        /// <summary>
        /// Guards the check-and-set in OnStreamReady, so that when several node processors report
        /// ready at once, one trade-mode processor becomes primaryStream and the connected event is
        /// raised once until CloseAllStreams resets isConnected.
        /// </summary>
        private readonly object streamReadyLock = new object();

        /// <summary>
        /// Null until a login session exists. The same token is copied into node connection
        /// options, history connections and password-change requests.
        /// </summary>
        internal string Token
        {
            get
            {
                return clusterInfo?.Session?.Token;
            }
        }

        /// <summary>
        /// True while the processor pool reports any active node stream. IsActive combines it with
        /// isConnected to decide whether Connect, Disconnect and Dispose must tear streams down
        /// first.
        /// </summary>
        private bool HasActiveStreams
        {
            get
            {
                return processorPool.HasActive();
            }
        }

        /// <summary>
        /// A session counts as active if node streams are open or a trade stream has already
        /// reported ready. This way a half-built cluster is still torn down before a new connect.
        /// </summary>
        private bool IsActive
        {
            get
            {
                return HasActiveStreams || isConnected;
            }
        }


        /// <summary>
        /// Reads the first-connection timeout once per process, before any instance exists.
        /// ConnectToAddress falls back to 15000 ms when the value stays unset.
        /// </summary>
        static ClusterMessageProcessor()
        {
            LoadTimeout();
        }

        /// <summary>
        /// The "Cluster" trade processor created here serves as primaryStream until ConnectToNodes
        /// releases it and picks the primary from the node processors. The refresh timer starts at
        /// once, but RefreshTokenIfNeeded does nothing until a trade stream has reported ready.
        /// </summary>
        internal ClusterMessageProcessor(Connectivity.VendorConnectionHub parent)
        {
            connectionTracker = new ConnectionTracker();
            parentHub = parent;
            primaryStream = CreateProcessor("Cluster", ServerConnectionMode.TradeStream);
            processorPool = new ProcessorPool();
            StartTimer();
        }

        /// <summary>
        /// The temporary login processor, the node streams and the history providers are all wired
        /// to the same six handlers, so their incoming traffic funnels into this class.
        /// ReleaseProcessor must detach exactly these handlers before disposal.
        /// </summary>
        private VeldeVoConnection CreateProcessor(string name, ServerConnectionMode mode)
        {
            var c = new VeldeVoConnection(name, mode, parentHub);
            c.MessageReceived += new ProcessorMessageHandler(OnProcessorMessage);
            c.OnMessageSndRcv += new MessageSndRcvHandler(OnProcessorMessageSndRcv);
            c.VendorMessage += new VendorMessageHandler(OnProcessorVendorMessage);
            c.OnConnect += new ConnectHandler(OnProcessorConnect);
            c.OnDisconnect += new DisconnectHandler(OnProcessorDisconnect);
            c.StreamReady += OnStreamReady;
            return c;
        }

        /// <summary>
        /// Detaches by building new delegates over the same target and method, which .NET treats as
        /// equal to the ones attached in CreateProcessor. Without the detach, the processor's
        /// events would keep references to this instance after it is released.
        /// </summary>
        private void ReleaseProcessor(VeldeVoConnection proc)
        {
            proc.MessageReceived -= new ProcessorMessageHandler(OnProcessorMessage);
            proc.OnMessageSndRcv -= new MessageSndRcvHandler(OnProcessorMessageSndRcv);
            proc.VendorMessage -= new VendorMessageHandler(OnProcessorVendorMessage);
            proc.OnConnect -= new ConnectHandler(OnProcessorConnect);
            proc.OnDisconnect -= new DisconnectHandler(OnProcessorDisconnect);
            proc.StreamReady -= OnStreamReady;
            ((ThreadedProcessor<Message>)proc).Dispose();
        }

        /// <summary>
        /// Performs the login handshake against one address with a short-lived processor in
        /// Undefined mode. It returns the reply with the session, server list and verification
        /// options. The processor is released on the normal path and on the exception path. The
        /// address and SSL flag are stored in credentials, where ProcessChangePassword later reads
        /// them.
        /// </summary>
        private ConnectionFailedArgs ConnectToAddress(string address, string addiditionalVerificationPassword, VerificationInfo additionlVerificationInfo)
        {
            if (string.IsNullOrEmpty(address))
            {
                return new ConnectionFailedArgs("Empty connection string", ConnectionErrorCode.Error);
            }

            ConnectionOptions args = CreateOptions(address);
            // Uses the timeout loaded by LoadTimeout when present, otherwise 15000 ms. Node
            // connections in ConnectNode use a fixed 10000 ms instead.
            args.Timeout = firstConnectionTimeout.HasValue ? firstConnectionTimeout.Value : 15000;
            // Null on the first attempt. On later passes of Connect's verification loop, these
            // carry the code the user entered and the options from the previous reply.
            args.VerificationPassword = addiditionalVerificationPassword;
            args.Limits = additionlVerificationInfo;
            // Reuses a session token from an earlier login when one is still held, as on a
            // Reconnect whose session has not expired.
            args.Token = clusterInfo?.Session?.Token;


            var initProcessor = CreateProcessor("FirstConnectProccessor", ServerConnectionMode.Undefined);
            ConnectionFailedArgs ret;
            try
            {
                ret = (ConnectionFailedArgs)initProcessor.Connect(args);
            }
            catch
            {
                ReleaseProcessor(initProcessor);
                throw;
            }

            credentials = new CredentialInfo()
            {
                Address = address,
                UseSsl = args.GetUseSsl(),
                UserId = ret.RetryCount
            };

            // When the server demands a password change, the reply is marked failed with a message
            // unless the UI callback exists and reports success.
            if (ret.Options.PasswordChangeRequired)
            {
                var changePassword = UiCallbacks.ChangePassword;
                if (changePassword == null || !changePassword())
                {
                    ret.SetSuccess(false);
                    ret.SetMessage($"Can't change password");
                }
            }

            ReleaseProcessor(initProcessor);
            return ret;
        }


        /// <summary>
        /// Logs a connection failure, adding the address list and the server list as comma-joined
        /// lines. Any exception thrown while logging is swallowed, so error reporting cannot break
        /// the connect path.
        /// </summary>
        private void LogConnectError(string messgage, List<string> connectAddressList, List<string> servers = null)
        {
            try
            {
                Utils.Log("ClusterMsgProcessor::ConnectError::" + messgage);
                if (connectAddressList != null)
                {
                    Utils.Log(
                        $"ClusterMsgProcessor::ConnectionList::{string.Join(", ", connectAddressList.ToArray())}"
                    );
                }
                if (servers != null)
                {
                    Utils.Log(
                        $"ClusterMsgProcessor::Servers::{string.Join(", ", servers.ToArray())}"
                    );
                }
            }
            catch
            {
            }
        }



        /// <summary>
        /// Reconnects with the parameters stored by the last Connect. The token is refreshed first
        /// while the old session may still be valid. Streams are then closed without raising the
        /// disconnect event, so listeners see only the outcome of the new connect.
        /// </summary>
        public IDataResult Reconnect()
        {
            RefreshTokenIfNeeded();
            CloseAllStreams(false);
            var loginInfo = clusterInfo?.Session;
            // An expired session is dropped so its token is not reused by ConnectToAddress. An
            // unexpired one keeps its token for the new login.
            if (loginInfo != null && loginInfo.ExpirationTime < DateTime.UtcNow)
            {
                clusterInfo = null;
            }
            var dataResult = (DataResult)Connect(connectionParameters);
            if (!dataResult.IsSuccess())
            {
                // When the server reports that the session is taken, a detach message goes to the
                // listener and the result is flagged as detached. This lets the caller tell this
                // case apart from other failures.
                if (dataResult.GetErrorType().HasValue
                    && dataResult.GetErrorType().Value == LoginErrorType.SessionTaken)
                {
                    SendDetach();
                    dataResult.SetDetached(true);
                }
            }
            return dataResult;
        }

        /// <summary>
        /// Logs in, then opens the cluster node streams. Addresses are tried in order until one
        /// returns a non-empty server list or a terminal error. The session kept from the login
        /// replies is handed to ConnectToNodes, whose result is returned. Any exception is logged
        /// and turned into a generic failure result.
        /// </summary>
        public IDataResult Connect(ConnectionParameters connectionsParameters)
        {
            try
            {
                // An existing session is closed first, raising the disconnect event, so an old
                // cluster's streams are not left running alongside the new ones.
                if (IsActive)
                {
                    Disconnect(DisconnectReason.NORMAL);
                }

                // Stored for Reconnect and for CreateOptions, which copies these settings into
                // each per-address, per-node and history connection option.
                connectionParameters = connectionsParameters as ConnectionSettings;

                var connectionList = new List<string>();

                connectionsParameters.GetUseSsl();
                // The address string may hold several login addresses separated by spaces,
                // semicolons or commas. Duplicates are dropped and first-seen order is kept; for
                // example "a;b, a" gives the list a, b.
                foreach (var connectAddress in connectionsParameters.GetAddress().Split(new char[] { ' ', ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!connectionList.Contains(connectAddress))
                    {
                        connectionList.Add(connectAddress);
                    }
                }

                // Failover across login addresses. A failure that carries a message moves on to
                // the next address, unless this is the last one or the error is SessionTaken.
                for (var index = 0; index < connectionList.Count; index++)
                {
                    var address = connectionList[index];

                    ConnectionFailedArgs ret = null;
                    VerificationInfo additionalVerification = new VerificationInfo();
                    string additionalVerificationPassword = null;
                    bool needAdditionalVerification = false;

                    // Verification loop for one address. Each pass logs in again, carrying the
                    // code the user typed and the options from the previous reply, until the
                    // server stops asking for verification.
                    do
                    {
                        ret = ConnectToAddress(
                            address,
                            additionalVerificationPassword,
                            additionalVerification
                        );

                        if (ret.IsSuccess())
                        {
                            // A successful address is remembered in QualifierCache even when the
                            // same reply still asks for verification.
                            QualifierCache.Remember(address);
                        }

                        // Another pass is needed when the server asks for verification or reports
                        // that a code was sent.
                        needAdditionalVerification = ret.NeedsVerification() || ret.Options.CodeSent;

                        if (!needAdditionalVerification)
                        {
                            break;
                        }

                        // Any error other than a wrong activation code or a verification request
                        // ends the loop. The error is then judged by the failover check below.
                        if (ret.GetErrorType().HasValue
                            && ret.GetErrorType() != LoginErrorType.WrongActivationCode
                            && ret.GetErrorType() != LoginErrorType.VerificationRequired)
                        {
                            break;
                        }


                        // A wrong code is shown to the user before the screen asks again.
                        // WasEnteredWrongCode below is set when the reply did not report a sent
                        // code.
                        if (ret.GetErrorType() == LoginErrorType.WrongActivationCode && UiCallbacks.ShowMessage != null)
                        {
                            UiCallbacks.ShowMessage(
                                Localization.GetString("screen.login.Wrong activation code. Please check code on your mail and try again."),
                                Localization.GetString("screen.login.Wrong activation code")
                            );
                        }

                        // Without a verification screen the login cannot continue, so Connect
                        // returns a failure without trying other addresses.
                        if (UiCallbacks.RequestVerification == null)
                        {
                            return new DataResult("Can't exist additional verification screen");
                        }

                        var requestInfo = new ArgumentsForAdditionalConnectionVerification
                        {
                            mode = ret.Options.Mode,
                            CredentialsChangeAreMandatory = ret.Options.CredentialsChangeMandatory,
                            WasEnteredWrongCode = !ret.Options.CodeSent
                        };
                        requestInfo.SetDetails(ret.Options.Details);
                        requestInfo.SetConnectionParameters(connectionsParameters);
                        var nw = requestInfo;

                        Params_additionalConnectionVerification res;
                        // OTP mode with an external OTP source uses the separate OTP callback; any
                        // other mode uses the general verification callback.
                        if (ret.Options.Mode == VerificationMode.OTP && ret.Options.UseExternalOtp)
                        {
                            res = UiCallbacks.RequestOtpVerification(nw);
                        }
                        else
                        {
                            res = UiCallbacks.RequestVerification(nw);
                        }

                        additionalVerificationPassword = res?.result;


                        // The options from this reply are sent back to the server on the next pass
                        // through ConnectToAddress.
                        additionalVerification = ret.Options;

                        // A null callback result, or a null answer inside it, ends Connect with a
                        // failed result; no other address is tried.
                        if (additionalVerificationPassword == null)
                        {
                            return new DataResult("  ");
                        }
                    } while (needAdditionalVerification);

                    // Only failures that carry a message trigger failover. A failure without a
                    // message falls through to the session and server-list checks below.
                    if (ret.GetErrorCode() != ConnectionErrorCode.Success && !string.IsNullOrEmpty(ret.GetMessage()))
                    {
                        LogConnectError(ret.GetMessage(), connectionList);
                        // Example with three addresses: an error on the first or second moves on
                        // to the next address, except SessionTaken, which is returned at once. An
                        // error on the third is returned.
                        if (index < connectionList.Count - 1)
                        {
                            if (ret.GetErrorType() != LoginErrorType.SessionTaken)
                            {
                                continue;
                            }
                        }
                        return ret;
                    }

                    // clusterInfo is overwritten by each address whose reply carries a session.
                    // The last such reply before the loop ends is what ConnectToNodes uses.
                    if (ret.Session != null)
                    {
                        clusterInfo = new ClusterConnectionInfo()
                        {
                            Session = ret.Session,
                            Servers = ret.Subscriptions,
                            Address = address,
                            UseSsl = connectionsParameters.GetUseSsl(),
                            AddressList = connectionList,
                            UseMasking = UriValidator.IsMasked(address)
                        };
                        // isLoggedIn later changes how node addresses and SSL are chosen in
                        // ConnectToNodes, ResolveUseSsl and CreateHistoryProvider.
                        isLoggedIn = ret.IsLoggedIn;
                    }

                    // A non-empty server list ends the search. An address that logs in but lists
                    // no servers lets the loop try the next address.
                    if (ret.Subscriptions.Count > 0)
                    {
                        break;
                    }
                }

                // Reached even when no address produced a session; ConnectToNodes then reports
                // "Not found working servers".
                var result = ConnectToNodes();

                return result;
            }
            catch (Exception ex)
            {
                Utils.Log(ex, "ClusterMsgProcessor::Connect::Error during connection");
                return new DataResult("Error during connection");
            }
        }

        /// <summary>
        /// Opens one processor per cluster server other than script-agent servers, connects them in
        /// parallel, and waits for all of them before judging the outcome. It requires a token, at
        /// least one trade server and at least one quote server. Failures after the processors are
        /// created disconnect the cluster before returning an error. On success the processors stay
        /// registered in processorPool and primaryStream is set.
        /// </summary>
        private DataResult ConnectToNodes()
        {
            try
            {
                if (clusterInfo == null)
                {
                    LogConnectError("Not found working servers", new List<string> { "Unknown ConnectAddressList" });
                    return new DataResult("Not found working servers");
                }

                var servers = clusterInfo.Servers;
                var logOn = clusterInfo.Session?.Token;
                var useSSL = clusterInfo.UseSsl;
                var connectAddressList = clusterInfo.AddressList;
                var isUseMasking = clusterInfo.UseMasking;

                if (servers == null || servers.Count == 0)
                {
                    LogConnectError("Not found working servers", connectAddressList);
                    return new DataResult("Not found working servers");
                }

                if (string.IsNullOrEmpty(logOn))
                {
                    LogConnectError("Token not exist", connectAddressList);
                    return new DataResult("Token not exist");
                }

                // Both checks compare modes for exact equality, so a server whose mode combines
                // several flags is counted by neither check.
                if (servers.Count(x => x.GetMode() == ServerConnectionMode.TradeStream) == 0)
                {
                    LogConnectError("No trade connections available", connectAddressList);
                    return new DataResult("No trade connections available");
                }

                if (servers.Count(x => x.GetMode() == ServerConnectionMode.QuoteStream) == 0)
                {
                    LogConnectError("No quote connections available", connectAddressList);
                    return new DataResult("No quote connections available");
                }

                string errorMessage = "";
                LoginErrorType? errorCode = null;

                // Script-agent servers are left out here; CreateHistoryProvider connects to them
                // on demand instead. Sort uses ServerInfo's own ordering, which also sets the
                // order in which results are scanned for a primary below.
                servers = servers.Where(x => !(x.GetMode() == ServerConnectionMode.ScriptAgentStream)).ToList<ServerInfo>();
                servers.Sort();

                bool wasConnected = false;
                // The previous primary is released and cleared, so that OnStreamReady or the
                // result loop below can set the new one.
                if (this.primaryStream != null)
                {
                    ReleaseProcessor(this.primaryStream);
                }
                this.primaryStream = null;

                List<ProcessorTask> list = new List<ProcessorTask>();
                for (int i = 0; i < servers.Count; i++)
                {
                    try
                    {
                        // Before login, and for trade servers, the cluster's SSL flag picks the
                        // server address; logged-in non-trade servers get the non-SSL address.
                        // Example: logged in with SSL on, a quote server uses GetAddress(false)
                        // and a trade server uses GetAddress(true).
                        bool flag = !isLoggedIn || servers[i].GetMode() == ServerConnectionMode.TradeStream ? useSSL : false;
                        string text = servers[i].GetAddress(flag);
                        if (isUseMasking)
                        {
                            text = UriValidator.Mask(text, useSSL);
                        }

                        int id = servers[i].GetId();
                        ServerConnectionMode serverMode = servers[i].GetMode();
                        var ret = CreateProcessor(text, serverMode);

                        // An address of "-1" from the server is logged, but the processor is still
                        // created and registered, and its result is judged like any other below.
                        if (text == "-1")
                        {
                            LogConnectError("Server sent an incorrect address '-1' in ClusterNodeGroup (LogonMessage). Please ensure a valid address is provided.", connectAddressList);
                        }

                        if (ret == null)
                        {
                            LogConnectError(
                                $"InitProcessor returned null for address {text} and mode {serverMode}",
                                connectAddressList
                            );
                            continue;
                        }

                        // The processor is registered under its server id before connecting, and
                        // the chosen address is recorded on its pool entry.
                        processorPool.Register(ret, id);
                        processorPool[ret].Address = text;

                        list.Add(new ProcessorTask(text, logOn, serverMode, ret));
                    }
                    catch (Exception ex)
                    {
                        LogConnectError(
                            $"Exception while processing server index {i}: {ex.Message}",
                            connectAddressList
                        );
                    }
                }

                // Each ProcessorTask runs ConnectNode on its own thread. The joins below block
                // this call until every node attempt has returned, so results are read only after
                // all threads have finished.
                for (int j = 0; j < list.Count; j++)
                {
                    list[j].Worker = ThreadStarter.Start(ConnectNode, list[j]);
                }

                for (int k = 0; k < list.Count; k++)
                {
                    list[k].Worker.Join();
                }

                for (int l = 0; l < list.Count; l++)
                {
                    ProcessorTask qm = list[l];
                    ConnectionFailedArgs rm = qm.Result;

                    // Processors whose connection did not become active are removed from the pool
                    // and disposed, and their results are skipped.
                    if (!qm.Processor.ConnectionCore.IsActive)
                    {
                        processorPool.Unregister(qm.Processor);

                        ReleaseProcessor(qm.Processor);
                        continue;
                    }

                    // wasConnected becomes true if any successful result reports IsReconnecting.
                    // The first successful trade stream in sorted order becomes primary only if
                    // OnStreamReady has not already chosen one.
                    if (rm.IsSuccess())
                    {
                        wasConnected |= rm.IsReconnecting;

                        if (qm.Mode == ServerConnectionMode.TradeStream && this.primaryStream == null)
                        {
                            primaryStream = qm.Processor;
                        }
                    }

                    // The first result with a message stops the scan. Later processors are then
                    // neither checked for activity nor considered as primary.
                    if (!string.IsNullOrEmpty(rm.GetMessage()))
                    {
                        errorMessage = rm.GetMessage();
                        errorCode = rm.GetErrorType();
                        break;
                    }
                }

                // Only OnStreamReady sets isConnected to true, so a cluster where no trade stream
                // reported ready fails here even if node connects succeeded. An empty message, or
                // the generic datastream message, is replaced by "Cluster configuration error".
                if (!isConnected || !string.IsNullOrEmpty(errorMessage))
                {
                    if (!isConnected)
                    {
                        if (string.IsNullOrEmpty(errorMessage) || errorMessage == "connect.connection.datastream.error")
                        {
                            errorMessage = "Cluster configuration error";
                        }
                    }

                    Disconnect(DisconnectReason.CONNECT_ERROR);

                    LogConnectError(errorMessage, connectAddressList);

                    DataResult dataResult1 = new DataResult(errorMessage);
                    dataResult1.SetErrorType(errorCode);
                    return dataResult1;
                }

                // Even with a ready trade stream, the connect fails unless some successful node
                // result reported IsReconnecting. In that case the result is marked as not
                // reconnectable.
                if (!wasConnected)
                {
                    Disconnect(DisconnectReason.NOT_FIND_WORK_AREA);

                    LogConnectError("Some error was occured, check SingleMessageProcessor errors", connectAddressList);
                    var dr = new DataResult("connect.connection.datastream.error");
                    dr.SetCanReconnect(false);
                    return dr;
                }

                return new DataResult();
            }
            catch (Exception ex)
            {
                // An unexpected exception still tears down whatever was created, and a failure
                // result is returned instead of the exception.
                LogConnectError("Unexpected exception in ConnectToNodes: " + ex.Message, clusterInfo?.AddressList);
                Disconnect(DisconnectReason.CONNECT_ERROR);
                return new DataResult("Unexpected exception occurred");
            }
        }

        /// <summary>
        /// Only a trade-mode processor counts, and only the first one while isConnected is false.
        /// The event is raised outside the lock, so handlers do not hold up other processors
        /// waiting on streamReadyLock.
        /// </summary>
        private void OnStreamReady(VeldeVoConnection selviFenMsgProcessor)
        {
            lock (streamReadyLock)
            {
                if (isConnected)
                {
                    return;
                }

                if (selviFenMsgProcessor.Mode != ServerConnectionMode.TradeStream)
                    return;

                this.primaryStream = selviFenMsgProcessor;
                this.isConnected = true;
            }

            this.onConnect?.Invoke(this, ConnectionState.Connected);
        }

        /// <summary>
        /// The reason argument is not used. An active session is closed with the disconnect event;
        /// an inactive one is left untouched.
        /// </summary>
        public void Disconnect(DisconnectReason reason)
        {

            if (IsActive)
            {
                CloseAllStreams(true);
            }
        }

        /// <summary>
        /// Monitor.TryEnter makes overlapping calls skip rather than wait. If another thread is
        /// already closing streams, this call returns without doing anything and raises no event.
        /// The keys are copied to a list before any processor is released.
        /// </summary>
        private void CloseAllStreams(bool needDisconnect)
        {
            if (Monitor.TryEnter(this))
            {
                try
                {
                    lock (processorPool.AllStreams)
                    {
                        foreach (var msgProcessor in processorPool.AllStreams.Keys.OfType<VeldeVoConnection>().ToList())
                        {
                            ReleaseProcessor(msgProcessor);
                        }
                    }
                    processorPool.Clear();
                }
                catch (Exception ex)
                {
                    Utils.Log(ex);
                }
                // Resetting isConnected lets the next OnStreamReady pick a new primary. Reconnect
                // passes false, so listeners are not told about this intermediate close.
                isConnected = false;
                if (needDisconnect)
                {
                    this.onDisconnect?.Invoke(this);
                }

                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Reflects the pool's view of the node streams. isConnected, by contrast, tracks whether a
        /// trade stream has reported ready.
        /// </summary>
        public bool Connected
        {
            get
            {
                return processorPool.IsConnected();
            }
        }

        /// <summary>
        /// Rules go only to the primary trade stream; the other node streams are not given them
        /// here.
        /// </summary>
        public void InitRules(Rules ruleSet)
        {
            if (primaryStream != null)
            {
                primaryStream.InitRules(ruleSet);
            }
        }

        public string VendorName
        {
            get
            {
                return "ZALTALIX";
            }
        }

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

        /// <summary>
        /// Lock-free subscription. The handler list is rebuilt and swapped in with
        /// Interlocked.CompareExchange, and the loop retries if another thread changed it between
        /// the read and the swap. The other three events use the same pattern.
        /// </summary>
        public event ConnectHandler OnConnect
        {
            add
            {
                ConnectHandler onConnectDelegate = this.onConnect;
                ConnectHandler comparand;
                do
                {
                    comparand = onConnectDelegate;
                    var value2 = (ConnectHandler)Delegate.Combine(comparand, value);
                    onConnectDelegate = Interlocked.CompareExchange(ref this.onConnect, value2, comparand);
                }
                while (onConnectDelegate != comparand);
            }
            remove
            {
                ConnectHandler onConnectDelegate = this.onConnect;
                ConnectHandler comparand;
                do
                {
                    comparand = onConnectDelegate;
                    var value2 = (ConnectHandler)Delegate.Remove(comparand, value);
                    onConnectDelegate = Interlocked.CompareExchange(ref this.onConnect, value2, comparand);
                }
                while (onConnectDelegate != comparand);
            }
        }

        public event DisconnectHandler OnDisconnect
        {
            add
            {
                DisconnectHandler onDisconnectDelegate = this.onDisconnect;
                DisconnectHandler comparand;
                do
                {
                    comparand = onDisconnectDelegate;
                    var value2 = (DisconnectHandler)Delegate.Combine(comparand, value);
                    onDisconnectDelegate = Interlocked.CompareExchange(ref this.onDisconnect, value2, comparand);
                }
                while (onDisconnectDelegate != comparand);
            }
            remove
            {
                DisconnectHandler onDisconnectDelegate = this.onDisconnect;
                DisconnectHandler comparand;
                do
                {
                    comparand = onDisconnectDelegate;
                    var value2 = (DisconnectHandler)Delegate.Remove(comparand, value);
                    onDisconnectDelegate = Interlocked.CompareExchange(ref this.onDisconnect, value2, comparand);
                }
                while (onDisconnectDelegate != comparand);
            }
        }

        public event MessageSndRcvHandler OnMessageSndRcv
        {
            add
            {
                MessageSndRcvHandler onMessageSndRcvDelegate = this.onMessageSndRcv;
                MessageSndRcvHandler comparand;
                do
                {
                    comparand = onMessageSndRcvDelegate;
                    var value2 = (MessageSndRcvHandler)Delegate.Combine(comparand, value);
                    onMessageSndRcvDelegate = Interlocked.CompareExchange(ref this.onMessageSndRcv, value2, comparand);
                }
                while (onMessageSndRcvDelegate != comparand);
            }
            remove
            {
                MessageSndRcvHandler onMessageSndRcvDelegate = this.onMessageSndRcv;
                MessageSndRcvHandler comparand;
                do
                {
                    comparand = onMessageSndRcvDelegate;
                    var value2 = (MessageSndRcvHandler)Delegate.Remove(comparand, value);
                    onMessageSndRcvDelegate = Interlocked.CompareExchange(ref this.onMessageSndRcv, value2, comparand);
                }
                while (onMessageSndRcvDelegate != comparand);
            }
        }

        /// <summary>
        /// Relays send and receive notifications from node processors, with this instance as the
        /// sender.
        /// </summary>
        protected void NotifyMessageType(MessageDirection msgType)
        {
            if (this.onMessageSndRcv != null)
            {
                this.onMessageSndRcv(this, msgType);
            }
        }

        public void RemoveListener(IMessageListener listener)
        {
            messageListener = null;
        }

        /// <summary>
        /// Holds a single listener; a second AddListener replaces the first instead of adding to
        /// it.
        /// </summary>
        public void AddListener(IMessageListener listener)
        {
            messageListener = listener;
        }

        /// <summary>
        /// All messages bound for the application leave through here. They are dropped while no
        /// listener is set.
        /// </summary>
        public void ForwardToListener(Message msg)
        {
            if (messageListener != null)
            {
                messageListener.newMessage(this, msg);
            }
        }

        public event VendorMessageHandler VendorMessage
        {
            add
            {
                VendorMessageHandler eventHandler = this.vendorMessageHandler;
                VendorMessageHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    VendorMessageHandler value2 = (VendorMessageHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this.vendorMessageHandler, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                VendorMessageHandler eventHandler = this.vendorMessageHandler;
                VendorMessageHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    VendorMessageHandler value2 = (VendorMessageHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange(ref this.vendorMessageHandler, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        /// <summary>
        /// Routing order: a message with an agent name goes to that agent's node, then a message
        /// that names cluster nodes goes to those nodes. Only otherwise does the message type pick
        /// a handler below, and unlisted types go to the primary stream.
        /// </summary>
        public void SendMessageToVendor(VendorMessage message)
        {
            if (TrySendByAgent(message))
            {
                return;
            }

            if (TrySendByClusterNodes(message))
            {
                return;
            }


            switch (message.GetMessageType())
            {
                case VendorMessageType.Token:
                    ApplyToken(message);
                    break;
                case VendorMessageType.GroupOrders:
                    SendGroupedOrders(message);
                    break;
                case VendorMessageType.DirectRequest:
                    SendDirectRequest(message);
                    break;
                case VendorMessageType.PriceRequest:
                    SendPriceRequest(message);
                    break;
                case VendorMessageType.AllInfoRequest:
                    SendAllInfoRequest(message);
                    break;
                case VendorMessageType.ChangePassword:
                    ChangePassword(message);
                    break;
                case VendorMessageType.QuoteRouteRequest:
                    SendQuoteRouteRequest(message);
                    break;
                case VendorMessageType.RoutedRequest:
                    SendByRoute(message);
                    break;
                case VendorMessageType.QuoteStreamRequest:
                    SendToFirstQuoteStream(message);
                    break;
                case VendorMessageType.MaterialRequest:
                    SendMaterialRequests((MaterialRequestMessage)message);
                    break;
                default:
                    SendToPrimary(message);
                    break;
            }

        }

        /// <summary>
        /// DirectRequest messages are excluded so they reach SendDirectRequest. An agent without a
        /// known account goes to primaryStream. A known account whose node stream is not found
        /// gives null, and routing moves on to the cluster-node step.
        /// </summary>
        private bool TrySendByAgent(VendorMessage message)
        {
            var agentName = message.GetAgentName();
            if (!string.IsNullOrEmpty(agentName) && message.GetMessageType() !=
                VendorMessageType.DirectRequest)

            {
                var accountByAgent = ClientSession.Current().DataCache.GetAccounts().GetAccountByName(agentName);
                var nodeStream = accountByAgent == null ? this.primaryStream : FindStreamByNode(accountByAgent.ClusterNode);
                if (nodeStream != null)
                {
                    ((DataStream)nodeStream).SendMessageToVendor(message);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Applies only when at least one node name is non-empty. Each named node gets the message,
        /// with primaryStream standing in for names that match no stream. The message counts as
        /// handled unless some name found neither a node nor a primary stream.
        /// </summary>
        private bool TrySendByClusterNodes(VendorMessage message)
        {
            if (message.GetClusterNodes().Any(cn => !string.IsNullOrEmpty(cn)))
            {
                var sentToExchangeNode = true;
                foreach (var cn in message.GetClusterNodes())
                {
                    var targetNode = FindStreamByNode(cn) ?? primaryStream;

                    if (targetNode == null)
                    {
                        sentToExchangeNode = false;
                        continue;
                    }

                    ((DataStream)targetNode).SendMessageToVendor(message);
                }

                if (sentToExchangeNode)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Token messages are answered locally by filling in the current session token; nothing is
        /// sent to a node.
        /// </summary>
        private void ApplyToken(VendorMessage message)
        {
            if (message is TokenMessage tokenMessage)
            {
                tokenMessage.SetToken(clusterInfo?.Session?.Token);
            }
        }

        /// <summary>
        /// Splits a group order by the node that owns each request's account, then sends one group
        /// message per node and copies results back. Requests whose node cannot be found are
        /// dropped. SetResult runs per group, so the message keeps the result of the last group
        /// enumerated that had one.
        /// </summary>
        private void SendGroupedOrders(VendorMessage message)
        {

            var assignedOrdersByNode = new Dictionary<IVendorStream, List<OrderRequest>>();

            var msg = (GroupOrderMessage)message;
            foreach (var r in msg.GetRequests())
            {
                var accountByAgent = ClientSession.Current().DataCache.GetAccounts().GetAccountByName(r.GetAgentName());
                var nodeStream = accountByAgent == null ? this.primaryStream : FindStreamByNode(accountByAgent.ClusterNode);
                if (nodeStream == null)
                {
                    continue;
                }

                List<OrderRequest> nodeRequests;

                if (!assignedOrdersByNode.ContainsKey(nodeStream))
                {
                    assignedOrdersByNode[nodeStream] = nodeRequests = new List<OrderRequest>();
                }
                else
                {
                    nodeRequests = assignedOrdersByNode[nodeStream];
                }

                nodeRequests.Add(r);
            }

            foreach (var assignedOrder in assignedOrdersByNode)
            {

                var assignedRequest = new GroupOrderMessage();
                var targetNodeStream = assignedOrder.Key;

                if (targetNodeStream != null)
                {
                    assignedOrder.Value.ForEach(assignedRequest.AddRequest);
                    ((DataStream)targetNodeStream).SendMessageToVendor(assignedRequest);

                    if (assignedRequest.HasResult())
                    {
                        msg.SetResult((OrderResult)assignedRequest.GetResult());
                    }
                }
            }
        }

        /// <summary>
        /// Requires a completed login, since clusterInfo is read without a null check. The host of
        /// the first server with the trade flag is used; the login address is used when there is no
        /// such server or its host is null.
        /// </summary>
        private void SendDirectRequest(VendorMessage message)
        {
            var targetServer = clusterInfo.Servers?.FirstOrDefault(server => server.GetMode().HasFlag(ServerConnectionMode.TradeStream));


            DirectRequestSender.Send(
                targetServer?.GetHost(clusterInfo.UseSsl) ?? clusterInfo.Address,
                clusterInfo.UseSsl,
                (DirectRequestMessage)message
            );
        }

        /// <summary>
        /// Each request gets a fresh history provider for its quote route, disposed by the using
        /// block once the message is sent. A null provider means no stream is known for the route,
        /// and nothing is sent.
        /// </summary>
        private void SendPriceRequest(VendorMessage message)
        {
            var priceRequest = ((PriceRequestMessage)message).GetParams();

            using (var quoteStreamNode = CreateHistoryProvider(priceRequest?.GetRoute().QuoteRouteId))
            {
                if (quoteStreamNode == null)
                {
                    return;
                }

                ((DataStream)quoteStreamNode).SendMessageToVendor(message);
            }
        }

        /// <summary>
        /// Same pattern as SendPriceRequest, keyed by the all-info request's quote route.
        /// </summary>
        private void SendAllInfoRequest(VendorMessage message)
        {
            var allInfoRequest = ((AllInfoRequestMessage)message).GetParams();
            using (var quoteStreamNode = CreateHistoryProvider(allInfoRequest?.GetRoute().QuoteRouteId))
            {
                if (quoteStreamNode == null)
                {
                    return;
                }

                ((DataStream)quoteStreamNode).SendMessageToVendor(message);
            }
        }

        private void ChangePassword(VendorMessage message)
        {
            ProcessChangePassword((ChangePasswordMessage)message);
        }

        /// <summary>
        /// Here each step of the route lookup tolerates null. A message without params or route
        /// passes null, and then gets a provider only if the cluster lists a script-agent server.
        /// </summary>
        private void SendQuoteRouteRequest(VendorMessage message)
        {
            var quoteRouteId = ((QuoteRouteMessage)message).GetParams()?.GetRoute()?.QuoteRouteId;

            using (var quoteStreamNode = CreateHistoryProvider(quoteRouteId))
            {
                if (quoteStreamNode == null)
                {
                    return;
                }

                ((DataStream)quoteStreamNode).SendMessageToVendor(message);
            }
        }

        /// <summary>
        /// Sent to the quote stream that holds the route id; nothing is sent when no stream holds
        /// it.
        /// </summary>
        private void SendByRoute(VendorMessage message)
        {
            var wlGuidMsg = (RoutedRequestMessage)message;
            var tradeNode = (DataStream)FindStreamByRoute(wlGuidMsg.GetQuoteRouteId());

            tradeNode?.SendMessageToVendor(message);
        }

        /// <summary>
        /// Uses the first key of the quote-stream dictionary, whatever routes that stream serves.
        /// </summary>
        private void SendToFirstQuoteStream(VendorMessage message)
        {
            var tradeNode = (DataStream)processorPool.QuoteStreams.Keys.FirstOrDefault();
            tradeNode?.SendMessageToVendor(message);
        }

        /// <summary>
        /// Splits requests by the quote stream that owns each route and sends one message per
        /// stream. Requests whose route has no stream are dropped.
        /// </summary>
        private void SendMaterialRequests(MaterialRequestMessage message)
        {
            var materialRequests = new Dictionary<DataStream, List<MaterialRequest>>();
            for (int i = 0; i < message.Requests.Count; i++)
            {
                var req = message.Requests[i];
                var targetStream = (DataStream)FindStreamByRoute(req.GetQuoteRouteId());
                if (targetStream != null)
                {
                    if (!materialRequests.TryGetValue(targetStream, out var val))
                    {
                        val = new List<MaterialRequest>();
                        materialRequests.Add(targetStream, val);
                    }
                    val.Add(req);
                }
            }
            foreach (var req in materialRequests)
            {
                var assignedNode = req.Key;
                var assignedMessage = new MaterialRequestMessage(req.Value);
                assignedNode.SendMessageToVendor(assignedMessage);
            }
        }

        /// <summary>
        /// Dropped when there is no primary stream.
        /// </summary>
        private void SendToPrimary(VendorMessage message)
        {
            primaryStream?.SendMessageToVendor(message);
        }

        /// <summary>
        /// Runs from the timer every 10 seconds and from Reconnect. It acts only after a trade
        /// stream has reported ready and a session exists. Locking the ClusterConnectionInfo
        /// instance keeps the timer and Reconnect from refreshing the same session at once. Any
        /// exception disconnects the cluster.
        /// </summary>
        private void RefreshTokenIfNeeded()
        {
            if (!this.isConnected)
            {
                return;
            }
            var info = clusterInfo;
            var node = info?.Session;

            if (node == null)
                return;


            lock (info)
            {
                try
                {
                    // Threshold in minutes: with 20 minutes left the method returns; with 15 or
                    // fewer it refreshes.
                    var updateTokenBeforeMinutes = 15L;

                    if (node.MinutesLeft > updateTokenBeforeMinutes)
                    {
                        return;
                    }

                    RefreshToken(info);
                }
                catch
                {
                    Disconnect(DisconnectReason.SAME_TOKEN);
                }
            }
        }

        /// <summary>
        /// Sends the refresh token to the login address first. If that reply is not a logon reply,
        /// the other addresses in the list are tried in order until one answers with one. A final
        /// server error disconnects, and a logon reply replaces the session. Any other reply leaves
        /// the old session in place.
        /// </summary>
        private void RefreshToken(ClusterConnectionInfo connectionInfo)
        {
            var unitedLogonRq = new UnitedLogonMessage();
            unitedLogonRq.SetRefreshToken(connectionInfo.Session.RefreshToken);

            var unitedLogonRp = RequestClient.Send(unitedLogonRq, connectionInfo.Address, connectionInfo.UseSsl);
            if (!(unitedLogonRp is UnitedLogonMessage))
            {
                if (unitedLogonRp is ServerErrorMessage errorRp)
                {
                    Utils.Log(
                        "Refresh token error: " + errorRp.GetText()
                    );
                }
                else
                {
                    Utils.Log(
                        "Refresh token error: node not responce " + connectionInfo.Address
                    );
                }

                // Example: with addresses a, b and c and login address b, a failed reply from b
                // leads to tries on a and then c, stopping at the first logon reply.
                foreach (var node in connectionInfo.AddressList)
                {
                    if (node == connectionInfo.Address)
                    {
                        continue;
                    }

                    unitedLogonRp = RequestClient.Send(unitedLogonRq, node, connectionInfo.UseSsl);
                    if (unitedLogonRp is UnitedLogonMessage)
                    {
                        break;
                    }
                }

                if (unitedLogonRp is ServerErrorMessage)
                {
                    Disconnect(DisconnectReason.SAME_TOKEN);
                    return;
                }
            }

            if (unitedLogonRp is UnitedLogonMessage logonRp)
            {
                connectionInfo.Session = logonRp.GetSession();
            }
        }

        /// <summary>
        /// Closes an active session, then releases the primary stream and each pooled processor and
        /// stops the refresh timer. Exceptions are logged rather than thrown.
        /// </summary>
        public void Dispose()
        {
            if (IsActive)
            {
                Disconnect(DisconnectReason.NORMAL);
            }

            try
            {
                if (this.primaryStream != null)
                {
                    ReleaseProcessor(primaryStream);
                    primaryStream = null;
                }

                lock (processorPool.AllStreams)
                {
                    foreach (VeldeVoConnection el in processorPool.AllStreams.Keys)
                    {
                        ReleaseProcessor(el);
                    }

                    processorPool.AllStreams.Clear();
                }
                StopTimer();
            }
            catch (Exception ex)
            {
                Utils.Log(ex);
            }
        }

        /// <summary>
        /// Delegates to ChangeSubscription, which splits the items across quote streams by route.
        /// </summary>
        public bool SubscribeQuote(SubscribeMessage subscribeVendorMessage)
        {
            return ChangeSubscription(subscribeVendorMessage, true);
        }

        public bool UnSubscribeQuote(SubscribeMessage subscribeVendorMessage)
        {
            return ChangeSubscription(subscribeVendorMessage, false);
        }

        /// <summary>
        /// Groups the items by the quote stream that serves each route and sends each stream its
        /// own subscribe or unsubscribe message. Items whose route has no stream are skipped, and
        /// the method returns true in every case.
        /// </summary>
        private bool ChangeSubscription(SubscribeMessage subscribeVendorMessage, bool subscribe)
        {
            var assignedMessage = new Dictionary<IQuoteDataProvider, SubscriptionGroup>();

            for (int i = 0; i < subscribeVendorMessage.GetCount(); i++)
            {
                var quoteRouteId = subscribeVendorMessage.GetItem(i).GetRoute().QuoteRouteId;
                var streamForRoute = FindStreamByRoute(quoteRouteId);

                if (streamForRoute != null)
                {
                    SubscriptionGroup val = null;
                    assignedMessage.TryGetValue(streamForRoute, out val);
                    if (val == null)
                    {
                        assignedMessage[streamForRoute] = val = new SubscriptionGroup();
                    }

                    val.Requests.Add(subscribeVendorMessage.GetItem(i));
                }
            }

            foreach (var assignedStream in assignedMessage.Keys)
            {
                var assignedRequest = new SubscribeMessage();
                var val = assignedMessage[assignedStream];

                val.Requests.ForEach(x => assignedRequest.Add(x.GetRoute(), x.GetSymbol(), x.GetQuoteType()));

                if (subscribe)
                {
                    assignedStream.SubscribeQuote(assignedRequest);
                }
                else
                {
                    assignedStream.UnSubscribeQuote(assignedRequest);
                }
            }
            return true;
        }

        /// <summary>
        /// A temporary history provider is created for each call and disposed afterwards. An
        /// unknown route or a null reply gives an empty list instead of null.
        /// </summary>
        public List<VendorHistoryData> GetHistory(HistoryParams historyParams)
        {
            using (var quoteStream = CreateHistoryProvider(historyParams?.GetRoute().QuoteRouteId))
            {
                if (quoteStream == null)
                {
                    return new List<VendorHistoryData>();
                }

                return quoteStream.GetHistory(historyParams) ?? new List<VendorHistoryData>();
            }
        }

        /// <summary>
        /// Builds a new processor for history and quote requests but does not call Connect on it;
        /// the caller owns it and disposes it. A script-agent server in the cluster list takes
        /// precedence over the route's quote stream. Without one, the route must map to a quote
        /// stream that has server time info.
        /// </summary>
        private IHistoryDataProvider CreateHistoryProvider(int? quoteRouteId)
        {
            if (clusterInfo == null || clusterInfo.Servers == null)
            {
                // Before login there is no server list. A script-agent process then gets an
                // unconfigured processor, and other callers get null.
                if (Utils.IsScriptAgent)
                {
                    return CreateProcessor("HistoryStream::ScriptAgent", ServerConnectionMode.ScriptAgentStream);
                }

                return null;
            }

            var masked = false;
            var address = string.Empty;

            var modeForHistory = new ServerAggregations();

            var agentStreamAddressList = clusterInfo.Servers.Where(x => x.GetMode() == ServerConnectionMode.ScriptAgentStream).ToList();


            var useScriptAgent = agentStreamAddressList.Count > 0;
            if (useScriptAgent)
            {
                var agentSteramAddress = agentStreamAddressList[0];
                // The masked flag comes from the primary stream's server time info only before
                // login; after login it is forced to false below.
                masked = !isLoggedIn ? (primaryStream != null && primaryStream.ServerTimeInfo != null && primaryStream.ServerTimeInfo.IsMasked) : false;
                address = agentSteramAddress.GetAddress(masked);

                modeForHistory = agentSteramAddress.GetAggregations();
            }
            else
            {
                VeldeVoConnection quoteStream = null;
                if (quoteRouteId.HasValue)
                {
                    quoteStream = FindStreamByRoute(quoteRouteId.Value) as VeldeVoConnection;
                }

                if (quoteStream?.ServerTimeInfo == null)
                {
                    return null;
                }

                masked = quoteStream.ServerTimeInfo.IsMasked;
                address = UriValidator.Unmask(quoteStream.ServerTimeInfo.Address);
            }


            if (isLoggedIn)
            {
                masked = false;
            }

            if (clusterInfo.UseMasking)
            {
                address = UriValidator.Mask(address, masked);
            }

            var provider = CreateProcessor("HistoryStream::" + address, ServerConnectionMode.ScriptAgentStream);

            // The provider takes the session id of the first pooled processor whose
            // ServerSessionId is not int.MaxValue. If no processor qualifies, RouteId keeps its
            // initial value.
            int? startHistoryRouteId = processorPool.AllStreams.Keys.Select(x => x as VeldeVoConnection)
                                    .Where(y => y != null && y.ServerSessionId != int.MaxValue)
                                    .Select(z => (int?)z.ServerSessionId)
                                    .FirstOrDefault();

            if (startHistoryRouteId.HasValue)
            {
                provider.ConnectionCore.RouteId = startHistoryRouteId.Value;
            }


            var connectionInfo = CreateOptions(address);
            // The masked flag is also what turns SSL on or off for the history connection.
            connectionInfo.SetUseSsl(masked);

            provider.ConnectionCore.Configure(null, connectionInfo);
            provider.ApplyServerAggregations(modeForHistory);
            provider.SetQuoteHistoryNode(useScriptAgent);
            return provider;
        }


        /// <summary>
        /// An order without an account goes to the primary trade stream; otherwise it goes to the
        /// stream of the account's cluster node. A null result means no stream was found.
        /// </summary>
        public TradeResult PlaceOrder(PlaceOrderParams placeOrderMessage)
        {
            var account = placeOrderMessage.Account;
            var tradeNode = account == null ? this.primaryStream : FindStreamByNode(account.ClusterNode);


            return tradeNode?.PlaceOrder(placeOrderMessage);
        }

        /// <summary>
        /// When only an order id is given, the account is looked up in the live orders, then the
        /// synthetic orders, then the cached orders of DCache, and finally by numeric id. The first
        /// account found picks the node.
        /// </summary>
        public TradeResult CancelOrder(CancelOrderParams cancelOrderMessage)
        {
            var account = cancelOrderMessage.Account;

            if (account == null && cancelOrderMessage.GetOrderId() != null)
            {
                var dCache = ClientSession.Current().DataCache;
                var orderId = cancelOrderMessage.GetOrderId();

                var order = dCache.GetOrders().FindOrder(orderId);

                if (order != null)
                {
                    account = order.GetAccount();
                }

                if (account == null)
                {
                    var targetSynthOrder = dCache.GetOrders().FindSynthOrder(orderId);
                    if (targetSynthOrder != null)
                    {
                        account = targetSynthOrder.GetAccount();
                    }
                }

                if (account == null && dCache.DCache != null)
                {
                    var cacheOrder = dCache.DCache.GetOrders().FindCachedOrder(orderId);
                    if (cacheOrder != null)
                    {
                        account = cacheOrder.GetAccount();
                    }
                }

                if (account == null && dCache.DCache != null && long.TryParse(orderId, out long lOrderId))
                {
                    // A non-numeric order id skips this step. This step is reached only when
                    // every earlier lookup failed.
                    var orderList = ClientSession.Current().DataCache.GetOrders().FindOrdersById(lOrderId);
                    if (orderList != null && orderList.Count > 0 && orderList[0] != null)
                    {
                        order = orderList[0];
                    }

                    if (order != null)
                    {
                        account = order.GetAccount();
                    }
                }
            }


            var tradeStream = account == null ? this.primaryStream : FindStreamByNode(account.ClusterNode);


            return tradeStream?.CancelOrder(cancelOrderMessage);
        }

        /// <summary>
        /// Same routing as PlaceOrder: the primary stream when there is no account, otherwise the
        /// account's node, and null when that node's stream is not found.
        /// </summary>
        public TradeResult RollbackPosition(RollbackPositionParams rollbackPositionMessage)
        {
            var account = rollbackPositionMessage.Account;
            var tradeStream = account == null ? this.primaryStream : FindStreamByNode(account.ClusterNode);


            return tradeStream?.RollbackPosition(rollbackPositionMessage);
        }

        /// <summary>
        /// Routed like PlaceOrder.
        /// </summary>
        public TradeResult ClosePosition(ClosePositionParams closePositionMessage)
        {
            var account = closePositionMessage.Account;
            var tradeStream = account == null ? this.primaryStream : FindStreamByNode(account.ClusterNode);


            return tradeStream?.ClosePosition(closePositionMessage);
        }

        /// <summary>
        /// Routed like PlaceOrder.
        /// </summary>
        public TradeResult ReplaceOrder(ReplaceOrderParams replaceOrderMessage)
        {
            var account = replaceOrderMessage.Account;
            var tradeStream = account == null ? this.primaryStream : FindStreamByNode(account.ClusterNode);

            return tradeStream?.ReplaceOrder(replaceOrderMessage);
        }

        /// <summary>
        /// Reports come only from the primary stream; before one exists, an empty result is
        /// returned.
        /// </summary>
        public ReportResult GetReport(ReportParams paramsTable)
        {

            if (this.primaryStream == null)
            {
                return new ReportResult();
            }

            return this.primaryStream.GetReport(paramsTable);
        }

        public void GetMargin(IMarginRq request)
        {
            primaryStream?.GetMargin(request);
        }

        /// <summary>
        /// Called from any node processor; passes the message, with the sending node, into
        /// ProcessMessage.
        /// </summary>
        private void OnProcessorMessage(IVendorStream sender, Message message)
        {
            ProcessMessage(sender, message);
        }

        private void OnProcessorMessageSndRcv(DataStream sender, MessageDirection messageType)
        {
            NotifyMessageType(messageType);
        }

        private void OnProcessorVendorMessage(object sender, Hashtable message)
        {
            VendorMessageHandler eventHandler = this.vendorMessageHandler;
            if (eventHandler != null)
            {
                eventHandler(this, message);
            }
        }

        /// <summary>
        /// A disconnect of any single node processor closes the whole cluster and raises the
        /// disconnect event.
        /// </summary>
        private void OnProcessorDisconnect(DataStream sender)
        {
            Disconnect(DisconnectReason.SOCKET);
        }

        /// <summary>
        /// Ignored while the pool reports no connection, and when the node itself reports Restored.
        /// Any other state from a node is passed on as Restored; the first Connected event comes
        /// from OnStreamReady.
        /// </summary>
        private void OnProcessorConnect(DataStream sender, ConnectionState state)
        {
            if (!Connected)
            {
                return;
            }

            if (state == ConnectionState.Restored)
            {
                return;
            }

            this.onConnect?.Invoke(this, ConnectionState.Restored);
        }

        /// <summary>
        /// Central dispatch for messages from all node processors. It decides which messages reach
        /// the listener and tags trading messages with their source node.
        /// </summary>
        private void ProcessMessage(IVendorStream sender, Message message)
        {

            switch (message.Code)
            {
                // A finishblocktransfer command marks the sending node as done. It is forwarded
                // only once the pool reports every transfer complete; other block commands are
                // forwarded at once.
                case MessageCode.BlockTransfer:
                    var blockMessage = (BlockMessage)message;
                    if (blockMessage.Command == "finishblocktransfer")
                    {
                        processorPool.MarkFinished(sender);

                        if (!processorPool.IsTransferComplete())
                        {
                            break;
                        }
                    }
                    ForwardToListener(message);
                    return;
                case MessageCode.Order:
                case MessageCode.Position:
                case MessageCode.AccountStatus:
                case MessageCode.Trade:
                case MessageCode.OrderHistory:
                case MessageCode.AccountOperation:
                case MessageCode.PositionUpdate:
                    // Trading messages are stamped with the sending node's key, the same key
                    // FindStreamByNode matches when an account's cluster node is later used for
                    // routing.
                    message.ClusterNode = GetNodeKey(sender);
                    ForwardToListener(message);
                    break;
                case MessageCode.Quote:
                case MessageCode.Level2:
                case MessageCode.Level3:
                case MessageCode.TradeTick:
                case MessageCode.DayBar:
                case MessageCode.QuoteSnapshot:
                case MessageCode.Level2Snapshot:
                    // Market data is forwarded only from streams whose mode includes the quote
                    // flag, so copies arriving on other streams are dropped.
                    if ((((DataStream)sender).Mode & ServerConnectionMode.QuoteStream) != ServerConnectionMode.QuoteStream)
                        break;

                    ForwardToListener(message);

                    break;
                // Route info first updates which quote streams serve the route, so route lookups
                // already see the change when listeners receive it.
                case MessageCode.RouteInfo:
                    var feeMessage = (RouteInfoMessage)message;
                    UpdateRoutes(feeMessage);
                    ForwardToListener(message);
                    break;
                // Session-level messages are consumed here and not forwarded.
                case MessageCode.Logon:
                case MessageCode.Ping:
                case MessageCode.Unknown:
                    break;
                default:
                    ForwardToListener(message);
                    break;
            }
        }

        /// <summary>
        /// Linear scan under the quote-stream lock. It returns the first stream in dictionary order
        /// whose route list contains the id, or null.
        /// </summary>
        private IQuoteDataProvider FindStreamByRoute(int quoteRouteId)
        {
            lock (processorPool.QuoteStreams)
            {
                foreach (var item in processorPool.QuoteStreams.Keys)
                {
                    if (processorPool.QuoteStreams[item].RouteIds.Contains(quoteRouteId))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Copies the pool's keys into a new array, so callers get a snapshot of the current
        /// streams.
        /// </summary>
        internal IVendorStream[] GetLoginStreams()
        {
            var array = new IVendorStream[processorPool.LoginStreams.Count];
            this.processorPool.LoginStreams.Keys.CopyTo(array, 0);
            return array;
        }

        internal IVendorStream[] GetQuoteStreams()
        {
            var array = new IVendorStream[processorPool.QuoteStreams.Count];
            this.processorPool.QuoteStreams.Keys.CopyTo(array, 0);
            return array;
        }

        /// <summary>
        /// Matches logged-in streams by the key from GetNodeKey, the same key ProcessMessage stamps
        /// on trading messages. Returns null when no stream matches.
        /// </summary>
        private IVendorStream FindStreamByNode(string key)
        {
            lock (processorPool.LoginStreams)
            {
                foreach (var item in processorPool.LoginStreams.Keys)
                {
                    if (GetNodeKey(item) == key)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The key is the stream's hash code as text; a null stream gives an empty string.
        /// </summary>
        private string GetNodeKey(IVendorStream stream)
        {
            if (stream == null)
            {
                return "";
            }
            return stream.GetHashCode().ToString();
        }

        /// <summary>
        /// Thread body started by ConnectToNodes. The result is stored on the task and read by
        /// ConnectToNodes after Join.
        /// </summary>
        private void ConnectNode(object obj)
        {
            var task = (ProcessorTask)obj;
            var nodeAddress = task.Address;
            var mode = task.Mode;
            var streamForAddress = task.Processor;

            var s1 = CreateOptions(nodeAddress);
            s1.Timeout = 10000;
            s1.Token = task.Token;
            // The SSL flag copied from the saved parameters is adjusted per node and per mode by
            // ResolveUseSsl.
            s1.SetUseSsl(ResolveUseSsl(nodeAddress, s1.GetUseSsl(), mode));

            // When SSL ends up off but the address is in secure form, the address is unmasked and
            // masked again with SSL off, so it matches the plain connection.
            if (!s1.GetUseSsl() && UriValidator.IsSecureAddress(nodeAddress))
            {
                s1.SetAddress(UriValidator.Mask(UriValidator.Unmask(nodeAddress), false));
            }


            var ret = (ConnectionFailedArgs)streamForAddress.Connect(s1);
            ret.Mode = mode;

            task.Result = ret;
        }


        /// <summary>
        /// Decides SSL for one node. Nothing changes unless SSL is requested or the address is in
        /// secure form, or when there is no server list. In the scan, a match on a server's host
        /// just ends the scan. A match only on an alternate host, checked when the host is empty,
        /// turns SSL off. After the scan, a logged-in session turns SSL off for quote-mode
        /// connections.
        /// </summary>
        private bool ResolveUseSsl(string address, bool useSSL, ServerConnectionMode connMode)
        {
            if (!useSSL && !UriValidator.IsSecureAddress(address))
            {
                return useSSL;
            }


            if (clusterInfo == null || clusterInfo.Servers == null)
            {
                return useSSL;
            }

            string serverAddress;
            var provideAddress = address;
            if (clusterInfo.UseMasking)
            {
                provideAddress = UriValidator.Unmask(address);
            }
            foreach (var server in clusterInfo.Servers)
            {
                serverAddress = server.GetHost(useSSL);
                if (serverAddress == provideAddress)
                {
                    break;
                }

                if (string.IsNullOrEmpty(serverAddress))
                {
                    serverAddress = server.GetAlternateHost(useSSL);
                    if (!string.IsNullOrEmpty(serverAddress) && serverAddress == provideAddress)
                    {
                        return false;
                    }
                }
            }
            if (isLoggedIn && (connMode & ServerConnectionMode.QuoteStream) == ServerConnectionMode.QuoteStream)
            {
                return false;
            }
            else
            {
                return useSSL;
            }
        }

        /// <summary>
        /// Inactive route messages are ignored. Without a server list, the route is added to every
        /// quote stream unless some stream already has it. With a list, it is added to each quote
        /// stream whose ServerId matches a listed server id, skipping duplicates.
        /// </summary>
        private void UpdateRoutes(RouteInfoMessage rm)
        {
            if (!rm.IsActive())
            {
                return;
            }

            if (!(rm.Servers is List<ServerInfo> bxc) || bxc.Count == 0)
            {
                lock (processorPool.QuoteStreams)
                {
                    if (processorPool.QuoteStreams.Keys.Any(x => processorPool.QuoteStreams[x].RouteIds.Contains(rm.RouteId)))
                    {
                        return;
                    }

                    foreach (var item in processorPool.QuoteStreams.Keys)
                    {
                        processorPool.QuoteStreams[item].RouteIds.Add(rm.RouteId);
                    }
                }
                return;
            }

            lock (processorPool.QuoteStreams)
            {
                foreach (var item in processorPool.QuoteStreams.Keys)
                {
                    var element = processorPool.QuoteStreams[item];
                    foreach (var elem in bxc)
                    {
                        if (elem.GetId() == element.ServerId && !element.RouteIds.Contains(rm.RouteId))
                        {
                            element.RouteIds.Add(rm.RouteId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each connection option starts as a copy of the parameters saved by Connect, so Connect
        /// must have run before any node or history connection is built.
        /// </summary>
        private ConnectionOptions CreateOptions(string address)
        {
            var args = new ConnectionOptions();
            connectionParameters.CopyTo(args);
            args.SetAddress(address);
            return args;
        }

        /// <summary>
        /// First tick after 10 seconds, then every 10 seconds.
        /// </summary>
        private void StartTimer()
        {
            refreshTimer = new Timer(OnTimer);
            refreshTimer.Change(10000, 10000);
        }

        private void StopTimer()
        {
            // The timer is stopped before it is disposed.
            refreshTimer.Change(-1, -1);
            refreshTimer.Dispose();
            refreshTimer = null;
        }

        private void OnTimer(object o)
        {
            RefreshTokenIfNeeded();
        }

        /// <summary>
        /// Requires credentials with a user id from a previous login; otherwise a generic error
        /// text is set and nothing is sent. The request goes to the login address with the current
        /// token and any verification code.
        /// </summary>
        private void ProcessChangePassword(ChangePasswordMessage changePasswordMsg)
        {
            if (credentials == null || !credentials.UserId.HasValue)
            {
                changePasswordMsg.SetStatusText("Error. Password was not changed.");
                return;
            }

            var unitedChangePasswordRq = new ChangePasswordRequest();
            unitedChangePasswordRq.SetOldPassword(changePasswordMsg.GetOldPassword());
            unitedChangePasswordRq.SetNewPassword(
                changePasswordMsg.GetNewPassword()
            );
            unitedChangePasswordRq.SetUserId(credentials.UserId.Value);
            unitedChangePasswordRq.SetRequestId((int)unitedChangePasswordRq.GetRequestId());

            var token = clusterInfo?.Session?.Token;
            if (!string.IsNullOrEmpty(token))
            {
                unitedChangePasswordRq.Token = token;
            }

            if (!string.IsNullOrEmpty(changePasswordMsg.GetVerificationCode()))
            {
                unitedChangePasswordRq.AddField(
                    a.FieldIds.Common.VerificationCode,
                    changePasswordMsg.GetVerificationCode()
                );
            }

            var ret = RequestClient.Send(unitedChangePasswordRq, credentials.Address, credentials.UseSsl);

            if (ret is ChangePasswordRequest changePasswordRp)
            {
                var changePasswordRpStatus = (ChangePasswordStatus)changePasswordRp.GetStatus();
                changePasswordMsg.SetStatusText(changePasswordRpStatus.GetLocalizedName());
                changePasswordMsg.SetStatus(changePasswordRpStatus);

                // Remaining attempts take priority: block time is copied only when the server
                // reports no remaining attempts.
                if (changePasswordRp.GetRemainingAttempts() != 0)
                {
                    changePasswordMsg.SetRemainingAttempts(changePasswordRp.GetRemainingAttempts());
                }
                else if (changePasswordRp.GetBlockTime() != 0)
                {
                    changePasswordMsg.SetBlockTime(changePasswordRp.GetBlockTime());
                }
            }
            else if (ret is ServerErrorMessage errorRp)
            {
                // Password-policy errors set both a localized status and the server's text. Other
                // errors set the status text only when the server gave one, and leave it unchanged
                // otherwise.
                var type = errorRp.GetErrorCode();
                switch (type)
                {
                    case ServerErrorMessage.ErrorCode.WrongPassword:
                    case ServerErrorMessage.ErrorCode.PasswordPolicy:
                    case ServerErrorMessage.ErrorCode.PasswordTooShort:
                    case ServerErrorMessage.ErrorCode.PasswordTooLong:
                    case ServerErrorMessage.ErrorCode.PasswordNoDigits:
                    case ServerErrorMessage.ErrorCode.PasswordNoUpperCase:
                    case ServerErrorMessage.ErrorCode.PasswordNoLowerCase:
                    case ServerErrorMessage.ErrorCode.PasswordNoSpecialChars:
                    case ServerErrorMessage.ErrorCode.PasswordNoLetters:
                    case ServerErrorMessage.ErrorCode.PasswordSameAsLogin:
                    case ServerErrorMessage.ErrorCode.PasswordUsedBefore:
                        changePasswordMsg.SetStatusText(type.GetLocalizedName());
                        changePasswordMsg.SetErrorText(errorRp.GetText());
                        break;
                    default:
                        var errorMessage = errorRp.GetText();
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            changePasswordMsg.SetStatusText(errorMessage);
                        }
                        break;
                }
            }
            else
            {
                changePasswordMsg.SetStatusText("Error. Password was not changed.");
            }
        }

        /// <summary>
        /// Tells the listener that this session has been detached; Reconnect calls it after a
        /// SessionTaken login failure.
        /// </summary>
        private void SendDetach()
        {
            var detachMessage = new DetachMessage();
            ForwardToListener(detachMessage);
        }

        /// <summary>
        /// The value comes from the localized string table. A missing or non-integer value leaves
        /// firstConnectionTimeout null, so ConnectToAddress uses 15000 ms.
        /// </summary>
        private static void LoadTimeout()
        {
            try
            {
                var connectTimeOutString = Localization.GetString("general.FirstConnectionTimeOutInMilliseconds");
                if (!string.IsNullOrEmpty(connectTimeOutString) && int.TryParse(connectTimeOutString, out int val))
                {
                    firstConnectionTimeout = (val);
                }
            }
            catch (Exception ex)
            {
                Utils.Log("Error", "ClusterMsgProcessor::LoadTimeOut::" + ex.Message);
            }
        }
    }
}
