using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using App.Decoders;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.commons.connection;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.Util.FullLogs;
using FieldModel;
using Gateway;
using Reports;
using LorbeVik.Cache.Instruments;
using LorbeVik.Connection;
using TalnoNor.Messages;
namespace App.Messaging
{
/// <summary>
/// This class use to process on connect/ disconnect and getting new responce from server
/// and pass it too single message processor
/// </summary>
internal partial class MessageProcessor : IDisposable
{
    /// <summary>
	/// Parent processor
	/// </summary>
	internal MessageProcessor2 ParentConnection
	{
		get
		{
			return aaz;
		}
	}
	/// <summary>
	/// Gets connection mode from parent processor
	/// </summary>
	private ServerConnectionMode ConnectionMode
	{
		get
		{
			return aaz.Mode;
		}
	}
	/// <summary>
	/// Gets connection services
	/// </summary>
	internal SocketConnector StreamManager
	{
		get
		{
			return socketConnector;
		}
	}

	/// <summary>
	/// Gets SessionState object to share connection data
	/// </summary>
	internal IRouteDirectory MessageSink
	{
		get
		{
			return aaz.ezh;
		}
	}

	/// <summary>
	/// Gets connection state object.
	/// </summary>
	public SessionInfo SessionHolder
	{
		get
		{
			return sessionHolder;
		}
	}

	/// <summary>
	/// Gets the protocol field identifiers
	/// </summary>
	internal ProtocolFields FieldIds
	{
		get
		{
			return fieldIds;
		}
	}

	/// <summary>
	/// Gets or sets the protocol build number received from the server
	/// </summary>
	public int ProtocolVersion
	{
		get
		{
			return protocolVersion;
		}
		set
		{
			protocolVersion = value;
		}
	}

	/// <summary>
	/// Bound with event of logons
	/// </summary>
	internal event Action LogonCompleted;

    private int protocolVersion = int.MaxValue;

    internal const int StateOnline = 0;
    internal const int StateLostConnection = 1;
    internal const int StateOffline = 2;
    private SessionInfo sessionHolder;
    private ProtocolFields fieldIds = ProtocolFields.Instance;
    private TradeMessageBase lastAnswer;
    protected ManualResetEvent answerSignal;
    private ClientVersion helloAnswer;
    private readonly Object stateLock = new Object();
    private bool waitingForAnswer;
    private LoginSession lastLogon;
    private LoginSession lastLogonAnswer;
    protected int connectionState = StateOffline;

    private MessageCaches messageCaches;
    private HeartbeatChecker heartbeatChecker;
    private SocketConnector socketConnector;

    /// <summary>
	/// Default constuctor
	/// </summary>
	/// <param name="parent"></param>
	/// <param name="wrapperManager"></param>
	/// <param name="pingManager"></param>
	internal MessageProcessor(MessageProcessor2 parent, MessageCaches wrapperManager, HeartbeatChecker pingManager)
    {
        aaz = parent;
        messageCaches = wrapperManager;
        heartbeatChecker = pingManager;
        socketConnector = new SocketConnector(this);
        answerSignal = new ManualResetEvent(false);

        LoadExternalResourceId();
    }


    /// <summary>
	/// Returns logon message fields.
	/// </summary>
	/// <returns>Hashtable with logon message field keys and values</returns>
	public Hashtable GetSessionParameters()
    {
        if ((object)sessionHolder != null)
        {
            return new Hashtable()
                                        {
                                            {"hostName", sessionHolder.ConnectedTo},
                                            {"user", sessionHolder.Login},
                                            {"password", sessionHolder.Password},
                                            {"sessionId", sessionHolder.SessionId},
                                            {"pin", sessionHolder.Pin}
                                        };
        }
        return null;
    }

    /// <summary>
	/// Sets the connection state object to null.
	/// </summary>
	public void ClearSession()
    {
        sessionHolder = null;
    }

    /// <summary>
	/// Sets the connection state object.
	/// </summary>
	/// <param name="dialogHolder">Sets the current connection state object (banch of login parameters)</param>
	public void SetSessionHolder(SessionInfo dialogHolder)
    {
        sessionHolder = dialogHolder;
    }


    /// <summary>
	/// Sets the connection state object and notify about changing.
	/// </summary>
	/// <param name="logonAnswer">LogonAnswer package instance</param>
	/// <param name="connectionsParameters">Connection settings (login, password, etc)</param>
	internal void ApplyLogonAnswer(LoginSession logonAnswer, ConnectionParameters connectionsParameters)
    {
        string userID = connectionsParameters.__ndc31493fb27fb2e0c7fc7d47();
        string password = connectionsParameters.__nc7ad6d0b0a1dfa824997cdb1();
        int delayToPing = connectionsParameters.wh;
        int waitConfirmTime = connectionsParameters.wg;
        int typeOfUser = (int)(this.GetClientType());
        bool isMobileDevice = connectionsParameters.__n8682ee4284e145e5b9f29ef6();

        this.SetSessionHolder(SessionInfo.Create(logonAnswer, userID, password, delayToPing, waitConfirmTime, typeOfUser, isMobileDevice, this.ParentConnection.Mode, connectionsParameters));

    }



    /// <summary>
	/// Checks if connection may be started.
	/// </summary>
	/// <returns>True if the next action is started</returns>
	private bool CanStartConnection()
    {
        if (connectionState == StateLostConnection)
        {
            connectionState = StateOffline;
            socketConnector.Disconnect();
            ClearSession();
        }

        if (connectionState != StateOnline)
        {
            return true;
        }
        return false;
    }

    /// <summary>
	/// Wipes out all messages being sent after previous connection.
	/// </summary>
	private void ClearPendingMessages()
    {
        aaz.ezh.Reset();
    }

    /// <summary>
	/// Establishes stream connections.
	/// </summary>
	/// <param name="connectionsParameters">Connection settings (login, password, etc)</param>
	/// <returns>True if the stream connection is established</returns>
	private bool OpenStream(ConnectionParameters connectionsParameters)
    {
        if (!socketConnector.Connect(connectionsParameters))
        {
            LogConnectionError("Can't create stream", connectionsParameters, null, null);
            return false;
        }
        return true;
    }


    /// <summary>
	/// Sends hello message to the server and waits response.
	/// </summary>
	/// <param name="connectionsParameters">Connection settings (login, password, etc)</param>
	/// <param name="connectionResult">The instance of the information holder about the connection state</param>
	/// <returns>True if the connetion is established</returns>
	private bool SendHello(ConnectionParameters connectionsParameters, ConnectionHandler connectionResult)
    {
        lastAnswer = null;
        answerSignal.Reset();

        ClientVersion hello = new ClientVersion();
        hello.SetPlaceholderPassword();
        hello.SetBuildNumber(fieldIds.LastFieldIndex);
        hello.SetVersion("1.11");

        SendToStream(hello);

        answerSignal.WaitOne(15000, true);

        helloAnswer = (lastAnswer as ClientVersion);
        if (helloAnswer == null)
        {
            ClearSession();
            LogConnectionError("Can't response HELLO ANSWER", connectionsParameters, null, null);
            connectionResult.__nb4516e304e1ad7f8e3bc253c("connect.connection.datastream.error");
            connectionResult.__nd1e7f472087e600ee5c2e678(false);
            return false;
        }

        ProtocolVersion = helloAnswer.GetBuildNumber();
        if (string.IsNullOrEmpty(helloAnswer.GetVersion()))
        {
            connectionResult.__nb4516e304e1ad7f8e3bc253c("Server must support protocol v. 1.9 or higher");
            connectionResult.__nd1e7f472087e600ee5c2e678(false);
            return false;
        }

        return true;
    }

    /// <summary>
	/// Fills loggin message's fields according to the connection process
	/// </summary>
	/// <param name="connectionsParameters">Connection settings (login, password, etc)</param>
	/// <returns>Logon message with all necessary filed in place</returns>
	private LoginSession BuildLogonMessage(ConnectionParameters connectionsParameters)
    {
        LoginSession logon = new LoginSession();
        if (string.IsNullOrEmpty(connectionsParameters.wi))
        {
            string pwd = connectionsParameters.__nc7ad6d0b0a1dfa824997cdb1();
            if (!string.IsNullOrEmpty(pwd))
            {
                string encryptedPwd = helloAnswer == null ? pwd : EncryptPassword(pwd, helloAnswer.GetPassword(), helloAnswer.MessageId);
                logon.SetPassword(encryptedPwd); // password
            }
        }
        else
        {
            logon.SetToken(connectionsParameters.wi); // Token
        }
        logon.SetConnectionMode(this.aaz.Mode);
        logon.SetLogin(connectionsParameters.__ndc31493fb27fb2e0c7fc7d47());
        logon.SetClientType((int)GetClientType());
        logon.SetRememberMe(ConnectionMode == ServerConnectionMode.WebFixMessages);

        logon.SetBuildDate(SessionInfo.GetBuildDateString());

        string accPwd = (__nace610bb5dc23c8bbc321a66.CacheAccess.__n682fda44f4666f3e9721c8b2() == null) ? string.Empty : __nace610bb5dc23c8bbc321a66.CacheAccess.__n682fda44f4666f3e9721c8b2().__n6cd118397e72b7a506fdfb2b();

        string encPwd = (helloAnswer == null)
                   ? accPwd : EncryptPassword(accPwd, helloAnswer.GetPassword(), helloAnswer.MessageId);
        if (!string.IsNullOrEmpty(encPwd))
        {
            logon.SetBrandingKey(encPwd);
        }

        if (__n6c0bbce2f4dd6ffc5908f6f9.__naee6a85cd2d909afe7504f87.__n13220318b42ec0fe82c278b3().HasValue)
        {
            logon.SetExternalResourceId(__n6c0bbce2f4dd6ffc5908f6f9.__naee6a85cd2d909afe7504f87.__n13220318b42ec0fe82c278b3().Value); // SelviFenMessageID
        }

        if (!string.IsNullOrEmpty(connectionsParameters.wj))
        {
            logon.SetVerificationPassword(connectionsParameters.wj);
        }

        if (string.IsNullOrEmpty(connectionsParameters.wi))
        {
            if (!string.IsNullOrEmpty(connectionsParameters.exc.exo))
            {
                logon.SetTokenId(connectionsParameters.exc.exo);
            }
            if (!string.IsNullOrEmpty(connectionsParameters.exc.exm))
            {

                logon.SetNote(connectionsParameters.exc.exm);
            }
            if (!string.IsNullOrEmpty(connectionsParameters.exc.exn))
            {
                logon.SetKind(connectionsParameters.exc.exn);
            }
        }

        //adding clientIp to logon message
        if (!string.IsNullOrEmpty(Utils.__nbdf4abb51c1319165d33ff3d) && !string.IsNullOrEmpty(Utils.__n52782fce98815cad9e8864ae))
        {
            logon.SetIpAddress(Utils.__n52782fce98815cad9e8864ae);//clientIp
        }
        else if (!string.IsNullOrEmpty(Utils.__nbdf4abb51c1319165d33ff3d))
        {
            logon.SetIpAddress("0.0.0.0");
        }
        if (!string.IsNullOrEmpty(connectionsParameters.__na8de390412fbbff03c0b87c3()))
        {
            logon.SetCustomerNumber(connectionsParameters.__na8de390412fbbff03c0b87c3());
            logon.SetExternalResourceId(6);
        }

        if (Utils.__n3f1056edbb0bd67b4510d16e)
        {
            Utils.__n93ab36ab64f21d2f8564a0ae("logon message sended...");
        }
        return logon;
    }

    /// <summary>
	/// Sends the loggin message and gets the responce from the server
	/// </summary>
	/// <param name="connectionsParameters">Connection settings (login, password, etc)</param>
	/// <param name="connectionResult">The instance of the information holder about the connection state</param>
	/// <returns>True if the logon was successfull</returns>
	private bool SendLogon(ConnectionParameters connectionsParameters, ConnectionHandler connectionResult)
    {
        lastAnswer = null;
        answerSignal.Reset();

        LoginSession logon = BuildLogonMessage(connectionsParameters);
        SendToStream(logon);

        answerSignal.WaitOne(connectionsParameters.wg, true);

        lastLogon = logon;
        lastLogonAnswer = (lastAnswer as LoginSession);
        if (lastLogonAnswer != null)
        {
            string has_temp_pass = lastLogonAnswer.GetVerificationPassword();
            if (has_temp_pass != null)
            {
                has_temp_pass = has_temp_pass.ToLower().Trim();
            }
            else
            {
                has_temp_pass = "true";
            }

            if (has_temp_pass == "false")
            {
                connectionResult.exg.exl = true;
            }

            connectionResult.exg.exk = lastLogonAnswer.IsBlocked();
            connectionResult.exg.exo = lastLogonAnswer.GetTokenId();

            // Check for additional verification: mode >0
            VerificationMode mode = lastLogonAnswer.GetVerificationMode();
            if (mode != VerificationMode.None)
            {

                connectionResult.exg.xj = true;
                connectionResult.exg.exm = lastLogonAnswer.GetNote();
                connectionResult.exg.exn = lastLogonAnswer.GetKind();
                connectionResult.exg.exj = mode;

                return false;
            }

            connectionResult.exe = lastLogonAnswer.Fields.GetBool(fieldIds.UseNonSslConnectionsForQuotesAndHistory);

            connectionResult.exi = lastLogonAnswer.GetUserId();
            BlobField actionSettings;
            if (ConnectionMode == ServerConnectionMode.Default)
            {
                var messageAccessTokenAnswer = new AccessTokens(lastLogonAnswer);

                if (messageAccessTokenAnswer.HasValidTokens)
                {
                    connectionResult.wq = messageAccessTokenAnswer;
                    connectionResult.exf = lastLogonAnswer.Fields.GetGroups<ClusterNodeGroup>(30);
                    return false;
                }
                else
                {
                    connectionResult.__nb4516e304e1ad7f8e3bc253c("Can't get access token.");
                    connectionResult.__nd1e7f472087e600ee5c2e678(false);
                    return false;
                }
            }
            else
            {
                actionSettings = (BlobField)lastLogonAnswer.Fields.GetField(fieldIds.PublicKey);
                if (actionSettings != null && this.aaz.ezh != null)
                {
                    ((ClientContext)(object)this.aaz.ezh).fki = actionSettings.BlobValue;
                }

                connectionResult.exd = lastLogonAnswer.Fields.GetInt(fieldIds.ConnectionTypeMain) == 1;
                this.ApplyLogonAnswer(lastLogonAnswer, connectionsParameters);

                if (LogonCompleted != null)
                {
                    LogonCompleted();
                }


                if (string.IsNullOrEmpty(SessionHolder.SessionId) && !lastLogonAnswer.NeedsVerification() && !lastLogonAnswer.IsBlocked())
                {
                    ClearSession();
                    LogConnectionError("SessionId not found", connectionsParameters, logon, lastLogonAnswer);
                    connectionResult.__nd1e7f472087e600ee5c2e678(false);
                    connectionResult.__nb4516e304e1ad7f8e3bc253c("connect.connection.datastream.error");
                    return false;
                }
            }

        }
        else
        {
            connectionResult.__nd1e7f472087e600ee5c2e678(false);
            SessionNotice notice = lastAnswer as SessionNotice;
            if (notice != null)
            {
                string dataText = notice.GetText();
                connectionResult.__nd002defbe5c828445c2678ef(notice.Fields.GetByte(fieldIds.Type) == 0);
                var loginReject = (Messages2.__nbc399867f5ab2c486c134008?)notice.GetCode();
                connectionResult.__nad3284c25642c3e3c88aa954(loginReject);

                if (loginReject == Messages2.__nbc399867f5ab2c486c134008.__n9fa8714460aa8faa8daddf8e
                    || loginReject == Messages2.__nbc399867f5ab2c486c134008.__necf9d58c35ebf2db033592d8
                    ) dataText = AdditionalProperties.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("general.connection.Login/password combination is not valid.");
                else if (loginReject == Messages2.__nbc399867f5ab2c486c134008.__n50ce30e0aa1a8b65719ac822)
                    dataText = AdditionalProperties.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("AdditionalProperty.ApplicationNotAllowedForUser");
                connectionResult.__nb4516e304e1ad7f8e3bc253c(AdditionalProperties.__n9fbaf970defc174384f76eb3.__n1c29d30f8aee028dfa29f9a1("AdditionalProperty." + dataText) ? AdditionalProperties.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("AdditionalProperty." + dataText) : dataText);
            }
            else
            {
                connectionResult.__nb4516e304e1ad7f8e3bc253c("connect.connection.datastream.error");
                ClearSession();
            }
            return false;
        }
        return true;
    }

    /// <summary>
	/// Connection's main function. Processes all stages of connection to the Tts server (end to end)
	/// </summary>
	/// <param name="inputConnectionsParameters">Connection settings (login, password, etc)</param>
	/// <returns>The instance of the information holder about the connection state</returns>
	internal ConnectionHandler Connect(Messages3.__n9f30dec5d91839d473644fe5 inputConnectionsParameters)
    {
        if (!CanStartConnection())
        {
            return new ConnectionHandler(true);
        }
        ResolveClientAddress();
        ClearPendingMessages();

        ConnectionParameters connectionsParameters = inputConnectionsParameters as ConnectionParameters;
        ConnectionHandler connectionResult = new ConnectionHandler(true);
        try
        {
            if (!OpenStream(connectionsParameters))
            {
                return new ConnectionHandler(false);
            }

            waitingForAnswer = true;
            if (!this.SendHello(connectionsParameters, connectionResult))
            {
                return connectionResult;
            }
            if (!this.SendLogon(connectionsParameters, connectionResult))
            {
                return connectionResult;
            }
            waitingForAnswer = false;

            string connRes = connectionResult.__n5d7fde46e97f6ba86bb58177();
            if (connRes == "additional.verification")
            {
                ClearSession();
            }

            if (SessionHolder == null)
            {
                socketConnector.Disconnect();
                connectionState = StateOffline;
                this.LogConnectionError(connRes, connectionsParameters, lastLogon, lastLogonAnswer);
                ConnectionHandler connRd = new ConnectionHandler(false);
                connRd.__nb4516e304e1ad7f8e3bc253c(connRes);
                return connRd;
            }
            else
            {
                connectionState = StateOnline;
            }

            if (connRes == "password.expired")
            {
                this.LogConnectionError("password expired", connectionsParameters, lastLogon, lastLogonAnswer);
                ConnectionHandler passILR = new ConnectionHandler(false);
                passILR.__nb4516e304e1ad7f8e3bc253c(connRes);
                return passILR;
            }

            __nff6b5afcd91a2b5397fa6ca0.__nf4e54942691f64d5fa294790 fmsg = new __nff6b5afcd91a2b5397fa6ca0.__nf4e54942691f64d5fa294790
                                    {
                                        __n8b2e53a26fd6b0e1df21d692 = "startblocktransfer",
                                        __n94b2ba1017db750750e2cd7e = "true"
                                    };
            aaz.NotifyListeners(fmsg);

            Dictionary<string, string> competedPartyIDs = new Dictionary<string, string>();
            List<FieldSet> repeatedGroup73 = lastLogonAnswer.Fields.GetGroups<FieldSet>(11);
            for (int i = 0; i < repeatedGroup73.Count; i++)
            {
                string competedPartyType = repeatedGroup73[i].GetString(fieldIds.Key);
                string competedPartyID = repeatedGroup73[i].GetString(fieldIds.Value);
                if (!string.IsNullOrEmpty(competedPartyType))
                {
                    competedPartyIDs[competedPartyType] = competedPartyID;
                }
            }

            var compIDsMessage = new Messages2.__n5fe0bd8ada5bac17ac7c90ca(competedPartyIDs);
            aaz.NotifyListeners(compIDsMessage);

            RequestInstrumentList(lastLogonAnswer);


            if (SessionHolder != null)
            {
                QuoteTimeZoneMessage tzQuoteTimeZoneMessage = new QuoteTimeZoneMessage();
                tzQuoteTimeZoneMessage.TimeZone = SessionHolder.ClientType;
                aaz.NotifyListeners(tzQuoteTimeZoneMessage);

                fmsg.__n8b2e53a26fd6b0e1df21d692 = "serverTimeZone";
                fmsg.__n94b2ba1017db750750e2cd7e = tzQuoteTimeZoneMessage.TimeZone.ToString();
                aaz.NotifyListeners(fmsg);

                __nff6b5afcd91a2b5397fa6ca0.__nf4e54942691f64d5fa294790 tzIDFmsg = new __nff6b5afcd91a2b5397fa6ca0.__nf4e54942691f64d5fa294790();
                tzIDFmsg.__n8b2e53a26fd6b0e1df21d692 = "serverTimeZoneId";
                tzIDFmsg.__n94b2ba1017db750750e2cd7e = SessionHolder.ExtraInfo;
                aaz.NotifyListeners(tzIDFmsg);
            }
            byte hourlind = lastLogonAnswer.GetAccessLevel();
            Utils.__n24386a80834fe1e12e7aa3fb = (hourlind > 0) && (hourlind < 255);
            if ((hourlind == 2) || (hourlind == 3))
            {
                __nff6b5afcd91a2b5397fa6ca0.__nf4e54942691f64d5fa294790 fmsgPWExpireWarn = new __nff6b5afcd91a2b5397fa6ca0.__nf4e54942691f64d5fa294790();
                fmsgPWExpireWarn.__n8b2e53a26fd6b0e1df21d692 = "USE_ONE-TIME_PASSWORD";
                aaz.NotifyListeners(fmsgPWExpireWarn);
            }

            aaz.ahk();
            heartbeatChecker.KeepAlive = true;

            connectionResult.__nd1e7f472087e600ee5c2e678(true);
            return connectionResult;
        }
        catch (Exception ex)
        {
            Disconnect(DisconnectReason.NoReason);
            Utils.__n93ab36ab64f21d2f8564a0ae(ex.Message);

            this.LogConnectionError("Unexpected error during connect" + ex.Message, connectionsParameters, null, null);
            connectionResult.__nd1e7f472087e600ee5c2e678(false);
            connectionResult.__nb4516e304e1ad7f8e3bc253c("Unexpected error during connect");
            return connectionResult;
        }
    }

    private void ResolveClientAddress()
    {
        Utils.__n52782fce98815cad9e8864ae = null;
        try
        {
            //reading server address
            if (!string.IsNullOrEmpty(Utils.__nbdf4abb51c1319165d33ff3d))
            {
                List<string> url_list = new List<string>();
                string[] arr_url_list = Utils.__nbdf4abb51c1319165d33ff3d.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var u in arr_url_list)
                {
                    if (!string.IsNullOrEmpty(u))
                    {
                        url_list.Add(u.Trim());
                    }
                }
                VendorServices.SendGETHttpRequest_ToAnyConnection(url_list);
            }
        }
        catch
        { }
    }

    /// <summary>
	/// Lost of connection actions
	/// </summary>
	/// <param name="sender">Invoker of the lost of connection method</param>
	private void OnConnectionLost(object sender)
    {
        messageCaches.ScheduleCleanup();

        Utils.__n93ab36ab64f21d2f8564a0ae("dealTicket.messages.connction lost");

        bool unExpected = false;
        lock (stateLock)
        {
            unExpected = !(connectionState == StateLostConnection);

            if (connectionState == StateOnline)
            {
                heartbeatChecker.KeepAlive = false;
                connectionState = StateLostConnection;

                __nace610bb5dc23c8bbc321a66.ThreadPoolHost.__n23c5743e4865825a5b89fff5(new WaitCallback(aaz.ahl));
            }
            else
            {
                if (unExpected)
                {
                    aaz.ahl(null);
                }
            }
        }
    }

    /// <summary>
	/// Checks if stream connections are established.
	/// </summary>
	public bool IsConnected
    {
        get
        {
            return connectionState == StateOnline;
        }
    }

    /// <summary>
	/// Disposes the pinging thread
	/// </summary>
	public void Dispose()
    {
        heartbeatChecker.Dispose();
    }

    /// <summary>
	/// Sends the disconnect message and cleans the connection fields
	/// </summary>
	/// <param name="reason">Any disconnect reason (purposly and for any not intentionally reason). Inner parameter actually</param>
	public void Disconnect(DisconnectReason reason)
    {
        try
        {
            heartbeatChecker.KeepAlive = false;
            messageCaches.ScheduleCleanup();

            SessionNotice notice = new SessionNotice();
            var messageWritten = "";
            if (Utils.__n840294c86fc31c6c7500781d)
            {
                messageWritten = "Disconnect due to inactivity";
            }
            else
            {
                messageWritten = "disconnect";
            }
            notice.SetText(messageWritten);
            SendToStream(notice);

            connectionState = StateOffline;
            socketConnector.ResetConnection();

            if (aaz.ezh != null)
            {
                aaz.ezh.Reset(); // remove all old messages
            }
            ClearSession();

            if (reason != DisconnectReason.Logout && reason != DisconnectReason.NoReason && !Utils.__n840294c86fc31c6c7500781d)
            {
                Utils.__n93ab36ab64f21d2f8564a0ae(String.Format("SingleMessageProccessor. Disconnect reason: {0}", reason));
            }
        }
        catch (Exception ex)
        {
            Utils.__n93ab36ab64f21d2f8564a0ae(ex);
        }
    }

    /// <summary>
	/// Writes connnection error to the log file
	/// </summary>
	/// <param name="message">Error message</param>
	/// <param name="connectionsParameters">Connection settings (login, password, etc)</param>
	/// <param name="logon">Any logon message (related meant)</param>
	/// <param name="logonAnswer">Any logon answer message (related meant)</param>
	private void LogConnectionError(string message, ConnectionParameters connectionsParameters, LoginSession logon, LoginSession logonAnswer)
    {
        try
        {
            var tuple = SocketConnector.ParseEndpoint(connectionsParameters);
            string output = string.Format("{0}:{1}", tuple.Item1, tuple.Item2);
            Utils.__n93ab36ab64f21d2f8564a0ae("SingleMessageProcessor::Fail connect to server::" + output + "::Reason::" + message);
            if (logon != null)
            {
                Utils.__n93ab36ab64f21d2f8564a0ae(String.Format("SigleMessageProcessor::Ouput logon message::{0}", logon.ToString()));
            }

            if (logonAnswer != null)
            {
                Utils.__n93ab36ab64f21d2f8564a0ae(String.Format("SigleMessageProcessor::Input logon message::{0}", logonAnswer.ToString()));
            }
        }
        catch
        { }
    }

    /// <summary>
	/// Prints responce to the log file
	/// </summary>
	/// <param name="message">Any responce message</param>
	/// <param name="code">Any message's code attached from outside</param>
	/// <param name="output">True if the message is an inpur message from server</param>
	/// <param name="msgLength">Length of the message</param>
	internal void RaiseFullLog(FieldSet message, short code, bool output, int msgLength)
    {
        Action<App.Content2.MessageRecord> sendFullLogMessage = App.Content2.ContentRegistry.ContentCreated;
        if (sendFullLogMessage != null)
        {
            App.Content2.MessageRecord foFullLogMessageEventArgs = new App.Content2.MessageRecord();
            foFullLogMessageEventArgs.Code = code;
            foFullLogMessageEventArgs.Payload = ReportBase.CreateFromCode(code, message, foFullLogMessageEventArgs.Id);
            foFullLogMessageEventArgs.Side = output ? FulLogMessageDirection.Input : FulLogMessageDirection.Output;
            foFullLogMessageEventArgs.Length = msgLength;
            foFullLogMessageEventArgs.Mode = aaz.Mode;
            if (SessionHolder != null)
            {
                foFullLogMessageEventArgs.Session = SessionHolder.SessionId;
                foFullLogMessageEventArgs.Address = SessionHolder.ConnectedTo;
            }
            else
            {
                foFullLogMessageEventArgs.Address = socketConnector.ConnectedTo;
            }

            sendFullLogMessage(foFullLogMessageEventArgs);
        }
    }

    /// <summary>
	/// Prints the normal (befor the disconnect) values for all the cache holders
	/// </summary>
	/// <param name="reason">Any type of disconnect reason</param>
	public void HandleDisconnect(DisconnectReason reason)
    {
        OnConnectionLost(null);
    }

    /// <summary>
	/// passoword encryption
	/// </summary>
	/// <param name="password">Decrypted password</param>
	/// <param name="encryptionPassword">Key to encrypt password</param>
	/// <param name="encrypionType">Type of encryption: 0,1.</param>
	/// <returns>Encrypted password</returns>
	public string EncryptPassword(string password, string encryptionPassword, long encrypionType)
    {
        if (encryptionPassword == null)
        {
            return password;
        }
        if (encrypionType == 1)
        {
            return __n8b9c73c95aec473c02f0d414.__n5d112cfdb3b6ad827c580200.__n370e35234258ff1e46de4292(password, encryptionPassword);
        }
        else if (encrypionType == 0)
        {
            return __n8b9c73c95aec473c02f0d414.__n05f2352a5a8fb5a9d5231c2b.__n370e35234258ff1e46de4292(password, encryptionPassword);
        }
        return password;
    }


    /// <summary>
	/// Loads the external resource id from the resources
	/// </summary>
	private void LoadExternalResourceId()
    {
        try
        {
            string externalRecourceID = AdditionalProperties.__n9fbaf970defc174384f76eb3.__ndaf4b8d37eedb4ea1d85f50e("general.ExternalResourceID"); // Getting ExternalResourceID from resource file
            byte res_id = 0;
            if (!string.IsNullOrEmpty(externalRecourceID) && Byte.TryParse(externalRecourceID, out res_id))
            {
                __n6c0bbce2f4dd6ffc5908f6f9.__naee6a85cd2d909afe7504f87.__n6b078d5bb64ebff79c66a05b(res_id);
            }
            else
            {
                __n6c0bbce2f4dd6ffc5908f6f9.__naee6a85cd2d909afe7504f87.__n6b078d5bb64ebff79c66a05b(null);
            }
        }
        catch (Exception ex)
        {
            Utils.__n93ab36ab64f21d2f8564a0ae("Error", "SelviFenMsgProcessor::LoadExternalRecourceID::" + ex.Message);
        }
    }


    /// <summary>
	/// Resets the protocol field identifiers
	/// </summary>
	public void ResetFieldIds()
    {
        fieldIds = ProtocolFields.Instance;
    }

    /// <summary>
	/// Pass initial message settings
	/// </summary>
	/// <param name="msg">Message to be transfered</param>
	/// <returns>
	/// Returns true while the connection is waiting for a handshake answer
	/// </returns>
	internal bool TryAcceptAnswer(TradeMessageBase msg)
    {
        if (lastAnswer == null)
        {
            lastAnswer = msg;
            answerSignal.Set();
        }
        return waitingForAnswer;
    }


    /// <summary>
	/// Gets type of the user equip or application(mobile app, androind, desktopTT)
	/// </summary>
	private AdditionalProperties.PlacedFrom.__nd31fa5bd63620f34d3618690 GetClientType()
    {
        if (!Utils.__n366d4518e6c8e51ff1b9030a)
        {
            return AdditionalProperties.PlacedFrom.__nd31fa5bd63620f34d3618690.DesktopTT;
        }
        return AdditionalProperties.PlacedFrom.__nd31fa5bd63620f34d3618690.RadarPro;
    }


    /// <summary>
	/// Gets additional messages from server depending on the functional list
	/// </summary>
	/// <param name="logonAnswer">Request message</param>
	private void RequestInstrumentList(LoginSession logonAnswer)
    {
        if (logonAnswer == null)
        {
            return;
        }

        if (ConnectionMode != ServerConnectionMode.WebFixMessages)
        {
            return;
        }

        bool fixedListFunctionality = logonAnswer.GetKeepAlive().GetValueOrDefault();
        aaz.NotifyListeners(new __nff6b5afcd91a2b5397fa6ca0.__nf4e54942691f64d5fa294790
        {
            __n8b2e53a26fd6b0e1df21d692 = "FUNCTION_NON_FIXED_LIST",
            __n94b2ba1017db750750e2cd7e = fixedListFunctionality ? "true" : "false"
        });

        CodeListRequest request = new CodeListRequest();
        request.SetNumber(FieldIds.LastFieldIndex);

        if (fixedListFunctionality)
        {
            string[] ids = GetInstrumentIds();
            if (ids.Length != 0)
            {
                HeartbeatMessage repeatedGroup18 = new HeartbeatMessage();
                request.Fields.AddSecondaryGroup(repeatedGroup18);

                foreach (string str in ids)
                {
                    int instrumnetID;
                    if (Int32.TryParse(str, out instrumnetID))
                    {
                        repeatedGroup18.AddGroup(new InstrumentSubscription(instrumnetID));
                    }
                }

            }
        }

        SendToStream(request);
    }

    /// <summary>
	/// Gets all instaruements IDs from DB
	/// </summary>
	/// <returns>Array of string instruments IDs</returns>
	private static string[] GetInstrumentIds()
    {
        string[] ids = new string[0];
        try
        {
            if (__nace610bb5dc23c8bbc321a66.CacheAccess.OrderCacheProvider() == null || __nace610bb5dc23c8bbc321a66.CacheAccess.OrderCacheProvider().__n01dfe710683c3796b364e396.__n79ab6092f3a87a1b6768cb56() == null)
            {
                return ids;
            }
            ids =
                __nace610bb5dc23c8bbc321a66.CacheAccess.OrderCacheProvider().__n01dfe710683c3796b364e396.__n79ab6092f3a87a1b6768cb56().__n9d375bed2e3adf8b207ad73b().Union(
                    Utils.__nbea1b0398785b46ca60b8362()).Select(
                        x => x.InstrumentId).Distinct().ToArray();
        }
        catch (Exception ex)
        {
            Utils.__n93ab36ab64f21d2f8564a0ae(ex);
        }
        return ids;
    }

    /// <summary>
	/// Sends file upload request to the server
	/// </summary>
	/// <param name="message">File upload request message</param>
	/// <param name="connectTo">Connection server destination</param>
	/// <param name="fileName">File path</param>
	/// <param name="loadingPercent">Loading status</param>
	/// <param name="cea">Stop downloading</param>
	/// <param name="cDescr"></param>
	/// <param name="startByte">Start upload</param>
	/// <param name="loadingHandler"></param>
	/// <returns></returns>
	internal bool StartFileLoad(HeartbeatRequest message, string connectTo, string fileName, AdditionalProperties.__n5e515a16922748cd42947bcc loadingPercent, CancelEventArgs cea, __n166d6e72bb382bae99681b27.__n53420dc3e9d08dc1f673fa92 cDescr, long startByte, Utils.__n51c074ebff16be8a13e047ca loadingHandler)
    {
        return socketConnector.DownloadFile(message, connectTo, fileName, loadingPercent, cea, cDescr, startByte, loadingHandler);
    }

    /// <summary>
	/// Sends 'SessionLess' message to the server
	/// </summary>
	/// <param name="message">Session less message</param>
	internal void ProcessSessionLessMessage(Messages3.__nc0020e8fef8a00faaa91baea message)
    {
        string sessionLessURl = message.__n50c0b9b8b113be2a88d970d7();
        __n166d6e72bb382bae99681b27.__n53420dc3e9d08dc1f673fa92 currentConnectionDescription = message.__n9083920b2e68eb374ea02cdf() ?? VendorServices.connDescr;

        HeartbeatRequest request_msg = new HeartbeatRequest();
        request_msg.SetField(aaz.eze.RequestId, (int)request_msg.ReadRequestId());
        request_msg.SetField(aaz.eze.Name, message.__n3da5ef3373418effbe790af6() ?? "");
        request_msg.SetField(aaz.eze.MaxSelvifenFieldIndex, aaz.eze.LastFieldIndex);

        ((Messages3.BrokerResponseWriter)message).__n4c777afcf0a86ac4fdea8d31(
            aaz.ezc.StartFileLoad(request_msg, sessionLessURl, message.__nabbbfa3c50bfc972be6b4d63() ?? "", message.__ncade2299ddc1309248c242f8(), message.__n4bda388739ee6a993839bde2(), currentConnectionDescription, 0, null));
    }

    /// <summary>
	/// Sends quote message to the server
	/// </summary>
	/// <param name="message">Quote request message</param>
	/// <returns>Quote response message</returns>
	internal PositionFilter SendMessage(TradeRecord message)
    {
        return socketConnector.LoadHistory(message);
    }

    /// <summary>
	/// Sends any non-fixed message to the server
	/// </summary>
	/// <param name="msg">Never-FIX message</param>
	internal void SendToStream(TradeMessageBase msg)
    {
        socketConnector.SendMessage(msg);
    }

    /// <summary>
	/// Sends session lees messages to the face server
	/// </summary>
	/// <param name="message">Session less message</param>
	public static void ProcessSessionLess(Messages3.__nc0020e8fef8a00faaa91baea message)
    {
        using (var transceiver = new MessageProcessor2("SessionLessProcessor", ServerConnectionMode.Default, null))
        {
            transceiver.ezc.ProcessSessionLessMessage(message);
        }
    }

    /// <summary>
	/// Gets the response from the SessionLess service and stores it in the message
	/// </summary>
	/// <param name="message">Quote request message</param>
	public static void ApplyServerCredentials(Messages3.__n027e3fffa6d4457c0190a863 message)
    {
        var message1 = message;

        // Getting from session less stream
        var _request = ((Messages3.BrokerResponseWriter)message1).__ne97527b5847e079cea12ad32();
        if (_request != null)
        {
            BrandingRequest quoteRequest = new BrandingRequest();
            quoteRequest.SetBrandingKey(message1.__n183603aca08cc1811c625e41());
            quoteRequest.SetMode((byte)message1.__n962f0ee808bb005eecf9565e());

            // Sending to our service and waiting response
            var responce = SocketConnector.SendSessionLess(quoteRequest, _request.__nec3ccbf9ef91bf82544b8211(), _request.__n76cd24d620cc2b270b1c4b47()) as Messages2.StringMapMessage;

            // Saving responce
            if (responce != null)
            {
                message1.__nd00221e804cc111637e9eee2(responce.__ne29a5995298c64ad38f331a4());
                message1.__n24400a941401552536c22b3c(responce.__ncbc3c37551c09dc8541a922b());
            }
        }
    }
}
}
