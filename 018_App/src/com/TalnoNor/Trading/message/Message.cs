/*
 * Base class for every message. It holds the numeric code that tells message kinds apart, a
 * processed flag, a client order id, a reference id, a vendor name and a cluster node name.
 * Subclasses set Code from the constants here in their constructors. CreateCopy builds a new
 * instance of the runtime type through its parameterless constructor, copies the code through
 * CopyMessageTo, and then copies every instance field, walking from the runtime type up through
 * each base type. ToBytes returns an empty array unless a subclass overrides it.
 */
using System;

namespace com.TalnoNor.Trading.message {
    /// <summary>
    /// Serializable is not inherited by subclasses, so each derived class that needs it carries its
    /// own attribute, as OpenOrderMessage does.
    /// </summary>
    [Serializable]
    public class Message {
        #region Constants

        /// <summary>
        /// This is the public field behind the virtual Code property. CopyMessageTo and CreateCopy
        /// read and write the field directly, so an override of Code is bypassed there.
        /// </summary>
        public int code;

        

        /// <summary>
        /// Starts false on each new message; CreateCopy carries the source's value over to the
        /// copy.
        /// </summary>
        public bool Processed = false;

        public const int CODE_HOLDINSTRUMENT = 8;
        public const int CODE_RESUMEINSTRUMENT = 9;

        public const int CODE_PING_FX = 10;
        public const int CODE_MARGINCALL = 13;
        public const int CODE_CLOSEPOSITION = 18;
        public const int CODE_STOP_CONNECT = 39;

        public const int CODE_SELVIFEN_XML_MESSAGE = 72;

        //quote related types
        public const int CODE_ROUTE = 105;
        public const int CODE_XML_REPORT = 313;
        public const int CODE_XML_PROPERTY = 314;
        public const int CODE_ORDER_HISTORY = 106;

        public const int CODE_QUOTE = 1;
        public const int CODE_QUOTE2 = 102;
        public const int CODE_QUOTE3 = 103;
        public const int CODE_QUOTE_TIMEZONE = 107;

        public const int CODE_INSTRUMENT = 2;

        public const int CODE_INSTRUMENT_PRICES = 113;

        public const int CODE_INSTRUMENT_TYPE = 31;
        //commands
        public const int CODE_XML = 3;

        public const int CODE_NEW_ALERT = 11;

        public const int CODE_ACCOUNTSTATUS = 14;

        public const int CODE_ACCOUNT_OPERATION_REQUEST_INFO_MESSAGE = 78;

        
        public const int CODE_USER_GROUP = 41;

        public const int CODE_EXTENDED_FIELDS = 174;
        public const int CODE_SESSIONEND = 15;
        public const int CODE_OPENPOSITION = 17;
        public const int CODE_CANCEL_ORDER = 26;
        public const int CODE_OPENORDER = 27;
        public const int CODE_XML_MESSAGE = 301;
        public const int CODE_XML_NEWS = 302;

        public const int CODE_PING = 255;
        public const int CODE_MESSAGE_BOX = 240;

        public const int CODE_TRADE = 50;

        //Chat Group message type
        public const int CODE_CHAT_GROUP = 110;


        //Fundamental market data. Currently used for Custody account

        public const int CODE_FUNDAMENTAL_MARKET_MESSAGE      = 45;


        public const int CODE_HIGH_LOW_MESSAGE = 546;

        public const int CODE_TOP_LIST_MESSAGE = 547;


        // FUNDAMENTAL TYPES
        public const int FUNDAMENTAL_TYPE_CUSTODY_LIST = 0; // Used for Custody account
        /// <summary>
        /// FUNDAMENTAL_TYPE_ values are numbered apart from the CODE_ values, so the two sets share
        /// numbers: 8 is both FUNDAMENTAL_TYPE_INDEX_TURNOVER and CODE_HOLDINSTRUMENT.
        /// </summary>
        public const int FUNDAMENTAL_TYPE_MARKET_SUMMARY = 3;
        public const int FUNDAMENTAL_TYPE_ISE_TOTAL_VOLUME = 4;
        public const int FUNDAMENTAL_TYPE_TURDEX_TOTAL_VOLUME = 5;
        public const int FUNDAMENTAL_TYPE_TURDEX_TRANSACTION_DISTRIBUTION = 6;
        public const int FUNDAMENTAL_TYPE_CALENDAR_EVENT = 7;
        public const int FUNDAMENTAL_TYPE_INDEX_TURNOVER = 8;


        /// <summary>
        /// The leading zero changes nothing, because C# has no octal literals: 0405 is 405, and
        /// likewise 0084 is 84, 0432 is 432 and 0125 is 125.
        /// </summary>
        public const int CODE_ORDER_STATUS_CHANGED_MESSAGE = 0405;
        public const int CODE_COMMISSION_PLAN_MESSAGE = 409;
        public const int CODE_SPREAD_PLAN_MESSAGE = 413;
        public const int CODE_ASSET_TYPE_MESSAGE = 414;
        public const int CODE_CROSSRATES_PLAN_MESSAGE = 415;
        public const int CODE_SELVIFEN_MAM_GROUP_MESSAGE = 416;
        public const int CODE_SELVIFEN_RISK_PLAN_MESSAGE = 417;

        public const int CODE_INSTRUMENT_LIST_RESPONSE = 419;
        public const int CODE_INSTRUMENT_STRIKES_RESPONSE = 421;
        public const int CODE_SELVIFEN_INTERESTS_ON_BALANCE_PLAN_MESSAGE = 423;

        public const int CODE_SUBSCRIBE_RESPONCE_MESSAGE = 0084;

        public const int CODE_SESSION_MESSAGE = 0085;

        public const int CODE_OVERNIGHT_MARGIN_NOTIFICATION = 86;
        public const int CODE_CROSSRATE_MESSAGE = 87;
        public const int CODE_ACCOUNOPERATION_MESSAGE = 88;

        public const int CODE_INSTRUMENT_DAY_BAR = 114;

        public const int CODE_SWAP_PLAN = 430;
        public const int CODE_CHARGING_PLAN = 431;

        public const int CODE_SELVIFEN_COMPRESSED_MESSAGE = 0432;
        public const int SUBSCRIBE_FOR_CROSSES_MESSAGE = 0433;
        public const int CODE_EXCHANGE_MESSAGE = 0434;

        public const int CODE_YTM = 435;

        /// <summary>
        /// Signal service messages
        /// </summary>
        public const int CODE_SELVIFEN_CANCEL_TRADING_SIGNAL_MESSAGE = 95;
        public const int CODE_SELVIFEN_TRADING_SIGNAL_MESSAGE = 96;
        public const int CODE_SELVIFEN_SUBSCRIPTION_STRATEGY_MESSAGE = 97;
        public const int CODE_SELVIFEN_TRADING_SYSTEM_MESSAGE = 99;
        public const int CODE_SELVIFEN_TRADING_SYSTEM_REMOVE_MESSAGE = 100;
        public const int CODE_SELVIFEN_SEEN_TRADING_SIGNAL_MESSAGE = 101;
        
        /// <summary>
        /// End of Signal service messages
        /// </summary>
        
        
        public const int CODE_SOURCE_LIST = 91;
        public const int CODE_REPORT_TYPE_MESSAGE = 92;
        
        public const int CODE_HISTORY_CHANGED_RANGE = 437;

        public const int CODE_TRADING_UNLOCK_MESSAGE_RESPONSE = 439;

        public const int CODE_TRADE_SESSION_STATUS_MESSAGE = 119;

        /// <summary>
        /// Code for modify position messages
        /// </summary>
        public const int CODE_SELVIFEN_MODIFY_POSITION = 121;

        public const int CODE_SELVIFEN_BRANDING_RULES_RESP = 123;
        public const int CODE_SELVIFEN_TRADE_INSTRUMENT = 441;

        public const int CODE_CODE_ONETIME_PASSWORD_MESSAGE_RESPONSE = 442;

        /// <summary> 
        /// Risk warn message
        /// </summary>
        public const int CODE_RISK_WARN_MESSAGE = 443;

        
        public const int CODE_SELVIFEN_CLUSTER_NODE_STATE = 445;
        public const int CODE_SELVIFEN_OMNIBUS_ACCOUNT_MESSAGE = 446;

        public const int CODE_SELVIFEN_CB_RATE_INFORMATION_REQUEST = 448;
        public const int CODE_SELVIFEN_CB_RATE_INFORMATION_RESPONSE = 449;

        public const int CODE_SELVIFEN_ALGORITHM_SUBSCRIBE_MESSAGE = 453;
        public const int CODE_SELVIFEN_ALGORITHMS_AVAILABLE_MESSAGE = 454;

        public const int CODE_SELVIFEN_ALGORITHM_GAINERS_LOSERS_MESSAGE = 455;
        public const int CODE_SELVIFEN_ALGORITHM_HIGH_LOW_MESSAGE = 456;
        public const int CODE_SELVIFEN_ALGORITHM_HEATMAP_MESSAGE = 510;

        public const int CODE_SELVIFEN_ALGORITHM_MARKET_CONSENSUNS_MESSAGE = 501;
        
        //Historical data message codes
        public const int CODE_SELVIFEN_ALGORITHM_HISTORICAL_GAINER_LOSER_TOPS_MESSAGE = 505;

        public const int CODE_SELVIFEN_PORTFOLIO_SYSTEM_MESSAGE = 463;
        public const int CODE_SELVIFEN_PORTFOLIO_INVESTOR_MESSAGE = 464;

        public const int CODE_SELVIFEN_PORTFOLIO_MODEL_MESSAGE = 467;
        public const int CODE_SELVIFEN_CANCEL_PORTFOLIO_MODEL_MESSAGE = 468;
        public const int CODE_SELVIFEN_PORTFOLIO_MODEL_SUBSCRIBE_MESSAGE = 469;
        
        public const int CODE_SELVIFEN_BROKER_MESSAGE_RESPONSE_CASE_RESPONSE = 471;

        public const int CODE_REPORT_GROUP_RESPONSE = 0473;

        public const int PORTFOLIO_GENERATED_ORDERS_RESPONSE = 0475;

        public const int CODE_SELVIFEN_CUSTODIAL_PLAN_MESSAGE = 0477;

        public const int CODE_SELVIFEN_PORTFOLIO_REALTIME_STATISTICS = 0481;
        public const int CODE_SELVIFEN_METADATA_CONTROL_MESSAGE = 0482;

        public const int CODE_SELVIFEN_ALERT_MESSAGE = 0483;
        
        public const int CODE_SELVIFEN_TRADE_SESSION_SWITCH = 124;

        public const int CODE_GET_SNAPSHOT_RESPONSE = 490;


        public const int CODE_SELVIFEN_PRODUCT_MESSAGE = 0125;
        public const int CODE_SELVIFEN_PRODUCT_DOCUMENT_RESP = 0127;
        public const int CODE_SELVIFEN_PRODUCT_SUBSCRIPTION_MANAGEMENT_RESP = 0129;

        public const int CODE_SELVIFEN_EXTERNAL_LINK_MESSAGE = 492;
        public const int CODE_SELVIFEN_EXTERNAL_LINK_REMOVE_MESSAGE = 493;

        
        public const int CODE_SELVIFEN_IPO_RESPONSE_MESSAGE = 496;

        public const int CODE_SELVIFEN_DIVIDEND_RESPONSE_MESSAGE = 498;
        public const int CODE_SELVIFEN_RECOVERY_CHANGE_RESPONSE_MESSAGE = 462;

        public const int CODE_SELVIFEN_CUSTOM_LIST_MESSAGE = 494;

        public const int CODE_SELVIFEN_BM_HISTORY_RESPONSE_MESSAGE = 508;
        public const int CODE_SELVIFEN_BM_COUNTER_MESSAGE = 509;


        #endregion

        /// <summary>
        /// clientOrderId and reqerenceId are private but are still copied by CreateCopy, which
        /// reads the non-public fields of each type in the chain.
        /// </summary>
        private string clientOrderId;

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string VendorName = "";

        private long reqerenceId;

        /// <summary>
        /// Subclass constructors assign this; for example, CancelPortfolioModelMessage sets it to
        /// 468.
        /// </summary>
        public virtual int Code {
            get { return code; }
            set { code = value; }
        }

        /// <summary>
        /// Starts empty, so ClusterNode reads "" until a node name is set.
        /// </summary>
        private string FClusterNode = "";

        /// <summary>
        /// The node name where message was emitted from P-Fix to the client 
        /// </summary> 
        public string ClusterNode
        {
            get
            {
                return FClusterNode;
            }
            set
            {
                FClusterNode = value;
            }
        }

        /// <summary>
        /// Copy common fields to the new message
        /// </summary>
        /// <param name="msg">target message</param>
        public virtual void CopyMessageTo(Message msg)
        {
            // Only the code is copied here. An override of this method runs before CreateCopy's
            // field loop, so any field it sets is then overwritten with the source's value.
            msg.code = code;
        }

        /// <summary>
        ///  Creates new message with all simple public fields specified
        /// </summary>
        /// <returns>new created message object</returns>
        public Message CreateCopy()
        {
            try
            {
                // GetType gives the runtime type, so a copy of an OpenOrderMessage is an
                // OpenOrderMessage, not a bare Message.
                Type type = GetType();
                System.Reflection.ConstructorInfo ci = type.GetConstructor(new Type[0]);
                // A type without a public parameterless constructor cannot be copied this way and
                // yields null.
                if (ci == null) return null;
                // The constructor runs first, so the subclass defaults and Code are set here and
                // then replaced by the source's values below.
                Message newMsg = (Message) ci.Invoke(new object[0]);

                CopyMessageTo(newMsg);
                
                // copy public field values from this to newMsg
                for (Type t = type; t != null; t = t.BaseType)
                {
                // GetFields on one type does not return private fields declared in its base types,
                // which is why the loop walks up BaseType. Public and protected fields seen at
                // more than one level are simply set again with the same value.
                System.Reflection.FieldInfo[] fields = t.GetFields(
                    System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.ExactBinding | System.Reflection.BindingFlags.FlattenHierarchy |
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetField |
                    System.Reflection.BindingFlags.SetField);
                for (int i = 0; i < fields.Length; i++)
                {
                    // The copy is shallow: a list or array field refers to the same object in both
                    // messages, so adding to Tiers or Orders in the copy changes the source too.
                    var value = fields[i].GetValue(this);
                    fields[i].SetValue(newMsg, value);
                }
                }
                
                return newMsg;

            }
            catch (Exception)
            {
                // Any failure while building or filling the copy, such as a constructor that
                // throws, returns null instead of an exception, so callers must check for null.
                return null;
            }
        }

        /// <summary>
        /// The base returns a new empty array on each call; a subclass that needs a byte form
        /// overrides this method.
        /// </summary>
        public virtual byte[] ToBytes() {
            return new byte[0];
        }

        public string ClientOrderId {
            get { return clientOrderId; }
            set { clientOrderId = value; }
        }

        /// <summary>
        /// Virtual, so a subclass can change how the reference id is read or stored.
        /// </summary>
        public virtual long ReqerenceId {
            get { return reqerenceId; }
            set { reqerenceId = value; }
        }
    }
}
