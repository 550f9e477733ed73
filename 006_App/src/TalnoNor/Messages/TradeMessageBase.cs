/*
 * Base for every protocol message here. It pairs each message with a FieldSet and the shared
 * ProtocolFields id table, stamps each new instance with the next value of a process-wide counter,
 * and mirrors the message code into the MsgType field. Subclasses set Code after the base
 * constructor and then read or write fields through GetField, SetField and HasField. Serialize
 * turns the fields into bytes with a 4-byte length prefix. FieldNames uses reflection over the
 * code constants, together with a fixed name table, to map codes to display names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using System.Reflection;

using App.Messaging;
using FieldModel;
using App.Decoders;

namespace TalnoNor.Messages
{
  internal class TradeMessageBase : com.TalnoNor.Trading.message.Message
  {
    /// <summary>
    /// Message codes. The subclasses here assign their codes as literals, so changing a value below
    /// does not change what they send. FieldNames reflects over all of these int constants, public
    /// or internal, and lists each under its number.
    /// </summary>
    internal const int GarrivikNestedMessage = 40;
    internal const int LogonMessage = 42;
    internal const int NewOrderMessage = 73;
    internal const int CancelOrderMessage = 46;
    internal const int ReplaceOrderMessage = 47;
    internal const int BusinessRejectMessage = 49;
    internal const int SubscribeMessage = 71;
    /// <summary>
    /// Same value as TextMessage's code. FieldNames lists 51 as TEXT_MESSAGE because knownCodeNames
    /// has that number, not under this field's name.
    /// </summary>
    internal const int TextMessage22 = 51;
    internal const int NewsMessage = 52;
    internal const int NewsRequestMessage = 53;
    internal const int RefuseCancelOrder = 55;
    internal const int LogoutMessage = 56;
    internal const int PingMessage2 = 57;
    internal const int OrderConfirmMessage = 58;
    internal const int ReplaceOrderConfirmMessage = 59;
    internal const int CancelOrderConfirmMessage = 60;
    internal const int OrderExecuteConfirmMessage = 61;
    internal const int LockUserMessage = 62;
    internal const int LockInstrumentMessage = 63;
    internal const int ChangePasswordRequest = 64;
    internal const int RollbackPosition = 65;
    internal const int CheckUserMessage = 66;
    internal const int CheckUserResponse = 67;
    internal const int PropertyMessage = 68;
    internal const int ReportRequestMessage = 69;
    internal const int AccountOperationRequestMessage = 76;
    internal const int AccountOperationConfirmMessage = 77;
    /// <summary>
    /// 511 has no entry in knownCodeNames and the name lacks the CODE_ prefix, so FieldNames shows
    /// it as CloseAccountMessage.
    /// </summary>
    internal const int CloseAccountMessage = 511;
    internal const int Quote2Aggregated = 111;
    /// <summary>
    /// 4001 is missing from knownCodeNames, so FieldNames reports VerificationRequest; 4002 takes
    /// its name from the table.
    /// </summary>
    internal const int VerificationRequest = 4001;
    internal const int VerificationMessage = 4002;
    internal const int HelloMessage = 75;
    internal const int CheckUserPhonePassword = 79;
    internal const int Result = 80;
    internal const int RefuseReplaceOrder = 81;
    internal const int NewsSubscribeMessage = 89;
    internal const int NewsSubscribeResponse = 90;
    internal const int SoapRequest = 401;
    internal const int SoapResponse = 402;
    internal const int HistoryRequest = 403;
    internal const int HistoryResponse = 404;
    internal const int HistoryFileRequest = 405;
    internal const int HistoryFileResponse = 406;
    internal const int FileRequest = 407;
    internal const int FileResponse = 408;
    internal const int CheckMarginRequest = 410;
    internal const int CheckMarginResponse = 411;
    internal const int InstrumentListRequest = 418;
    internal const int InstrumentStrikesRequest = 420;
    internal const int InstrumentRequest = 422;
    internal const int InstrumentInfoRequest = 424;
    internal const int InstrumentInfoResponse = 425;
    internal const int InstrumentGroupListRequest = 426;
    internal const int InstrumentGroupListResponse = 427;
    internal const int InitDataRequest = 428;
    internal const int OptionsChainRequest = 429;
    /// <summary>
    /// Codes 436, 439, 442, 474 and 480 have no table entry, so FieldNames shows names such as
    /// Code436Message unchanged. The prefix check is case-sensitive, and "Code" does not match
    /// "CODE_".
    /// </summary>
    internal const int Code436Message = 436;
    internal const int CreateTradingSignalMessage = 93;
    internal const int TradingSignalsRequest = 94;
    internal const int SubscriptionStrategyRequest = 98;
    internal const int BrandingRulesRequest = 122;
    /// <summary>
    /// Public rather than internal; this makes no difference to FieldNames, which asks for both
    /// kinds.
    /// </summary>
    public const int ProductDocumentRequest = 126;
    public const int ProductSubscriptionManagementRequest = 128;
    public const int ProductSubscriptionHistoryRequest = 130;
    public const int ConsoleMessage = 550;
    internal const int WebConsoleMessage = 551;
    internal const int TradingUnlockMessage = 438;
    internal const int Code439Message = 439;
    /// <summary>
    /// 442 is the code that StatusRequestMessage sets.
    /// </summary>
    internal const int Code442Message = 442;
    internal const int ChangeTradingPasswordRequest = 440;
    internal const int InformationMessage = 450;
    public const int RefreshTokenRequest = 451;
    internal const int CreateAccountMessage = 458;
    internal const int AddingExtFieldsMessage = 459;
    /// <summary>
    /// 465 is the literal CreatePortfolioModelMessage sets. 466, 474 and 476 below match
    /// PortfolioModelRequest, PortfolioGroupsMessage and ModifyPortfolioModelRequest.
    /// </summary>
    internal const int CreatePortfolioModelMessage2 = 465;
    internal const int PortfolioModelRequestMessage = 466;
    public const int BrokerResponseMessage = 470;
    internal const int ReportGroupRequest = 472;
    internal const int Code474Message = 474;
    internal const int ModifyPortfolioModelRequestCode = 476;
    internal const int ExerciseRequestMessage = 478;
    internal const int PortfolioStatisticsRequest2 = 479;
    internal const int Code480Message = 480;
    public const int CreateAlertMessage = 484;
    public const int ReplaceAlertMessage = 485;
    public const int ControlAlertCommandMessage = 486;
    public const int GetSnapshotRequest = 489;
    public const int IpoRequestMessage = 495;
    public const int DividendRequestMessage = 497;
    public const int RecoveryPassword = 460;
    public const int ChangeRecoveryPassword = 461;
    public const int BmHistoryRequestMessage = 507;
    /// <summary>
    /// Filled once during type initialization, before any instance exists. Each FieldNames read
    /// consults it, and its names take precedence over reflected field names.
    /// </summary>
    private static Dictionary<int, string> knownCodeNames = TradeMessageBase.CreateKnownCodeNames();
    /// <summary>
    /// Process-wide counter read and advanced by AssignSequenceId; it starts at 0.
    /// </summary>
    private static long nextSequenceId;
    /// <summary>
    /// The FieldSet that every accessor and Serialize work on; the constructor assigns it.
    /// </summary>
    protected FieldSet fields;
    /// <summary>
    /// Shared id table taken from ProtocolFields.Instance; each accessor passes one of its ids to
    /// pick a field.
    /// </summary>
    protected ProtocolFields fieldIds;
    /// <summary>
    /// Starts at -1 and is separate from the SequenceId field that AssignSequenceId writes.
    /// </summary>
    public int SequenceNumber = -1;

    /// <summary>
    /// The field table under the name the broker messages use.
    /// </summary>
    protected ProtocolFields FieldTags
    {
      get
      {
        return this.fieldIds;
      }
    }

    /// <summary>
    /// Exposed so subclasses and handlers can append groups with AddGroup or read them with
    /// GetGroups.
    /// </summary>
    public FieldSet Fields
    {
      get
      {
        return this.fields;
      }
    }

    /// <summary>
    /// Builds a fresh dictionary on each read by reflecting over static int fields, so reads repeat
    /// the work and share no state. No exception escapes the getter.
    /// </summary>
    public static Dictionary<int, string> FieldNames
    {
      get
      {
        var result = new Dictionary<int, string>();
        try
        {
          // FlattenHierarchy adds the public and protected static fields inherited from base
          // classes. NonPublic brings in the internal constants and private statics declared here.
          var fields = typeof(TradeMessageBase).GetFields(BindingFlags.FlattenHierarchy | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
          // ClientContext is built only to ask GetCodes for the set of codes it knows; fields declared
          // on this class are included even when GetCodes does not list them.
          var context = new ClientContext(null);
          // Copied into a list; Contains then scans that list once for each int field.
          var knownCodes = new List<int>(context.GetCodes());
          foreach (var @field in fields)
          {
            // Only int fields count, so the long counter and the dictionary field are skipped.
            // SequenceNumber is an instance field and is not returned at all.
            if (@field.FieldType == typeof(int))
            {
              // GetValue(null) works because the fields are static; a const field returns its
              // compile-time value.
              int num = (int)@field.GetValue(null);
              // An inherited field passes only when ClientContext knows its value, while a field
              // declared here always passes.
              if (knownCodes.Contains(num) || @field.DeclaringType == typeof(TradeMessageBase))
              {
                // The FUNDAMENTAL_TYPE_ exclusion applies even when knownCodeNames has the number.
                if (!@field.Name.StartsWith("FUNDAMENTAL_TYPE_"))
                {
                  // Table names win, so 57 gives PING_MESSAGE and not PingMessage2. When two
                  // reflected fields share a value that is not in the table, the one reached later
                  // in reflection order overwrites the earlier one.
                  if (knownCodeNames.ContainsKey(num))
                  {
                    result[num] = knownCodeNames[num];
                  }
                  else
                  {
                    // Strips the prefixes: "CODE_SELVIFEN_" is 10 characters and "CODE_" is 5, so
                    // CODE_SELVIFEN_FOO becomes FOO. The order of the checks matters, because
                    // CODE_SELVIFEN_ also starts with CODE_.
                    if (@field.Name.StartsWith("CODE_SELVIFEN_"))
                      result[num] = @field.Name.Remove(0, 10);
                    else if (@field.Name.StartsWith("CODE_"))
                      result[num] = @field.Name.Remove(0, 5);
                    else
                      result[num] = @field.Name;
                  }
                }
              }
            }
          }
          // Normal exit with every code that passed the filters.
          return result;
        }
        catch
        {
        }
        // Reached only after an exception; it returns whatever entries were added before it,
        // possibly none.
        return result;
      }
    }

    /// <summary>
    /// Fixed display names for codes. Several entries keep their CODE_ or CODE_SELVIFEN_ prefix,
    /// because the prefix stripping applies only to reflected field names. Duplicate keys would
    /// throw while the type is initializing.
    /// </summary>
    private static Dictionary<int, string> CreateKnownCodeNames()
    {
      // Entries only supply names. FieldNames adds a code to its result only when a reflected
      // field holds that value, so a number listed here alone, such as 1, never appears there.
      return new Dictionary<int, string>() {
        {
          1,
          "QUOTE"
        },
        {
          102,
          "QUOTE2"
        },
        {
          103,
          "QUOTE3"
        },
        {
          31,
          "INSTRUMENT_TYPE"
        },
        {
          2,
          "INSTRUMENT"
        },
        {
          113,
          "INSTRUMENT_PRICES"
        },
        {
          3,
          "XML"
        },
        {
          27,
          "OPENORDER"
        },
        {
          17,
          "OPENPOSITION"
        },
        {
          18,
          "CLOSEPOSITION"
        },
        {
          14,
          "ACCOUNTSTATUS"
        },
        {
          78,
          "ACCOUNT_OPERATION_REQUEST_INFO_MESSAGE"
        },
        {
          105,
          "ROUTE"
        },
        {
          41,
          "USER_GROUP"
        },
        {
          50,
          "TRADE"
        },
        {
          13,
          "MARGINCALL"
        },
        {
          409,
          "COMMISSION_PLAN_MESSAGE"
        },
        {
          413,
          "SPREAD_PLAN_MESSAGE"
        },
        {
          45,
          "FUNDAMENTAL_MARKET_MESSAGE"
        },
        {
          84,
          "SUBSCRIBE_RESPONCE_MESSAGE"
        },
        {
          85,
          "SESSION_MESSAGE"
        },
        {
          86,
          "OVERNIGHT_MARGIN_NOTIFICATION"
        },
        {
          87,
          "CROSSRATE_MESSAGE"
        },
        {
          415,
          "CROSSRATES_PLAN_MESSAGE"
        },
        {
          416,
          "MAM_GROUP_MESSAGE"
        },
        {
          417,
          "RISK_PLAN_MESSAGE"
        },
        {
          477,
          "CUSTODIAL_PLAN_MESSAGE"
        },
        {
          414,
          "ASSET_TYPE_MESSAGE"
        },
        {
          419,
          "INSTRUMENT_LIST_RESPONSE"
        },
        {
          421,
          "INSTRUMENT_STRIKES_RESPONSE"
        },
        {
          423,
          "INTERESTS_ON_BALANCE_PLAN_MESSAGE"
        },
        {
          88,
          "ACCOUNOPERATION_MESSAGE"
        },
        {
          114,
          "INSTRUMENT_DAY_BAR"
        },
        {
          430,
          "SWAP_PLAN"
        },
        {
          431,
          "CHARGING_PLAN"
        },
        {
          91,
          "SOURCE_LIST"
        },
        {
          463,
          "PORTFOLIO_SYSTEM_MESSAGE"
        },
        {
          464,
          "PORTFOLIO_INVESTOR_MESSAGE"
        },
        {
          467,
          "PORTFOLIO_MODEL_MESSAGE"
        },
        {
          468,
          "CODE_SELVIFEN_CANCEL_PORTFOLIO_MODEL_MESSAGE"
        },
        {
          469,
          "CODE_SELVIFEN_PORTFOLIO_MODEL_SUBSCRIBE_MESSAGE"
        },
        {
          471,
          "BROKER_MESSAGE_RESPONSE_CASE_RESPONSE"
        },
        {
          473,
          "CODE_REPORT_GROUP_RESPONSE"
        },
        {
          475,
          "PORTFOLIO_GENERATED_ORDERS_RESPONSE"
        },
        {
          481,
          "PORTFOLIO_REALTIME_STATISTICS"
        },
        {
          482,
          "CODE_SELVIFEN_METADATA_CONTROL_MESSAGE"
        },
        {
          40,
          "PFSNESTED_MESSAGE"
        },
        {
          72,
          "XML_MESSAGE"
        },
        {
          42,
          "LOGON_MESSAGE"
        },
        {
          73,
          "NEW_ORDER_MESSAGE"
        },
        {
          46,
          "CANCEL_ORDER_MESSAGE"
        },
        {
          47,
          "REPLACE_ORDER_MESSAGE"
        },
        {
          49,
          "BUSINESS_REJECT_MESSAGE"
        },
        {
          71,
          "SUBSCRIBE_MESSAGE"
        },
        {
          51,
          "TEXT_MESSAGE"
        },
        {
          52,
          "NEWS_MESSAGE"
        },
        {
          53,
          "NEWS_REQUEST_MESSAGE"
        },
        {
          55,
          "REFUSE_CANCEL_ORDER"
        },
        {
          56,
          "LOGOUT_MESSAGE"
        },
        {
          57,
          "PING_MESSAGE"
        },
        {
          58,
          "ORDER_CONFIRM_MESSAGE"
        },
        {
          59,
          "REPLACE_ORDER_CONFIRM_MESSAGE"
        },
        {
          60,
          "CANCEL_ORDER_CONFIRM_MESSAGE"
        },
        {
          61,
          "ORDER_EXECUTE_CONFIRM_MESSAGE"
        },
        {
          62,
          "LOCK_USER_MESSAGE"
        },
        {
          63,
          "LOCK_INSTRUMENT_MESSAGE"
        },
        {
          64,
          "CHANGE_PASSWORD_REQUEST"
        },
        {
          65,
          "ROLLBACK_POSITION"
        },
        {
          66,
          "CHECK_USER_MESSAGE"
        },
        {
          67,
          "CHECK_USER_RESPONSE"
        },
        {
          68,
          "PROPERTY_MESSAGE"
        },
        {
          69,
          "REPORT_REQUEST_MESSAGE"
        },
        {
          76,
          "ACCOUNT_OPERATION_REQUEST_MESSAGE"
        },
        {
          77,
          "ACCOUNT_OPERATION_CONFIRM_MESSAGE"
        },
        {
          111,
          "QUOTE2_AGGREGATED"
        },
        {
          4002,
          "VERIFICATION_MESSAGE"
        },
        {
          75,
          "HELLO_MESSAGE"
        },
        {
          79,
          "CHECK_USER_PHONE_PASSWORD"
        },
        {
          80,
          "RESULT"
        },
        {
          81,
          "REFUSE_REPLACE_ORDER"
        },
        {
          89,
          "NEWS_SUBSCRIBE_MESSAGE"
        },
        {
          90,
          "NEWS_SUBSCRIBE_RESPONCE"
        },
        {
          401,
          "SOAP_REQ"
        },
        {
          402,
          "SOAP_RESP"
        },
        {
          403,
          "HISTORY_REQ"
        },
        {
          404,
          "HISTORY_RESP"
        },
        {
          405,
          "HISTORY_FILE_REQ"
        },
        {
          406,
          "HISTORY_FILE_RESP"
        },
        {
          407,
          "FILE_REQ"
        },
        {
          408,
          "FILE_RESP"
        },
        {
          410,
          "CHECK_MARGIN_REQUEST"
        },
        {
          411,
          "CHECK_MARGIN_RESP"
        },
        {
          418,
          "INSTRUMENT_LIST_REQUEST"
        },
        {
          420,
          "INSTRUMENT_STRIKES_REQUEST"
        },
        {
          422,
          "INSTRUMENT_REQUEST"
        },
        {
          424,
          "INSTRUMENT_INFO_REQUEST"
        },
        {
          425,
          "INSTRUMENT_INFO_RESPONCE"
        },
        {
          426,
          "INSTRUMENT_GROUP_LIST_REQUEST"
        },
        {
          427,
          "INSTRUMENT_GROUP_LIST_RESPONSE"
        },
        {
          428,
          "INIT_DATA_REQUEST"
        },
        {
          429,
          "OPTIONS_CHAIN_REQUEST"
        },
        {
          550,
          "CONSOLE_MESSAGE"
        },
        {
          551,
          "WEB_CONSOLE_MESSAGE"
        },
        {
          433,
          "SUBSCRIBE_FOR_CROSSES_MESSAGE"
        },
        {
          98,
          "SUBSCRIPTION_STRATEGY_REQUEST_MESSAGE"
        },
        {
          440,
          "CODE_SELVIFEN_CHANGE_TRADING_PASSWORD_REQUEST"
        },
        {
          94,
          "TRADING_SIGNALS_REQ_MESSAGE"
        },
        {
          446,
          "OMNIBUS_ACCOUNT_MESSAGE"
        },
        {
          449,
          "CB_RATE_INFORMATION_RESPONSE"
        },
        {
          448,
          "CB_RATE_INFORMATION_REQUEST"
        },
        {
          121,
          "CODE_SELVIFEN_MODIFY_POSITION"
        },
        {
          454,
          "CODE_SELVIFEN_ALGORITHMS_AVAILABLE_MESSAGE"
        },
        {
          453,
          "CODE_SELVIFEN_ALGORITHM_SUBSCRIBE_MESSAGE"
        },
        {
          455,
          "CODE_SELVIFEN_ALGORITHM_GAINERS_LOSERS_MESSAGE"
        },
        {
          451,
          "CODE_SELVIFEN_REFRESH_TOKEN"
        },
        {
          456,
          "CODE_SELVIFEN_ALGORITHM_HIGH_LOW_MESSAGE"
        },
        {
          505,
          "CODE_SELVIFEN_ALGORITHM_HISTORICAL_GAINER_LOSER_TOPS_MESSAGE"
        },
        {
          510,
          "CODE_SELVIFEN_ALGORITHM_HEATMAP_MESSAGE"
        },
        {
          438,
          "CODE_TRADING_UNLOCK_MESSAGE"
        },
        {
          93,
          "CODE_SELVIFEN_CREATE_TRADING_SIGNAL_MESSAGE"
        },
        {
          450,
          "CODE_INFORMATION_MESSAGE"
        },
        {
          458,
          "CODE_CREATE_ACCOUNT"
        },
        {
          459,
          "CODE_ADDING_EXT_FIELDS"
        },
        {
          122,
          "BRANDING_RULES_REQ"
        },
        {
          470,
          "BROKER_RESPONCE_MESSAGE"
        },
        {
          472,
          "CODE_REPORT_GROUP_REQUEST"
        },
        {
          465,
          "CODE_SELVIFEN_CREATE_PORTFOLIO_MODEL_MESSAGE"
        },
        {
          466,
          "CODE_SELVIFEN_PORTFOLIO_MODEL_REQUEST_MESSAGE"
        },
        {
          478,
          "CODE_SELVIFEN_EXERCISE_REQUEST_MESSAGE"
        },
        {
          476,
          "CODE_SELVIFEN_MODIFY_PORTFOLIO_MODEL_REQUEST"
        },
        {
          479,
          "CODE_SELVIFEN_PORTFOLIO_STATISTICS_REQUEST"
        },
        {
          483,
          "CODE_SELVIFEN_ALERT_MESSAGE"
        },
        {
          484,
          "CODE_SELVIFEN_CREATE_ALERT_MESAGE"
        },
        {
          485,
          "CODE_SELVIFEN_REPLACE_ALERT_MESSAGE"
        },
        {
          486,
          "CODE_SELVIFEN_CONTROL_ALERT_COMMAND_MESSAGE"
        },
        {
          124,
          "CODE_SELVIFEN_TRADE_SESSION_SWITCH"
        },
        {
          489,
          "CODE_GET_SNAPSHOT_REQUEST"
        },
        {
          490,
          "CODE_GET_SNAPSHOT_RESPONSE"
        },
        {
          125,
          "CODE_SELVIFEN_PRODUCT_MESSAGE"
        },
        {
          126,
          "CODE_SELVIFEN_PRODUCT_DOCUMENT_REQ"
        },
        {
          127,
          "CODE_SELVIFEN_PRODUCT_DOCUMENT_RESP"
        },
        {
          128,
          "CODE_SELVIFEN_PRODUCT_SUBSCRIPTION_MANAGEMENT_REQ"
        },
        {
          129,
          "CODE_SELVIFEN_PRODUCT_SUBSCRIPTION_MANAGEMENT_RESP"
        },
        {
          130,
          "CODE_SELVIFEN_PRODUCT_SUBSCRIPTION_HISTORY_REQ"
        },
        {
          492,
          "CODE_SELVIFEN_EXTERNAL_LINK_MESSAGE"
        },
        {
          493,
          "CODE_SELVIFEN_EXTERNAL_LINK_REMOVE_MESSAGE"
        },
        {
          460,
          "CODE_SELVIFEN_RECOVERY_PASSWORD"
        },
        {
          461,
          "CODE_SELVIFEN_CHANGE_RECOVERY_PASSWORD"
        },
        {
          494,
          "CODE_SELVIFEN_CUSTOM_LIST_MESSAGE"
        },
        {
          495,
          "CODE_SELVIFEN_IPO_REQUEST_MESSAGE"
        },
        {
          497,
          "CODE_SELVIFEN_DIVIDEND_REQUEST_MESSAGE"
        },
        {
          507,
          "CODE_SELVIFEN_BM_HISTORY_REQUEST_MESSAGE"
        }
      };
    }

    /// <summary>
    /// Starts from an empty FieldSet and still takes a sequence id.
    /// </summary>
    public TradeMessageBase()
      : this(new FieldSet())
    {
    }

    /// <summary>
    /// Sets fieldIds before AssignSequenceId, which needs the SequenceId id. Code is not set here;
    /// each subclass sets it after this constructor runs.
    /// </summary>
    public TradeMessageBase(FieldSet fieldSet)
    {
      this.fieldIds = ProtocolFields.Instance;
      this.fields = fieldSet;
      this.AssignSequenceId();
    }

    /// <summary>
    /// The setter keeps the base code and the MsgType field in step, so the serialized fields carry
    /// the code.
    /// </summary>
    public override int Code
    {
      get
      {
        return base.Code;
      }
      set
      {
        base.Code = value;
        // Stored as a short; every code declared here, up to 4002, fits in that range.
        this.fields.SetValue(this.fieldIds.MsgType, (short) value);
      }
    }

    /// <summary>
    /// Returns the SequenceId stamped at construction, not the RequestId field.
    /// </summary>
    public long ReadRequestId()
    {
      return this.fields.GetLong(this.fieldIds.SequenceId);
    }

    private void AssignSequenceId()
    {
      FieldSet fieldSet = this.fields;
      int sequenceField = this.fieldIds.SequenceId;
      // Each instance takes the current counter value and then advances it by one, so the first
      // message built in the process gets 0 and the second gets 1.
      long current = TradeMessageBase.nextSequenceId;
      TradeMessageBase.nextSequenceId = current + 1L;
      fieldSet.SetLong(sequenceField, current);
    }

    /// <summary>
    /// Copies SequenceId into RequestId as an int and returns the long; calling it again writes the
    /// same value.
    /// </summary>
    public long AssignRequestId()
    {
      long num = this.ReadRequestId();
      // Narrowed to int for the RequestId field; the returned value stays a long.
      this.SetField(this.fieldIds.RequestId, (int) num);
      return num;
    }

    public object GetField(int field)
    {
      // Returns the raw stored object, which callers cast; a hard cast to the wrong type throws at
      // the caller.
      return this.fields.GetValue(field);
    }

    public void SetField(int field, object value)
    {
      this.fields.SetValue(field, value);
    }

    /// <summary>
    /// Protected; lets getters such as MetadataFlag tell an absent field from a stored value.
    /// </summary>
    protected bool HasField(int field)
    {
      return this.fields.HasField(field);
    }

    /// <summary>
    /// Returns a 4-byte length followed by the field bytes; the length counts only the body.
    /// </summary>
    public virtual byte[] Serialize()
    {
      BinaryBuffer buffer = new BinaryBuffer();
      this.fields.Write(buffer, int.MaxValue);
      int length = buffer.Length;
      // The four extra bytes at the front hold the length.
      byte[] destinationArray = new byte[length + 4];
      byte[] bytes = BitConverter.GetBytes(length);
      // Reverses BitConverter's byte order. On a little-endian host this puts the most significant
      // byte first, so a 300-byte body gives the prefix 00 00 01 2C.
      for (int index = 0; index < 4; ++index)
        destinationArray[3 - index] = bytes[index];
      // Copies the body into the array starting right after the 4-byte prefix.
      buffer.ReadBytes(length, destinationArray, 4);
      return destinationArray;
    }

    /// <summary>
    /// No constructor here calls this, so a subclass that needs these two fields must call it
    /// itself.
    /// </summary>
    protected void SetDefaults()
    {
      this.SetField(this.fieldIds.MaxSelvifenFieldIndex, this.fieldIds.LastFieldIndex);
      this.SetField(this.fieldIds.ProtocolId, "1.11");
    }
  }
}
