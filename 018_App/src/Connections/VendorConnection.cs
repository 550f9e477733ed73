/*
 * Holds one saved vendor connection: its login settings, the live session obtained from
 * VendorServices, and the state and status text that the connection screens read. Connect disposes
 * any earlier session and fetches a new one. It then hooks the session's connect, disconnect,
 * vendor-message and traffic events, applies rules from RulesFactory and turns the result into a
 * status string through ApplyConnectionResult. After that, OnConnect and OnDisconnect drive
 * currentState. Settings travel as DynProperty lists: Properties builds a list from the fields and
 * the vendor's login parameters, callBack reads a list back into the fields, and XmlProperties and
 * XmlConnection wrap both in XML for the settings file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Text;
using System.Threading;
using System.Linq;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using LorbeVik.Connection;
using App.Alerts;
using Charting;
using Charting3;
using Dialogs;
using TradeHistory;
using Utils = com.TalnoNor.Trading.util.Utils;

namespace Connections {
    using Rules = com.TalnoNor.Trading.cache.Rules;

    public partial class VendorConnection : ConnectionBase, IDisposable, ActionBase, ICloneable {
        /// <summary>The connection's name (Name), as the status box shows it.</summary>
        public string GetName() { return Name; }

        // -----------------------------------------------------------------
        // key constants
        // -----------------------------------------------------------------
        public const String HostNameKey = "hostName";
        public const String LogoutKey = "logout";
        public const String FailReasonKey = "failReason";

        // -----------------------------------------------------------------
        // connection state constants
        // -----------------------------------------------------------------
        public const String ConnectedOkStatus = "connected.ok";
        public const String ConnectingStatus = "connecting";
        public const String DisconnectedStatus = "disconnected";
        public const String InactivityDisconnectMessage = "Disconnect due to inactivity";

        // -----------------------------------------------------------------
        // reasons
        // -----------------------------------------------------------------
        public const String VendorCorruptedStatus = "connect.connection.vendor.corrupted";
        public const String NoActiveStatus = "no_active";
        public const String ConnectionLostStatus = "connection.lost";
        public const String ServerRejectedStatus = "server.rejected";
        public const String PasswordExpiredStatus = "password.expired";

        public const String NeedActivationMessage = "Need activation";
        public const String WrongActivationCodeMessage = "Wrong activation code";
        public const String AdditionalVerificationKey = "additional.verification";
        public const String VerificationModeKey = "verificationMode";
        public const String VerificationTextKey = "verificationText";
        public const String VerificationTokenKey = "verificationToken";
        public const String VerificationTypeKey = "verificationType";
        public const String VerificationPasswordInvalidMessage = "Verification password not valid.";

        /// <summary>
        /// Property names that Properties and callBack look up in login parameter lists.
        /// </summary>
        public const String UserKey = "user";
        public const String PasswordKey = "password";
        public const String NewPasswordKey = "passwordNew";
        public const String UseSslKey = "useSSL";

        /// <summary>
        /// newMessage sets this to the latest message before it raises MessageArrived.
        /// </summary>
        public com.TalnoNor.Trading.message.Message LastMessage;

        private string _name;
        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The same text serves as the fallback in Create when the given vendor name is null or
        /// empty.
        /// </summary>
        private string _vendorName = "PFSX I";
        public string VendorName {
            get { return _vendorName; }
            set { _vendorName = value; }
        }

        private string _hostName;
        public string HostName {
            get { return _hostName; }
            set { _hostName = value; }
        }

        private bool _useSSL;
        public bool UseSsl {
            get { return _useSSL; }
            set { _useSSL = value; }
        }

        private bool _savePassword;
        public bool SavePassword {
            get { return _savePassword; }
            set { _savePassword = value; }
        }

        private string _user;
        public string UserName {
            get { return _user; }
            set { _user = value; }
        }

        /// <summary>
        /// The password is held in memory whatever SavePassword says; SavePassword only decides
        /// whether Properties marks the password entries as not serialized.
        /// </summary>
        private string _password;
        public string Password {
            get { return _password; }
            set { _password = value; }
        }

        private string _customerNo;
        public string CustomerNo {
            get { return _customerNo; }
            set { _customerNo = value; }
        }

        private bool _allowCustomerNo;
        public bool AllowCustomerNo {
            get { return _allowCustomerNo; }
            set { _allowCustomerNo = value; }
        }

        /// <summary>
        /// Looked up from VendorServices on every read, so it follows any later change to
        /// VendorName.
        /// </summary>
        public VendorMetaData VendorMetaData {
            get { return VendorServices.GetVendorMetaData(VendorName); }
        }

        /// <summary>
        /// Treats StatusMessage as a JSON error reply by feeding its UTF-16 bytes to the
        /// serializer; any failure yields null, whether the status is null, is plain text such as
        /// connected.ok, or is JSON that lacks code or message.
        /// </summary>
        public ErrorResponse LastErrorResponse {
            get {
                try {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ErrorResponse));
                    using (var stream = new MemoryStream(Encoding.Unicode.GetBytes(StatusMessage))) {
                        return serializer.ReadObject(stream) as ErrorResponse;
                    }
                } catch {
                    return null;
                }
            }
        }

        /// <summary>
        /// Connect moves this to CONNECTING, OnConnect to CONNECTED, OnDisconnect to LOST or
        /// DISCONNECTED, MarkLoggedOut to LOST, and Dispose and Disconnect to DISCONNECTED.
        /// </summary>
        private ConnectionState currentState = ConnectionState.DISCONNECTED;

        /// <summary>
        /// With no session held this reports DISCONNECTED whatever currentState holds, so
        /// MarkLoggedOut without a session still reads as DISCONNECTED.
        /// </summary>
        public ConnectionState State {
            get {
                if (VendorConnectionObject == null) {
                    return ConnectionState.DISCONNECTED;
                }
                return currentState;
            }
        }

        /// <summary>
        /// The user name, the state and the session under the method names the connection screens call.
        /// The screens and the reconnect manager know disconnected, connecting and connected: a
        /// connection lost after being connected is disconnected to them.
        /// </summary>
        public string GetLogin() => UserName;

        public ConnectionState GetState() => State == ConnectionState.LOST ? ConnectionState.DISCONNECTED : State;

        public TradeSession GetVendor() => VendorConnectionObject;

        private ConnectionList _myProcessor;

        /// <summary>
        /// OnVendorMessage forwards vendor messages here; while this is null those messages are
        /// dropped.
        /// </summary>
        public ConnectionList Listener {
            get { return _myProcessor; }
            set { _myProcessor = value; }
        }

        private IConnection _serverConnection;

        public IConnection Connection {
            get { return _serverConnection; }
            private set { _serverConnection = value; }
        }

        private TradeSession _orderStream;
        public TradeSession VendorConnectionObject {
            get { return _orderStream; }
            private set { _orderStream = value; }
        }

        private VendorConnection2 _historyAccessor;
        public VendorConnection2 HistoryProvider {
            get { return _historyAccessor; }
            private set { _historyAccessor = value; }
        }

        private bool _isConnected;

        /// <summary>
        /// Only Connect writes this: it is cleared when an attempt starts and then set from the
        /// result's IsConnected.
        /// </summary>
        public bool IsConnected {
            get { return _isConnected; }
            private set { _isConnected = value; }
        }

        /// <summary>
        /// Null unless a saved property supplies it, and Properties emits AutoLoadHistoryItemMap
        /// only when it is non-null.
        /// </summary>
        public List<AutoLoadItem> autoLoadItems;
        /// <summary>
        /// ConnectionComparer sorts by these two fields, and Properties and callBack carry both
        /// through saved settings.
        /// </summary>
        public bool isDefaultConnection;
        public int connectionSortIndex;
        public bool isChecked = true;

        /// <summary>
        /// OnConnect raises Connected; Disconnected is raised both by OnDisconnect and by
        /// Disconnect.
        /// </summary>
        public event EventHandler Connected;
        public event EventHandler Disconnected;
        public event EventHandler StateChanged;
        public event MessageTypeHandler MessageTransferred;
        public event MessageArrivedHandler MessageArrived;
        /// <summary>
        /// Used as a factory: InitializeRules invokes it, and with several handlers attached the
        /// rules come from the last one.
        /// </summary>
        public event Func<VendorConnection, Rules> RulesFactory;

        /// <summary>
        /// Starts as disconnected and then holds either one of the status constants or free text
        /// from a server result or an exception.
        /// </summary>
        private String _connectionState = DisconnectedStatus;

        public String StatusMessage {
            get {
                return _connectionState;
            }
            private set {
                _connectionState = value;
            }
        }

        private bool _isActive;

        /// <summary>
        /// Every set raises StateChanged, even when the value stays the same.
        /// </summary>
        public bool IsActive {
            get { return _isActive; }
            set {
                _isActive = value;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The last list passed to callBack, kept so Properties can copy saved values onto matching
        /// fresh login parameters.
        /// </summary>
        private ArrayList rawProperties = new ArrayList();

        private ConnectionModes mode;

        /// <summary>The connection's mode: the back tester sets Tester on its connection.</summary>
        public void SetMode(ConnectionModes mode) {
            this.mode = mode;
        }


        public VendorConnection() {
        }

        /// <summary>
        /// Runs the vendor's default login parameters through callBack, so fields such as UserName
        /// or HostName take any defaults those parameters hold; a name entry among them would
        /// replace the given name, and the list also becomes rawProperties.
        /// </summary>
        public static VendorConnection Create(String name, String vendorName) {
            VendorConnection connection = new VendorConnection { Name = name };
            connection.VendorName = string.IsNullOrEmpty(vendorName) ? "PFSX I" : vendorName;
            connection.callBack(VendorServices.GetOrderLoginParameters(connection.VendorName));
            return connection;
        }

        /// <summary>
        /// Needs the session from an earlier Connect, because it uses VendorConnectionObject
        /// directly; the result is mapped as for a first connect, with the current state as the
        /// fallback.
        /// </summary>
        public String Reconnect() {
            StatusBase result = VendorConnectionObject.Reconnect();
            return ApplyConnectionResult(result, currentState);
        }

        // -----------------------------------------------------------------
        // connect command
        // -----------------------------------------------------------------

        public String Connect() {
            // Returns ConnectedOkStatus, ServerRejectedStatus or DisconnectedStatus; the outer
            // catch covers failures before the connect call, such as fetching or wiring the
            // session.
            try {
                // Drops any earlier session first, so only one is ever held.
                if (VendorConnectionObject != null) {
                    VendorConnectionObject.Dispose();
                    VendorConnectionObject = null;
                }

                // Saved so that a failed or aborted attempt can put the state back instead of
                // leaving it at CONNECTING.
                ConnectionState stateBeforeConnect = currentState;

                currentState = ConnectionState.CONNECTING;
                IsConnected = false;

                // A null session from VendorServices is reported as a corrupted vendor setup.
                VendorConnectionObject = VendorServices.GetOrderStream(VendorName);
                // Connection and HistoryProvider are views of the same session; HistoryProvider
                // stays null when the session is not a VendorConnection2.
                Connection = (IConnection)VendorConnectionObject;
                HistoryProvider = VendorConnectionObject as VendorConnection2;

                if (VendorConnectionObject == null) {
                    StatusMessage = VendorCorruptedStatus;
                    currentState = ConnectionState.DISCONNECTED;
                    return DisconnectedStatus;
                }

                // Asks for the quote, trade and history streams together as one flag set.
                VendorConnectionObject.Mode = ServerConnectionMode.MODE_QUOTESTREAM | ServerConnectionMode.MODE_TRADESTREAM | ServerConnectionMode.MODE_HISTORYSTREAM;
                VendorConnectionObject.AddListener(this);

                // These handlers are attached before the connect call, so events the session
                // raises during it reach this object; Dispose removes the same four.
                VendorConnectionObject.OnConnect += OnConnect;
                VendorConnectionObject.VendorMessage += OnVendorMessage;
                VendorConnectionObject.OnDisconnect += OnDisconnect;
                VendorConnectionObject.OnMessageSndRcv += NotifyUpdateConnection;

                ConnectionParams recoveryCallback = new ConnectionParams(this);
                try {
                    // Rules are applied before connecting and, when the result is a success, again
                    // in ApplyConnectionResult.
                    InitializeRules();
                    StatusBase connectionResult = VendorConnectionObject.Connect(recoveryCallback);
                    IsConnected = connectionResult.IsConnected;

                    return ApplyConnectionResult(connectionResult, stateBeforeConnect);
                } catch (ThreadAbortException) {
                    currentState = stateBeforeConnect;
                    return DisconnectedStatus;
                } catch (Exception ex) {
                    MessageBoxes.ShowMessage(ex.GetType().ToString() + "\n" + ex.Message, null);
                    StatusMessage = ex.Message;
                    currentState = stateBeforeConnect;
                    Utils.LogException(ex, "Error during connection");
                    return DisconnectedStatus;
                }
            } catch (Exception ex) {
                Utils.LogException(ex, "Error during connection");
                return DisconnectedStatus;
            }
        }

        /// <summary>
        /// Success leaves currentState alone, since only OnConnect sets CONNECTED; a rejection
        /// forces DISCONNECTED and returns ServerRejectedStatus; any other failure restores
        /// stateBeforeConnect. For example, a failed attempt made from DISCONNECTED with a null
        /// ErrorMessage sets StatusMessage to an empty string and returns DisconnectedStatus.
        /// </summary>
        private String ApplyConnectionResult(StatusBase connectionResult, ConnectionState stateBeforeConnect) {
            if (connectionResult.Success) {
                InitializeRules();
                StatusMessage = ConnectedOkStatus;
                return ConnectedOkStatus;
            }

            StatusMessage = connectionResult.ErrorMessage != null ? connectionResult.ErrorMessage : "";

            if (connectionResult.IsRejected) {
                currentState = ConnectionState.DISCONNECTED;
                return ServerRejectedStatus;
            }

            currentState = stateBeforeConnect;
            return DisconnectedStatus;
        }

        /// <summary>
        /// Does nothing when there is no factory or no session; a factory error is logged and
        /// swallowed so connecting goes on, and a null result skips InitRules.
        /// </summary>
        private void InitializeRules() {
            if (RulesFactory == null || VendorConnectionObject == null) { return; }
            try {
                Rules rules = RulesFactory(this);
                if (rules != null) { VendorConnectionObject.InitRules(rules); }
            } catch (Exception ex) {
                Utils.LogException(ex, "InitRules");
            }
        }

        /// <summary>
        /// Passes each vendor message on to Listener, tagged with this connection.
        /// </summary>
        private void OnVendorMessage(object sender, Hashtable message) {
            Listener?.RaiseMessageReceived(this, message);
        }

        private void OnConnect(ConnectionEndpoint sender) {
            currentState = ConnectionState.CONNECTED;
            Connected?.Invoke(this, EventArgs.Empty);
        }

        private void OnDisconnect(ConnectionEndpoint sender) {
            // Only a drop from CONNECTED counts as LOST; a drop while connecting, or from any
            // other state, becomes DISCONNECTED.
            currentState = currentState == ConnectionState.CONNECTED ? ConnectionState.LOST : ConnectionState.DISCONNECTED;
            // The status likewise becomes ConnectionLostStatus only if it was ConnectedOkStatus;
            // any other text, a server error included, is replaced by DisconnectedStatus.
            StatusMessage = StatusMessage == ConnectedOkStatus ? ConnectionLostStatus : DisconnectedStatus;
            Disconnected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Keeps the session and StatusMessage as they are; only the state moves to LOST before
        /// ConnectionManager is told by Name.
        /// </summary>
        public void MarkLoggedOut() {
            currentState = ConnectionState.LOST;
            ConnectionManager.Current.ResetIfChanged(Name);
        }

        private void NotifyUpdateConnection(ConnectionEndpoint sender, com.TalnoNor.Trading.util.MessageFlow messageType) {
            MessageTransferred?.Invoke(this, messageType);
        }

        /// <summary>
        /// Handlers of Disconnected run before Dispose, so they still see the session and the old
        /// StatusMessage. The status that Dispose resets is then overwritten by the reason, or by
        /// DisconnectedStatus when the reason is null or empty. ConnectionManager is called last.
        /// </summary>
        public virtual void Disconnect(String reason = null) {
            currentState = ConnectionState.DISCONNECTED;
            Disconnected?.Invoke(this, EventArgs.Empty);

            Dispose();

            String messageForText = !string.IsNullOrEmpty(reason) ? reason : DisconnectedStatus;
            StatusMessage = messageForText;
            ConnectionManager.Current.ResetIfChanged(Name);
        }

        /// <summary>
        /// Keys the current Properties by name, so when two entries share a name the later one
        /// wins.
        /// </summary>
        public virtual Hashtable GetOrderServerConnectParams() {
            Hashtable map = new Hashtable();
            foreach (DynProperty property in Properties) {
                map[property.Name] = property;
            }
            return map;
        }

        /// <summary>
        /// A null request yields an empty list, but a missing HistoryProvider yields null, so
        /// callers have to handle both.
        /// </summary>
        public List<BaseInterval> GetHistory2(HistoryRequest rhp) {
            if (rhp == null) {
                return new List<BaseInterval>();
            }
            return HistoryProvider?.GetHistory(rhp);
        }

        public void newMessage(object sender, com.TalnoNor.Trading.message.Message message) {
            LastMessage = message;
            MessageArrived?.Invoke(Name, message);
        }

        /// <summary>
        /// Returns at once when no session is held, so calling it again does nothing. It detaches
        /// the four handlers Connect attached before disposing the session, so later callbacks from
        /// that session no longer reach this object.
        /// </summary>
        public void Dispose() {
            if (VendorConnectionObject == null) {
                return;
            }
            VendorConnectionObject.OnConnect -= OnConnect;
            VendorConnectionObject.OnDisconnect -= OnDisconnect;
            VendorConnectionObject.VendorMessage -= OnVendorMessage;
            VendorConnectionObject.OnMessageSndRcv -= NotifyUpdateConnection;
            VendorConnectionObject.Dispose();
            VendorConnectionObject = null;
            currentState = ConnectionState.DISCONNECTED;
            StatusMessage = DisconnectedStatus;
        }

        /// <summary>
        /// Builds a fresh list on every read: hidden bookkeeping entries first, then the vendor's
        /// login parameters filled from rawProperties and the current fields, then the sort,
        /// default, checked and customer entries. The explicit fields are written after the
        /// rawProperties copy, so they override saved values of the same name.
        /// </summary>
        public virtual ArrayList Properties {
            get {
                ArrayList result = new ArrayList();

                DynProperty prop = new DynProperty("savePassword", SavePassword, 4, "property.hidden");
                result.Add(prop);
                prop = new DynProperty("name", Name, 3, "property.hidden");
                result.Add(prop);
                if (autoLoadItems != null) {
                    prop = new DynProperty("AutoLoadHistoryItemMap", autoLoadItems, 215, "property.hidden");
                    result.Add(prop);
                }

                // The vendor supplies fresh parameters on each read, so saved entries the vendor
                // no longer defines are left out and only names it still knows keep their values.
                ArrayList loginParams = VendorServices.GetOrderLoginParameters(VendorName);
                foreach (DynProperty saved in rawProperties) {
                    DynProperty match = DynProperty.FindProperty(loginParams, saved.Name);
                    if (match != null) {
                        match.Value = saved.Value;
                    }
                }
                DynProperty propUser = DynProperty.FindProperty(loginParams, UserKey);
                if (propUser != null) {
                    propUser.Value = UserName;
                    propUser.Group = "property.hidden";
                }
                DynProperty propPasswordNew = DynProperty.FindProperty(loginParams, NewPasswordKey);
                if (propPasswordNew != null) {
                    // Both password entries are kept out of serialization unless SavePassword is
                    // set.
                    propPasswordNew.NotSerialize = !SavePassword;
                    propPasswordNew.Value = Password;
                    propPasswordNew.Group = "property.hidden";
                }
                DynProperty propPassword = DynProperty.FindProperty(loginParams, PasswordKey);
                if (propPassword != null) {
                    propPassword.NotSerialize = !SavePassword;
                    propPassword.Value = Password;
                    propPassword.Group = "property.hidden";
                }
                DynProperty propHostName = DynProperty.FindProperty(loginParams, HostNameKey);
                if (propHostName != null) {
                    propHostName.Value = HostName;
                }
                DynProperty propUseSSL = DynProperty.FindProperty(loginParams, UseSslKey);
                if (propUseSSL != null) {
                    propUseSSL.Value = UseSsl;
                }
                if (loginParams != null) {
                    result.AddRange(loginParams);
                }

                prop = new DynProperty("ConnectionSortIndex", connectionSortIndex, 0, "property.hidden");
                result.Add(prop);
                prop = new DynProperty("IsDefaultConnection", isDefaultConnection, 4, "property.hidden");
                result.Add(prop);
                prop = new DynProperty("Checked", isChecked, 4, "property.hidden");
                result.Add(prop);
                prop = new DynProperty("CustomerNo", CustomerNo, 3, "property.hidden");
                result.Add(prop);
                prop = new DynProperty("AllowCustomerNo", AllowCustomerNo, 4, "property.hidden");
                result.Add(prop);

                return result;
            }
        }
        // -----------------------------------------------------------------
        // callback for propertycontainer.setProperities
        // -----------------------------------------------------------------

        public virtual void callBack(ArrayList properties) {
            // Copies known names from a property list into the fields; a missing entry leaves its
            // field as it was, and the type checks skip values of the wrong type. savePassword
            // must hold a bool, hostName a string or null, and AutoLoadHistoryItemMap a
            // List<AutoLoadItem>, because those values are cast directly.
            DynProperty prop = DynProperty.FindProperty(properties, "name");
            if (prop != null) {
                Name = prop.Value.ToString();
            }

            prop = DynProperty.FindProperty(properties, UserKey);
            if (prop != null && prop.Value != null) {
                UserName = prop.Value.ToString();
            }

            prop = DynProperty.FindProperty(properties, "savePassword");
            if (prop != null) {
                SavePassword = (bool)prop.Value;
            }

            // passwordNew takes priority: when that entry exists the plain password entry is
            // ignored, even if passwordNew has no value.
            prop = DynProperty.FindProperty(properties, NewPasswordKey);
            if (prop != null) {
                if (prop.Value != null) {
                    Password = prop.Value.ToString();
                }
            } else {
                prop = DynProperty.FindProperty(properties, PasswordKey);
                if (prop != null && prop.Value != null) {
                    Password = prop.Value.ToString();
                }
            }

            prop = DynProperty.FindProperty(properties, HostNameKey);
            if (prop != null) {
                HostName = (string)prop.Value;
            }

            prop = DynProperty.FindProperty(properties, UseSslKey);
            if (prop != null && prop.Value is bool) {
                UseSsl = (bool)prop.Value;
            }

            prop = DynProperty.FindProperty(properties, "AutoLoadHistoryItemMap");
            if (prop != null && prop.Value != null) {
                autoLoadItems = (List<AutoLoadItem>)prop.Value;
            }

            prop = DynProperty.FindProperty(properties, "ConnectionSortIndex");
            if (prop != null && prop.Value is Int32) {
                connectionSortIndex = (Int32)prop.Value;
            }

            prop = DynProperty.FindProperty(properties, "IsDefaultConnection");
            if (prop != null && prop.Value is Boolean) {
                isDefaultConnection = (Boolean)prop.Value;
            }

            prop = DynProperty.FindProperty(properties, "Checked");
            if (prop != null && prop.Value is Boolean) {
                isChecked = (Boolean)prop.Value;
            }

            prop = DynProperty.FindProperty(properties, "CustomerNo");
            if (prop != null && prop.Value is string) {
                CustomerNo = (string)prop.Value;
            }
            prop = DynProperty.FindProperty(properties, "AllowCustomerNo");
            if (prop != null && prop.Value is bool) {
                AllowCustomerNo = (bool)prop.Value;
            }

            // The whole list is kept, unknown names included, for Properties to apply again later.
            rawProperties.Clear();
            rawProperties.AddRange(properties);
        }

        /// <summary>
        /// Entries marked NotSerialize are left out, so passwords reach the XML only when
        /// SavePassword is set.
        /// </summary>
        public XmlNode XmlProperties {
            get {
                XmlElement node = SettingsXmlStore.XmlDocumentProvider.CreateElement("properties");

                ArrayList props = Properties;
                // The password written to XML comes from the current Password field.
                String effectivePassword = Password;

                for (int i = 0; i < props.Count; i++) {
                    DynProperty prop = props[i] as DynProperty;
                    if (prop.Name == PasswordKey) {
                        prop.Value = effectivePassword;
                    }
                    if (prop != null && !prop.NotSerialize) {
                        node.AppendChild(SettingsXmlStore.XmlDocumentProvider.ImportNode(prop.ToXmlNode(), true));
                    }
                }
                return node;
            }

            // Only child elements named property are read, and the resulting list goes through
            // callBack, which also replaces rawProperties.
            set {
                ArrayList propList = new ArrayList();
                for (int i = 0; i < value.ChildNodes.Count; i++) {
                    if (value.ChildNodes[i].Name == "property") {
                        DynProperty p = new DynProperty(value.ChildNodes[i]);
                        propList.Add(p);
                    }
                }
                callBack(propList);
            }
        }

        /// <summary>
        /// Builds a connection element with a name attribute around the properties element; any
        /// failure is logged and the partly built node is still returned.
        /// </summary>
        public XmlNode XmlConnection {
            get {
                XmlNode node = SettingsXmlStore.XmlDocumentProvider.CreateElement("connection");
                try {
                    node.Attributes.Append(SettingsXmlStore.XmlDocumentProvider.CreateAttribute("name"));
                    node.Attributes["name"].Value = Name;
                    node.AppendChild(XmlProperties);
                } catch (Exception ex) {
                    Utils.LogException(ex);
                }
                return node;
            }

            // Expects the properties element as the first child; the name attribute is not read,
            // so Name comes from the name property inside.
            set {
                XmlProperties = value.ChildNodes[0];
            }
        }

        /// <summary>
        /// Copies the in-memory connection list into the loaded settings. Each connectionList child
        /// of settings gets its inner XML replaced, and its activeConnection attribute is copied
        /// when both sides have one. Nothing is saved when the settings cannot be loaded, and
        /// errors are only logged.
        /// </summary>
        public static void SaveConnectionSettings() {
            try {
                XmlNode node = TradeApplication.Instance.Connections.ConnectionsNode;
                XmlDocument vsettings = AppContext.LoadSettings(null);
                if (vsettings == null) {
                    return;
                }
                XmlNode connectionRootNode = vsettings.GetElementsByTagName("settings")[0];
                for (int i = 0; i < connectionRootNode.ChildNodes.Count; i++) {
                    if (connectionRootNode.ChildNodes[i].Name == "connectionList") {
                        connectionRootNode.ChildNodes[i].InnerXml = node.InnerXml;
                        if (connectionRootNode.ChildNodes[i].Attributes["activeConnection"] != null &&
                            node.Attributes["activeConnection"] != null) {
                            connectionRootNode.ChildNodes[i].Attributes["activeConnection"].Value = node.Attributes["activeConnection"].Value;
                        }
                    }
                }
                // The node is appended when settings has no connectionList element.
                if (connectionRootNode.SelectSingleNode("connectionList") == null) {
                    // 如果没节点则直接导入
                    connectionRootNode.AppendChild(vsettings.ImportNode(node, true));
                }
                AppContext.SaveSettings(vsettings, null);
            } catch (Exception ex) {
                Utils.LogError("SaveConnectionSettings::initialize() error. Can not replace program.ini. " + ex.Message);
            }
        }

        /// <summary>
        /// Changes the node in place and returns it; a null node comes back unchanged.
        /// </summary>
        public static XmlNode SetLocale(XmlNode node) {
            if (node != null && node.Attributes["locale"] != null) // 如果 SETTINGS 没有locale属性就不需要修改语言
            {
                node.Attributes["locale"].Value = Localization2.CurrentLocale;
            }

            return node;
        }

        /// <summary>
        /// Each item shows the translated setupScreen.VendorName.&lt;name&gt; text when that key
        /// exists, otherwise the raw name, and carries the raw name alongside.
        /// </summary>
        private Utils.ComboItem[] GetVendorNamesAsComboItems() {
            var items = new List<Utils.ComboItem>();
            foreach (string name in VendorServices.FilterVendorNames()) {
                items.Add(new Utils.ComboItem(
                    Localization2.HasKey("setupScreen.VendorName." + name) ? Localization2.Translate("setupScreen.VendorName." + name) : name,
                    name));
            }
            return items.ToArray();
        }

        // -----------------------------------------------------------------
        // clone
        // -----------------------------------------------------------------

        public object Clone() {
            // Copies through the property list, so the clone gets everything Properties emits,
            // passwords included, but no events, Listener, session, state or mode.
            VendorConnection cloned = new VendorConnection { Name = Name };
            cloned.callBack(Properties);
            return cloned;
        }

        /// <summary>
        /// Each read creates a new clone.
        /// </summary>
        public VendorConnection Copy {
            get { return (VendorConnection)Clone(); }
        }

        public override string ToString() {
            return Name;
        }
    }
}
