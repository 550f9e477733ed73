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
using ConnectionHandler = App.Trading.Gateway.LoginResponse;
using ConnectResultCode = App.Trading.Gateway.ConnectResultCode;
using SessionInfo = Gateway.SessionInfo;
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
	internal App.Trading.Gateway.ZaltalixGateway ParentConnection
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
			return aaz.MessageDecoder;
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
    /// <summary>
    /// Reset while a connect applies its logon answer (the session, the block transfer's start): the
    /// stream's messages are handled on the gateway's thread, whose block transfer end waits for it.
    /// </summary>
    internal readonly ManualResetEvent LogonApplied = new ManualResetEvent(true);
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
	internal MessageProcessor(App.Trading.Gateway.ZaltalixGateway parent, MessageCaches wrapperManager, HeartbeatChecker pingManager)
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
	internal void ApplyLogonAnswer(LoginSession logonAnswer, App.Trading.Gateway.ConnectionSettings connectionsParameters)
    {
        string userID = connectionsParameters.Login;
        string password = connectionsParameters.Protocol;
        int delayToPing = connectionsParameters.wh;
        int waitConfirmTime = connectionsParameters.Timeout;
        int typeOfUser = (int)(this.GetClientType());
        bool isMobileDevice = connectionsParameters.IsUseSsl();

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
        aaz.MessageDecoder.Reset();
    }

    /// <summary>
	/// Establishes stream connections.
	/// </summary>
	/// <param name="connectionsParameters">Connection settings (login, password, etc)</param>
	/// <returns>True if the stream connection is established</returns>
	private bool OpenStream(App.Trading.Gateway.ConnectionSettings connectionsParameters)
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
	private bool SendHello(App.Trading.Gateway.ConnectionSettings connectionsParameters, ConnectionHandler connectionResult)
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
            connectionResult.FailReason = "connect.connection.datastream.error";
            connectionResult.IsConnected = false;
            return false;
        }

        ProtocolVersion = helloAnswer.GetBuildNumber();
        if (string.IsNullOrEmpty(helloAnswer.GetVersion()))
        {
            connectionResult.FailReason = "Server must support protocol v. 1.9 or higher";
            connectionResult.IsConnected = false;
            return false;
        }

        return true;
    }

    /// <summary>
	/// Fills loggin message's fields according to the connection process
	/// </summary>
	/// <param name="connectionsParameters">Connection settings (login, password, etc)</param>
	/// <returns>Logon message with all necessary filed in place</returns>
	private LoginSession BuildLogonMessage(App.Trading.Gateway.ConnectionSettings connectionsParameters)
    {
        LoginSession logon = new LoginSession();
        if (string.IsNullOrEmpty(connectionsParameters.Token))
        {
            string pwd = connectionsParameters.Protocol;
            if (!string.IsNullOrEmpty(pwd))
            {
                string encryptedPwd = helloAnswer == null ? pwd : EncryptPassword(pwd, helloAnswer.GetPassword(), helloAnswer.MessageId);
                logon.SetPassword(encryptedPwd); // password
            }
        }
        else
        {
            logon.SetToken(connectionsParameters.Token); // Token
        }
        logon.SetConnectionMode(this.aaz.Mode);
        logon.SetLogin(connectionsParameters.Login);
        logon.SetClientType((int)GetClientType());
        logon.SetRememberMe(ConnectionMode == ServerConnectionMode.WebFixMessages);

        logon.SetBuildDate(SessionInfo.GetBuildDateString());

        string accPwd = (TradeHistory.TradeApplication.ProfileStore == null) ? string.Empty : TradeHistory.TradeApplication.ProfileStore.BrandingKey;

        string encPwd = (helloAnswer == null)
                   ? accPwd : EncryptPassword(accPwd, helloAnswer.GetPassword(), helloAnswer.MessageId);
        if (!string.IsNullOrEmpty(encPwd))
        {
            logon.SetBrandingKey(encPwd);
        }

        if (externalResourceId.HasValue)
        {
            logon.SetExternalResourceId(externalResourceId.Value); // SelviFenMessageID
        }

        if (!string.IsNullOrEmpty(connectionsParameters.AdditionalVerificationPassword))
        {
            logon.SetVerificationPassword(connectionsParameters.AdditionalVerificationPassword);
        }

        if (string.IsNullOrEmpty(connectionsParameters.Token))
        {
            if (!string.IsNullOrEmpty(connectionsParameters.Options.Reference))
            {
                logon.SetTokenId(connectionsParameters.Options.Reference);
            }
            if (!string.IsNullOrEmpty(connectionsParameters.Options.Name))
            {

                logon.SetNote(connectionsParameters.Options.Name);
            }
            if (!string.IsNullOrEmpty(connectionsParameters.Options.Description))
            {
                logon.SetKind(connectionsParameters.Options.Description);
            }
        }

        //adding clientIp to logon message
        if (!string.IsNullOrEmpty(Utils.ClientAddressUrls) && !string.IsNullOrEmpty(Utils.ApplicationVersion))
        {
            logon.SetIpAddress(Utils.ApplicationVersion);//clientIp
        }
        else if (!string.IsNullOrEmpty(Utils.ClientAddressUrls))
        {
            logon.SetIpAddress("0.0.0.0");
        }
        if (!string.IsNullOrEmpty(connectionsParameters.Extensions))
        {
            logon.SetCustomerNumber(connectionsParameters.Extensions);
            logon.SetExternalResourceId(6);
        }

        if (Utils.IsDebug)
        {
            Utils.Log("logon message sended...");
        }
        return logon;
    }

    /// <summary>
	/// Sends the loggin message and gets the responce from the server
	/// </summary>
	/// <param name="connectionsParameters">Connection settings (login, password, etc)</param>
	/// <param name="connectionResult">The instance of the information holder about the connection state</param>
	/// <returns>True if the logon was successfull</returns>
	private bool SendLogon(App.Trading.Gateway.ConnectionSettings connectionsParameters, ConnectionHandler connectionResult)
    {
        lastAnswer = null;
        answerSignal.Reset();

        LoginSession logon = BuildLogonMessage(connectionsParameters);
        SendToStream(logon);

        answerSignal.WaitOne(connectionsParameters.Timeout, true);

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
                connectionResult.Account.IsRequired = true;
            }

            connectionResult.Account.IsEnabled = lastLogonAnswer.IsBlocked();
            connectionResult.Account.Reference = lastLogonAnswer.GetTokenId();

            // Check for additional verification: mode >0
            VerificationMode mode = lastLogonAnswer.GetVerificationMode();
            if (mode != VerificationMode.None)
            {

                connectionResult.Account.IsActive = true;
                connectionResult.Account.Name = lastLogonAnswer.GetNote();
                connectionResult.Account.Description = lastLogonAnswer.GetKind();
                connectionResult.Account.Mode = mode;

                return false;
            }

            connectionResult.IsAuthenticated = lastLogonAnswer.Fields.GetBool(fieldIds.UseNonSslConnectionsForQuotesAndHistory);

            connectionResult.SessionId = lastLogonAnswer.GetUserId();
            BlobField actionSettings;
            if (ConnectionMode == ServerConnectionMode.Default)
            {
                var messageAccessTokenAnswer = new AccessTokens(lastLogonAnswer);

                if (messageAccessTokenAnswer.HasValidTokens)
                {
                    connectionResult.TokenInfo = messageAccessTokenAnswer;
                    connectionResult.Instruments = lastLogonAnswer.Fields.GetGroups<ClusterNodeGroup>(30);
                    return false;
                }
                else
                {
                    connectionResult.FailReason = "Can't get access token.";
                    connectionResult.IsConnected = false;
                    return false;
                }
            }
            else
            {
                actionSettings = (BlobField)lastLogonAnswer.Fields.GetField(fieldIds.PublicKey);
                if (actionSettings != null && this.aaz.MessageDecoder != null)
                {
                    ((ClientContext)(object)this.aaz.MessageDecoder).Validator = actionSettings.BlobValue;
                }

                connectionResult.IsConnected = lastLogonAnswer.Fields.GetInt(fieldIds.ConnectionTypeMain) == 1;
                this.ApplyLogonAnswer(lastLogonAnswer, connectionsParameters);

                if (LogonCompleted != null)
                {
                    LogonCompleted();
                }


                if (string.IsNullOrEmpty(SessionHolder.SessionId) && !lastLogonAnswer.NeedsVerification() && !lastLogonAnswer.IsBlocked())
                {
                    ClearSession();
                    LogConnectionError("SessionId not found", connectionsParameters, logon, lastLogonAnswer);
                    connectionResult.IsConnected = false;
                    connectionResult.FailReason = "connect.connection.datastream.error";
                    return false;
                }
            }

        }
        else
        {
            connectionResult.IsConnected = false;
            SessionNotice notice = lastAnswer as SessionNotice;
            if (notice != null)
            {
                string dataText = notice.GetText();
                connectionResult.CanAccept(notice.Fields.GetByte(fieldIds.Type) == 0);
                var loginReject = (ConnectResultCode?)notice.GetCode();
                connectionResult.SetResultCode(loginReject);

                if (loginReject == ConnectResultCode.WrongLogin
                    || loginReject == ConnectResultCode.WrongPassword
                    ) dataText = global::Charting.Localization2.Translate("general.connection.Login/password combination is not valid.");
                else if (loginReject == ConnectResultCode.ApplicationNotAllowed)
                    dataText = global::Charting.Localization2.Translate("AdditionalProperty.ApplicationNotAllowedForUser");
                connectionResult.FailReason = global::Charting.Localization2.HasKey("AdditionalProperty." + dataText) ? global::Charting.Localization2.Translate("AdditionalProperty." + dataText) : dataText;
            }
            else
            {
                connectionResult.FailReason = "connect.connection.datastream.error";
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
	internal ConnectionHandler Connect(global::Connections.ParamsBase inputConnectionsParameters)
    {
        if (!CanStartConnection())
        {
            return new ConnectionHandler(true);
        }
        ResolveClientAddress();
        ClearPendingMessages();

        App.Trading.Gateway.ConnectionSettings connectionsParameters = inputConnectionsParameters as App.Trading.Gateway.ConnectionSettings;
        ConnectionHandler connectionResult = new ConnectionHandler(true);
        try
        {
            if (!OpenStream(connectionsParameters))
            {
                return new ConnectionHandler(false);
            }

            waitingForAnswer = true;
            LogonApplied.Reset();
            if (!this.SendHello(connectionsParameters, connectionResult))
            {
                waitingForAnswer = false;
                socketConnector.Disconnect();
                return connectionResult;
            }
            if (!this.SendLogon(connectionsParameters, connectionResult))
            {
                waitingForAnswer = false;
                socketConnector.Disconnect();
                return connectionResult;
            }
            waitingForAnswer = false;

            string connRes = connectionResult.FailReason;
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
                connRd.FailReason = connRes;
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
                passILR.FailReason = connRes;
                return passILR;
            }

            App.Messages2.PropertyMessage fmsg = new App.Messages2.PropertyMessage
                                    {
                                        name = "startblocktransfer",
                                        value = "true"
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

            var compIDsMessage = new global::Messages2.PartyIdsMessage(competedPartyIDs);
            aaz.NotifyListeners(compIDsMessage);

            RequestInstrumentList(lastLogonAnswer);


            if (SessionHolder != null)
            {
                QuoteTimeZoneMessage tzQuoteTimeZoneMessage = new QuoteTimeZoneMessage();
                tzQuoteTimeZoneMessage.TimeZone = SessionHolder.ClientType;
                aaz.NotifyListeners(tzQuoteTimeZoneMessage);

                fmsg.name = "serverTimeZone";
                fmsg.value = tzQuoteTimeZoneMessage.TimeZone.ToString();
                aaz.NotifyListeners(fmsg);

                App.Messages2.PropertyMessage tzIDFmsg = new App.Messages2.PropertyMessage();
                tzIDFmsg.name = "serverTimeZoneId";
                tzIDFmsg.value = SessionHolder.ExtraInfo;
                aaz.NotifyListeners(tzIDFmsg);
            }
            byte hourlind = lastLogonAnswer.GetAccessLevel();
            Utils.IsEnabled = (hourlind > 0) && (hourlind < 255);
            if ((hourlind == 2) || (hourlind == 3))
            {
                App.Messages2.PropertyMessage fmsgPWExpireWarn = new App.Messages2.PropertyMessage();
                fmsgPWExpireWarn.name = "USE_ONE-TIME_PASSWORD";
                aaz.NotifyListeners(fmsgPWExpireWarn);
            }

            aaz.RaiseConnect();
            heartbeatChecker.KeepAlive = true;

            connectionResult.IsConnected = true;
            return connectionResult;
        }
        catch (Exception ex)
        {
            Disconnect(DisconnectReason.ByConnected);
            Utils.Log(ex.Message);

            this.LogConnectionError("Unexpected error during connect" + ex.Message, connectionsParameters, null, null);
            connectionResult.IsConnected = false;
            connectionResult.FailReason = "Unexpected error during connect";
            return connectionResult;
        }
        finally
        {
            LogonApplied.Set();
        }
    }

    private void ResolveClientAddress()
    {
        Utils.ApplicationVersion = null;
        try
        {
            //reading server address
            if (!string.IsNullOrEmpty(Utils.ClientAddressUrls))
            {
                List<string> url_list = new List<string>();
                string[] arr_url_list = Utils.ClientAddressUrls.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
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

        Utils.Log("dealTicket.messages.connction lost");

        bool unExpected = false;
        lock (stateLock)
        {
            unExpected = !(connectionState == StateLostConnection);

            if (connectionState == StateOnline)
            {
                heartbeatChecker.KeepAlive = false;
                connectionState = StateLostConnection;

                ThreadPool.QueueUserWorkItem(new WaitCallback(aaz.RaiseDisconnect));
            }
            else
            {
                if (unExpected)
                {
                    aaz.RaiseDisconnect(null);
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
            if (Utils.InactivityLogout)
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

            if (aaz.MessageDecoder != null)
            {
                aaz.MessageDecoder.Reset(); // remove all old messages
            }
            ClearSession();

            if (reason != DisconnectReason.ByUser && reason != DisconnectReason.ByConnected && !Utils.InactivityLogout)
            {
                Utils.Log(String.Format("SingleMessageProccessor. Disconnect reason: {0}", reason));
            }
        }
        catch (Exception ex)
        {
            Utils.LogException(ex);
        }
    }

    /// <summary>
	/// Writes connnection error to the log file
	/// </summary>
	/// <param name="message">Error message</param>
	/// <param name="connectionsParameters">Connection settings (login, password, etc)</param>
	/// <param name="logon">Any logon message (related meant)</param>
	/// <param name="logonAnswer">Any logon answer message (related meant)</param>
	private void LogConnectionError(string message, App.Trading.Gateway.ConnectionSettings connectionsParameters, LoginSession logon, LoginSession logonAnswer)
    {
        try
        {
            var tuple = SocketConnector.ParseEndpoint(connectionsParameters);
            string output = string.Format("{0}:{1}", tuple.Item1, tuple.Item2);
            Utils.Log("SingleMessageProcessor::Fail connect to server::" + output + "::Reason::" + message);
            if (logon != null)
            {
                Utils.Log(String.Format("SigleMessageProcessor::Ouput logon message::{0}", logon.ToString()));
            }

            if (logonAnswer != null)
            {
                Utils.Log(String.Format("SigleMessageProcessor::Input logon message::{0}", logonAnswer.ToString()));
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
	/// <param name="output">True if the message is sent to the server, false if it comes from it</param>
	/// <param name="msgLength">Length of the message</param>
	internal void RaiseFullLog(FieldSet message, short code, bool output, int msgLength)
    {
        RaiseFullLogRecord(message, code, output, msgLength);
    }

    /// <summary>
	/// The full log's record of the message (MessageProcessor.FullLog.cs).
	/// </summary>
	partial void RaiseFullLogRecord(FieldSet message, short code, bool output, int msgLength);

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
            return Utilities.RijndaelCrypto.Encrypt(password, encryptionPassword);
        }
        else if (encrypionType == 0)
        {
            return Utilities.XorCipher.Xor(password, encryptionPassword);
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
            string externalRecourceID = global::Charting.Localization2.Translate("general.ExternalResourceID"); // Getting ExternalResourceID from resource file
            byte res_id = 0;
            if (!string.IsNullOrEmpty(externalRecourceID) && Byte.TryParse(externalRecourceID, out res_id))
            {
                externalResourceId = res_id;
            }
            else
            {
                externalResourceId = null;
            }
        }
        catch (Exception ex)
        {
            Utils.Log("Error", "SelviFenMsgProcessor::LoadExternalRecourceID::" + ex.Message);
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
	private ClientType GetClientType()
    {
        if (!Utils.IsLocked)
        {
            return ClientType.DesktopTT;
        }
        return ClientType.RadarPro;
    }


    /// <summary>
	/// Gets additional messages from server depending on the functional list (MessageProcessor.SessionLess.cs)
	/// </summary>
	partial void RequestInstrumentList(LoginSession logonAnswer);

    /// <summary>
	/// Sends any non-fixed message to the server
	/// </summary>
	/// <param name="msg">Never-FIX message</param>
	internal void SendToStream(TradeMessageBase msg)
    {
        socketConnector.SendMessage(msg);
    }

}
}
