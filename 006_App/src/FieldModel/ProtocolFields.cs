/*
 * Maps numeric protocol field tags to factories that build empty typed field objects, and maps
 * tags, server response codes and event codes to readable names for logs. One shared instance
 * holds the tag numbers as public int fields and a list of factory delegates indexed by tag, and
 * CreateField looks a tag up in that list. Static initialization first builds that instance and
 * the tag-name dictionary. The static constructor then uses reflection to give number-only names
 * to unnamed tags and to fill the response-code and event-name tables. GetFieldName,
 * GetResponseCodeName and GetTableFieldName fall back to the bare number when a code has no name.
 */
using System;
using System.Collections.Generic;

namespace FieldModel {

/// <summary>
/// In normal use there is one object: the constructor is protected and the static Instance getter
/// hands out the shared one. Each tag is a public, writable int field. The factory table is built
/// in the constructor from the values these fields hold at that moment. Changing a field later does
/// not move its factory, and does not move its name entry in fieldNames either.
/// </summary>
internal class ProtocolFields {
   /// <summary>
   /// A const is copied into each assembly that reads it when that assembly is compiled, so other
   /// assemblies see a new value only after they are rebuilt. Because it is static and a string,
   /// the static constructor's scan of public instance int fields never sees it.
   /// </summary>
   public const string ProtocolVersion = "1.11";

   /// <summary>
   /// Returns the shared instance and builds it on first use. The static initializer of fieldNames
   /// calls this getter through CreateFieldNames. So the first outside touch of ProtocolFields
   /// already runs the construction and the trim below during type initialization. Every later call
   /// just returns the stored object.
   /// </summary>
   public static ProtocolFields Instance {
      get { 
         // The object is built and trimmed only while instance is still null. Once the field is
         // set, later calls skip this block, so the trim runs once for the shared object.
         if (instance==null) {
            // The field is assigned before the trim so that CreateFieldNames and the static
            // constructor can read instance directly. If the constructor throws, instance stays
            // null. The exception is not caught here because it happens outside the try below.
            instance = new ProtocolFields(); 
            try {
               // This block trims the trailing empty slots of the factory list. The constructor
               // allocates 900 slots and fills only those whose index is an assigned tag, so every
               // slot past the highest assigned tag is null.
               var list = instance.fieldFactories;
               // With the 900-slot list, last starts at 899. On an empty list it would start at
               // -1, and the first read below would throw.
               int last = list.Count - 1;
               // The loop walks back from the end to the last slot that holds a factory. With the
               // current table the highest assigned tag is FieldInstrumentListId, 869. So last
               // goes from 899 down to 869 after skipping 30 null slots. Null slots below last, if
               // any, are kept, and CreateField returns null for them.
               while (list[last]==null)
                  --last;
               // cnt counts the slots past last: 900 - 869 - 1 = 30 here. It is zero when the
               // final slot is filled, and then RemoveRange is skipped.
               int cnt = list.Count - last - 1;
               if (cnt>0)
                  list.RemoveRange(last+1,cnt);
               // LastFieldIndex then reports the highest tag that has a factory, 869 now. After
               // RemoveRange, fieldFactories.Count is last + 1, which is 870. CreateField checks
               // its bounds against that count.
               instance.lastIndex = last;
            } catch (Exception) {
               // This catch is reached when an index goes out of range. One case is a list where
               // every slot is null: last runs down to -1 and list[-1] throws
               // ArgumentOutOfRangeException. Then LastFieldIndex reports Int32.MaxValue and the
               // list keeps its full, untrimmed length.
               instance.lastIndex = Int32.MaxValue;
            }
         }
         return instance;
      }
   }

   /// <summary>
   /// This is the shape of every entry in fieldFactories: it takes the tag as a short and returns a
   /// new FieldBase subclass instance. CreateField casts its int tag to short before the call. The
   /// cast keeps the value because the list never holds more than 900 entries.
   /// </summary>
   protected delegate FieldBase FieldFactory(short id);

   /// <summary>
   /// This field has no initializer, so its value is 0. That puts the Int16Field factory in slot 0
   /// of fieldFactories and "MSG_TYPE" under key 0 of fieldNames.
   /// </summary>
   public int MsgType;
   /// <summary>
   /// From here on, each public int field is one protocol tag, and its value is used three ways. It
   /// is an index into fieldFactories in the constructor. It is a key in the fieldNames dictionary.
   /// It is also a value found by the reflection scan in the static constructor. So a new tag needs
   /// a value below 900, a factory assignment and a name entry whose key is not already used.
   /// </summary>
   public int XmlRequest = 1; // Request as XML
   public int GarrivikMessage = 2; // GARRIVIK Message
   public int Login = 3; // Login
   public int Password = 4; // Password
   public int SessionId = 5; // SessionId
   public int Id = 6; // Id
   public int Amount = 7; // Amount
   public int AmountLong = 8; // Amount_Long
   public int Balance = 9; // Balance
   public int CloseOrderId = 10; // CloseOrder_ID
   public int OpenOrderId = 11; // OpenOrder_ID
   public int Date = 12; // Date
   public int Price = 13; // Price
   public int Number = 14; // Number
   public int BoundToOrderId = 15; // BoundToOrderId
   /// <summary>
   /// This is an ordinary tag. The constructor gives 16 the ByteField factory, and fieldNames names
   /// it "NONE", so GetFieldName(16) returns "NONE[16]".
   /// </summary>
   public int None = 16; // None
   public int Comment = 17; // Comment
   public int OrderId = 18; // OrderId
   public int RequestId = 19; // RequestId
   public int LotSize = 20; // LotSize
   public int PointSize = 21; // PointSize
   public int Name = 22; // Name
   public int NameExp1 = 23; // NameExp1
   public int NameExp2 = 24; // NameExp2
   public int InstrumentId = 25; // InstrumentId
   public int FieldInstrumentTypeId = 26; // Field_InstrumentType_ID
   public int TradeMode = 27; // TradeMode
   public int Description = 28; // Description
   public int BarsType = 29; // BarsType
   public int NumberOfShares = 30; // NumberOfShares
   public int BeginDayDate = 31; // BeginDayDate
   public int EndDayDate = 32; // EndDayDate
   public int RouteList = 33; // RouteList 
   public int TradeRouteList = 34; // TradeRouteList
   public int MarginType = 35; // MarginType
   public int BaseLeverageNeg = 36; // BaseLeverageNeg
   public int BaseLeveragePos = 37; // BaseLeveragePos
   public int CounterLeverageNeg = 38; // CounterLeverageNeg
   public int CounterLeveragePos = 39; // CounterLeveragePos
   public int HoldMarginSize = 40; // HoldMarginSize
   public int HoldMarginSize10 = 41; // HoldMarginSize10
   public int HoldMarginSize25 = 42; // HoldMarginSize25
   public int HoldMarginSize50 = 43; // HoldMarginSize50
   public int InitMarginSize = 44; // InitMarginSize
   public int InitMarginSize10 = 45; // InitMarginSize10
   public int InitMarginSize25 = 46; // InitMarginSize25
   public int InitMarginSize50 = 47; // InitMarginSize50
   public int IsUseLeverage = 48; // IsUseLeverage
   public int MarginCoef = 49; // MarginCoef
   public int SwapBuy = 50; // SwapBuy
   public int SwapSell = 51; // SwapSell
   public int SwapMeasure = 52; // SwapMeasure
   /// <summary>
   /// Tag 53 gets the ByteField factory, like most of the small enumerated values in this table,
   /// such as TradeMode (27) and OrderType (75).
   /// </summary>
   public int Type = 53; // Type
   public int BaseInstrumentId = 54; // BaseInstrumentId
   public int FormulaType = 55; // FormulaType
   public int StrikeIncrement = 56; // Strike_Increment
   public int StrikeNumbe = 57; // Strike_Numbe
   public int FirstBaseStrikePrice = 58; // FirstBaseStrikePrice
   public int StartTime = 59; // StartTime
   public int ExpirationPeriodNum = 60; // ExpirationPeriodNum
   public int ExpirationPeriodDuration = 61; // ExpirationPeriodDuration
   public int ExpDates = 62; // ExpDates
   public int StrikePrices = 63; // StrikePrices
   public int MarginMode = 64; // MarginMode
   public int SpreadMode = 65; // SpreadMode
   public int SpreadMeasure = 66; // SpreadMeasure
   public int Spread = 67; // Spread
   public int BidShift = 68; // BidShift
   public int AskShift = 69; // AskShift
   public int IsHedgedMarginSize = 70; // IsHedgedMarginSize
   public int BeginPreSesDate = 71; // BeginPreSesDate
   public int EndPostSesDate = 72; // EndPostSesDate
   public int IsOptions = 73; // IsOptions
   /// <summary>
   /// Tag 74 is the one tag mapped to asGroup, so CreateField(74) builds a GroupField. Its value is
   /// also the tag that CreateConstantField gives every MessageField it builds. Renumbering Group
   /// therefore also changes the fields created for LongGroup.
   /// </summary>
   public int Group = 74; // Group
   public int OrderType = 75; // OrderType
   public int OperationType = 76; // OperationType
   public int IsUnfixedList = 77; // IsUnfixedList
   public int IsByBroker = 78; // IsByBroker
   public int Validity = 79; // Validity
   public int ExpDay = 80; // ExpDay
   public int ExpMonth = 81; // ExpMonth
   public int ExpYear = 82; // ExpYear
   public int StrikePrice = 83; // StrikePpice
   public int OptionType = 84; // OptionType
   public int RouteId = 85; // RouteId
   public int SlPrice = 86; // SLPrice
   public int TpPrice = 87; // TPPrice
   public int TrOffset = 88; // TRoffset
   public int AccountId = 89; // AccountId
   public int UserId = 90; // UserId
   public int ClientOrderId = 91; // ClientOrderId
   public int SequenceId = 92; // SequanceId
   public int OrderActionType = 93; // OrderActionType
   public int ProtocolId = 94; // ProtocolId
   public int VerificationPassword = 95; // VerificationPassword
   public int DateOfBuild = 96; // DateOfBuild
   public int ConnectionMode = 97; // ConnectionMode
   public int ClientType = 98; // ClientType
   public int Firstname = 99; // FirstName
   public int Lastname = 100; // LastName
   public int Middlename = 101; // MiddleName
   public int StreetAddress = 102; // StreetAddress
   public int City = 103; // City
   public int Country = 104; // Country
   public int Zip = 105; // Zip
   public int State = 106; // State
   public int Accounts = 107; // Accounts
   public int NeedVerificationPwd = 108; // NeedVerificationPwd
   public int PwdExpired = 109; // PwdExpired
   public int TimeZoneOffset = 110; // TimeZoneOffset
   public int SubscriptionType = 111; // SubscriptionType
   public int SubscriptionAction = 112; // SubscriptionAction
   public int SenderId = 113; // SenderId 
   public int TargetId = 114; // TargetId
   public int Text = 115; // Text
   public int Theme = 116; // Theme
   public int Source = 117; // Source
   public int LineNumber = 118; // LineNumber
   public int NewsId = 119; // NewsId     
   public int Symbol = 120; // Symbol
   public int Priority = 121; // Priority

   /// <summary>
   /// These three search flags and LightSubs (125) below all map to asBool. So CreateField returns
   /// a BoolField for each tag from 122 to 125.
   /// </summary>
   public int IsUppercaseSearch = 122; // Is_Uppercase_Search
   public int IsContentSearch = 123; // Is_Content_Search
   public int IsEventSearch = 124; // Is_Event_Search

   public int LightSubs = 125; // LightSubs

   /// <summary>
   /// The text GetFieldName prints comes from the fieldNames dictionary, not from these trailing
   /// comments. For example, Swap (138) prints as "SWAP[138]" and Range (153) as "RANGE[153]".
   /// </summary>
   public int PositionId = 126; // POSITION_ID
   public int CreatedAt = 127; // CREATED_AT
   public int ActiveFlag = 128; // ACTIVE_FLAG
   public int FilledAmount = 129; // FILLED_AMOUNT
   public int AverageFilledPrice = 130; // AVERAGE_FILLED_PRICE
   public int OrderGroupId = 131; // ORDER_GROUP_ID
   public int MasterId = 132; // MASTER_ID
   public int StopPrice = 133; // STOP_PRICE
   public int ReferenceId = 134; // REFFERANCE_ID
   public int OrderStatus = 135; // ORDER_STATUS
   public int OpenPrice = 136; // OPEN_PRICE
   public int ClosePrice = 137; // CLOSE_PRICE
   public int Swap = 138; // SWAP_TAG
   public int SlOrderId = 139; // SL_ORDER_ID
   public int TpOrderId = 140; // TP_ORDER_ID
   public int CloseTime = 141; // CLOSE_TIME
   public int Commision = 142; // COMMISION
   public int IsTrailing = 143; // IS_TRAILING
   public int LastOrderId = 144; // LAST_ORDER_ID
   public int TradeId = 145; // TRADE_ID
   public int Pnl = 146; // PNL
   public int ExtId = 147; // EXT_ID
   public int CreatorName = 148; // CREATOR_NAME
   public int ExternalPrice = 149; // EXTERNAL_PRICE
   public int IsBuy = 150; // IS_BUY
   public int Exchange = 151; // EXCHANGE
   public int IsOpen = 152; // IS_OPEN
   public int Range = 153; // RANGE_MONTH

   /// <summary>
   /// XmlBody (154) and ServerIds (155) both get the StringField factory.
   /// </summary>
   public int XmlBody = 154; // XML_BODY
   public int ServerIds = 155; // SERVER_IDS

   /// <summary>
   /// Holidays gets the StringField factory. AllowDay through AllowTrailingStop (157 to 166), which
   /// follow it, all get BoolField.
   /// </summary>
   public int Holidays = 156; // Trade session field elements
   public int AllowDay = 157;
   public int AllowGtc = 158;
   public int AllowGtd = 159;
   public int AllowIoc = 160;
   public int AllowMarket = 161;
   public int AllowMoc = 162;
   public int AllowStop = 163;
   public int AllowLimit = 164;
   public int AllowStopToLimit = 165;
   public int AllowTrailingStop = 166;
   /// <summary>
   /// Unlike the Allow flags around it, tag 167 gets the ByteField factory, so it holds a small
   /// value rather than a flag.
   /// </summary>
   public int AllowTradeStatus = 167; // ALLOW_TRADE_STATUS
   public int CommisionPlanId = 168; // COMMISION_PLAN_ID
   public int AllowMoo = 169; // ALLOW_MOO
   public int IsMarginCall = 170; // IS_MARGINCALL
   public int UnsecureDeviceAccepted = 171; // UNSECURE_DEVICE_ACCEPTED

   /// <summary>
   /// GroupId (172) is a separate tag from Group (74). It gets the IntField factory, while Group
   /// gets GroupField.
   /// </summary>
   public int GroupId = 172;  // GROUP_ID
   public int Levrage = 173;  // Levrage
   public int Currency = 174;  // Currency
   public int CrossType = 175;  // CROSS_TYPE
   public int CrossInstrumentId = 176;  // CROSS_INSTRUMENT_ID

   public int BlockedSum = 177;  // BLOCKED_SUM
   public int MinChange = 178;  // MIN_CHANGE
   public int TradingLevel = 179;  // TRADING_LEVEL
   public int WarningLevel = 180;  // WARNING_LEVEL
   public int MarginLevel = 181;  // MARGIN_LEVEL

   public int BrokerId = 182;  // Broker Id
   public int BeginBalance = 183;  // BeginBalance
   public int LockedForOrders = 184;  // LOCKED_FOR_ORDERS

   public int Comunity = 185;  //Comunity
   public int SubscribePlanId = 186;  //Subscribe plan id

   /// <summary>
   /// In the quote block 187 to 196, Bid, Ask, Open, High, Low, PreClose, LastPrice and VolumeTotal
   /// get DoubleField, while BidSize and AskSize get IntField.
   /// </summary>
   public int Bid = 187;  // FIELD_BID
   public int Ask = 188;  // FIELD_ASK
   public int BidSize = 189;  // FIELD_BID_SIZE
   public int AskSize = 190;  // FIELD_ASK_SIZE
   public int Open = 191;  // FIELD_OPEN
   public int High = 192;  // FIELD_HIGH
   public int Low = 193;  // FIELD_LOW
   public int PreClose = 194;  // FIELD_PRE_CLOSE
   public int LastPrice = 195;  // FIELD_LAST_PRICE
   public int VolumeTotal = 196;  // FIELD_VOLUME
   /// <summary>
   /// BidId, AskId and QuoteId (197 to 199) get the StringField factory, not a numeric one.
   /// </summary>
   public int BidId = 197;  // FIELD_BID_ID
   public int AskId = 198;  // FIELD_ASK_ID
   public int QuoteId = 199;  // QUOTE_ID
   /// <summary>
   /// The alias Level below also holds 200, so both names refer to the same ByteField-producing
   /// slot.
   /// </summary>
   public int Side = 200;  // SIDE
   public int Size = 201;  // SIZE
   public int DayTradeVolume = 202;  // DAY_TRADE_VOLUME
   public int OnBehalfUserId = 203;  // ON_BEHALF_USER_ID
   public int SuperId = 204;  // SUPER_ID
   public int SortId = 205;  // SORT_ID

   public int IsOpenPriceInMargin = 206; // IsOpenPriceInMargin
   public int IsMaster = 207; // IsMaster
   public int LastSize = 208; // LAST_SIZE
   public int CrossPrice = 209; // CROSS_PRICE
   public int IsClosed = 210; // IS_CLOSED
   public int Underlier = 211; // UNDERLIER
   public int OrderRefId = 212; // ORDER_REF_ID
   /// <summary>
   /// Timestamp (213) maps to asDate, which builds a DateTimeField.
   /// </summary>
   public int Timestamp = 213; // TIMESTAMP
   public int TextMessageType = 214; // TEXT_MESSGE_TYPE
   public int BrokerIds = 215; // BROCKER_IDS
   public int IsLock = 216; // IS_LOCK
   public int NewsCategory = 217; // NEWS_CATEGORY
   public int NewPassword = 218; // NEWPASSWORD
   public int Mode = 219; // MODE
   public int IsMd5 = 220; // IS_MD5
   public int Accs = 221; // ACCS
   public int InstrumentList = 222; // INSTRUMENT_LIST
   public int RulesList = 223; // RULES_LIST
   public int Reports = 224; // REPORTS
   public int IsPwdExpired = 225; // IS_PWD_EXPIRED
   public int Phone = 226; // PHONE
   public int PhonePwd = 227; // PHONE_PWD
   public int Email = 228; // EMAIL
   public int IsBlocked = 229; // IS_BLOCKED
   public int Value = 230; // VALUE
   public int Key = 231; // KEY
   public int Template = 232; // TEMPLATE
   public int DerivativePositionId = 233; // DERIVATIVE_POSITION_ID
   public int IsDepsit = 234; // IS_DEPSIT
   public int PageNum = 235; // PAGE_NUM
   public int MaxRow = 236; // MAX_ROW
   public int TableName = 237; // TABLE_NAME
   public int BrandingKey = 238; // BRANDING_KEY
   /// <summary>
   /// Tag 239 is the one tag mapped to asShortBytes, which builds a ShortLengthBytesField.
   /// </summary>
   public int Signature = 239; // SIGNATURE
   public int AccState = 240; // ACC_STATE
   public int TodayFees = 241; // TODAY_FEES
   public int MinimalLot = 242; // MINIMAL_LOT 
   public int LotStep = 243; // LOT_STEP
   /// <summary>
   /// Tag 244 is the one tag mapped to asBlob, which builds a BlobField.
   /// </summary>
   public int PublicKey = 244; // PUBLIC_KEY
   public int ExpireAt = 245; // EXPIRE_AT
   public int FieldModifiedAmount = 246; // FIELD_MODIFIED_AMOUNT 
   public int AllowFok = 247; // ALLOW_FOK 
   /// <summary>
   /// This is an ordinary tag with the IntField factory. The highest tag that has a factory is
   /// tracked by LastFieldIndex, not by this value.
   /// </summary>
   public int MaxSelvifenFieldIndex = 248; // MAX_SELVIFEN_FIELD_INDEX 
   public int TypeModification = 249; // TYPE_MODIFICATION 
   public int AmountModification = 250; // AMOUNT_MODIFICATION 
   public int TifModification = 251; // TIF_MODIFICATION 
   public int PriceModification = 252; // PRICE_MODIFICATION 
   public int OperaionTypeModification = 253; // OPERAIONTYPE_MODIFICATION 
   public int ExpirationDateModification = 254; // EXPIRATION_DATE_MODIFICATION 
   public int TifsForOrderTypes = 255; // TIFS_FOR_ORDERTYPES    
   public int ClearingSpan = 256; // CLEARING_SPAN
   public int InvestmentSpan = 257; // INVESTMENT_SPAN
   public int ManualConfirm = 258; // MANUAL_CONFIRM
   public int LiquidationLevel = 259; // LIQUIDATION_LEVEL
   public int RewardAlgorithm = 260; // REWARD_ALGORITHM
   public int RewardFromTotal = 261; // REWARD_FROM_TOTAL
   public int GovernorAccountId = 262; // GOVERNOR_ACCOUNT_ID
   public int TradingVisible = 263; // TRADING_VISIBLE
   public int GrossPnl = 264; // GROSS_PNL
   public int ReinvestCycles = 265; // REINVEST_CYCLES
   public int ReinvestProfit = 266; // REINVEST_PROFIT
   public int SlExpireAt = 267; // SL_EXPIRE_AT
   public int TpExpireAt = 268; // TP_EXPIRE_AT
   public int OrderLinkType = 269; // ORDER_LINK_TYPE
   public int ClientOrderIdToLink = 270; // CLIENT_ORDER_ID_TO_LINK     
   public int SessionDescr = 271; // SESSION_DESCR                                    
   public int SessionBegin = 272; // SESSION_BEGIN                                 
   public int SessionEnd = 273; // SESSION_END                                            
   public int SessionType = 274; // SESSION_TYPE                                                
   public int TradeCount = 275; // TRADE_COUNT                                            
   public int CashBalance = 276; // CASH_BALANCE                                                 
   public int Precision = 277; // PRECISION
   public int RolloverSpan = 278; // ROLLOVER_SPAN
   public int PositionCloserSetup = 279; // POSITION_CLOSER_SETUP 
   public int FundType = 280; // FUND_TYPE
   public int AccountIdOfUser = 281; // ACCOUNT_ID_OF_USER
   public int IsSigned = 282; // IS_SIGNED
   public int MinimalShareCount = 283; // MINIMAL_SHARE_COUNT
   public int MonthAvgGrossPerShare = 284; // MONTH_AVG_GROSS_PER_SHARE
   public int OpenPrice1Month = 285; // OPEN_PRICE_1MONTH
   public int OpenPrice3Month = 286; // OPEN_PRICE_3MONTH
   public int OpenPrice6Month = 287; // OPEN_PRICE_6MONTH
   public int OpenPrice1Year = 288; // OPEN_PRICE_1YEAR
   public int AvgDayPriceChange = 289; // AVG_DAY_PRICE_CHANGE
   public int AvgMonthPriceChange = 290; // AVG_MONTH_PRICE_CHANGE
   public int AnnualGain = 291; // ANNUAL_GAIN
   public int AvgExposure = 292; // AVG_EXPOSURE
   public int MaxDrawdown = 293; // MAX_DRAWDOWN
   public int MaxDrawdownDate = 294; // MAX_DRAWDOWN_DATE 
   public int RecoveryFactor = 295; // RECOVERY_FACTOR
   public int PayoffRatio = 296; // PAYOFF_RATIO
   public int SharpeRatio = 297; // SHARPE_RATIO 
   public int ValueAtRisk = 298; // VALUE_AT_RISK
   public int SortinoRatioR = 299; // SORTINO_RATIO_R
   public int SortinoRatioG = 300; // SORTINO_RATIO_G
   public int ClientOrderGroupId = 301; // CLIENT_ORDER_GROUP_ID
   public int ProfitFactor = 302; // PROFIT_FACTOR
   public int Days = 303; // DAYS
   /// <summary>
   /// RawBytes (304) gets the BytesField factory. The alias Payload below holds the same number.
   /// </summary>
   public int RawBytes = 304; // RAW_BYTES
   public int EndTime = 305; // END_TIME
   public int Version = 306; // VERSION
   public int IsCompressed = 307; // IS_COMPRESSED
   /// <summary>
   /// HistoryPerionType (308) gets the Int16Field factory. The alias Flags below holds the same
   /// number.
   /// </summary>
   public int HistoryPerionType = 308; // HISTORY_PERION_TYPE
   public int Pointer = 309; // POINTER
   public int TickCoast = 310; // TICK_COAST
   public int CounterId = 311; // COUNTER_ID
   public int AllowMamOrders = 312; // ALLOW_MAM_ORDERS
   public int ReservedBalance = 313; // RESERVED_BALANCE
   public int IsAutotradeOrder = 314; // IS_AUTOTRADE_ORDER
   public int SlTrOffset = 315; // SL_TR_OFFSET
   public int HedgedMarginCallCoeff = 316; // HEDGED_MARGIN_CALL_COEFF
   public int IsOk = 317; // IS_OK
   public int UsedMargin = 318; // USED_MARGIN
   public int OpenInterest = 319; // OPEN_INTEREST
   public int ContractMonthDate = 320; // CONTRACT_MONTH_DATE
   public int LastTradeDate = 321; // LAST_TRADE_DATE
   public int SettlementDate = 322; // SETTLEMENT_DATE
   public int NoticeDate = 323; // NOTICE_DATE
   public int FirstTradeDate = 324; // FIRST_TRADE_DATE
   public int AutoCloseDate = 325; // AUTO_CLOSE_DATE
   public int IndicativeAuctionPrice = 326; // INDICATIVE_AUCTION_PRICE
   public int ContractDeliveryStatus = 327; // CONTRACT_DELIVERY_STATUS
   public int PerOrderPrice = 328; // PER_ORDER_PRICE
   public int FreeCommissionAmount = 329; // FREE_COMMISSION_AMOUNT
   public int DealerCommission = 330; // DEALER_COMMISSION
   public int MaxPerOrder = 331; // MAX_PER_ORDER
   public int MinPerOrder = 332; // MIN_PER_ORDER
   public int DeliveryMethod = 333; // DELIVERY_METHOD
   public int QuoteRouteId = 334; // QUOTE_ROUTE_ID
   public int LastAmount = 335; // LAST_AMOUNT
   public int IsContiniousContract = 336; // IS_CONTINIOUS_CONTRACT
   public int ManualConfirmExit = 337; // MANUAL_CONFIRM_EXIT
   public int CreditValue = 338; // CREDIT_VALUE
   public int ManagerShareCount = 339; // MANAGER_SHARE_COUNT
   public int ManagerCapital = 340; // MANAGER_CAPITAL
   public int InvestorCount = 341; // INVESTOR_COUNT
   public int ValuedDateBasis = 342; // VALUED_DATE_BASIS
   public int OperationMode = 343; // OPERATION_MODE
   public int BuyInit = 344; // BUY_INIT
   public int BuySupp = 345; // BUY_SUPP
   public int SellInit = 346; // SELL_INIT
   public int SellSupp = 347; // SELL_SUPP
   public int LogonForTrade = 348; // LOGON_FOR_TRADE
   public int QuoteDelay = 349; // QUOTE_DELAY
   public int NodeId = 350; // NODE_ID
   public int NodeReportable = 351; // NODE_REPORTABLE
   public int AddressProtocol = 352; // ADDRESS_PROTOCOL
   public int IsHostNode = 353; // IS_HOST_NODE
   public int NodeLoad = 354; // NODE_LOAD
   public int LastRolloverTime = 355; // LAST_ROLLOVER_TIME
   public int NextRolloverTime = 356; // NEXT_ROLLOVER_TIME
   public int ChangePwdStatus = 357; // CHANGE_PWD_STATUS
   public int AvailableMargin = 358; // AVAILABLE_MARGIN
   public int MaintanceMargin = 359; // MAINTANCE_MARGIN
   public int DeficiencyMargin = 360; // DEFICIENCY_MARGIN
   public int SurplusMargin = 361; // SURPLUS_MARGIN
   public int IntradayRiskManagement = 362; // INTRADAY_RISK_MANAGEMENT
   public int AccountTradeStatus = 363; // ACCOUNT_TRADE_STATUS
   /// <summary>
   /// QuoteHistoryDepthLimitReached (364) gets the BoolField factory. The alias Active below holds
   /// the same number.
   /// </summary>
   public int QuoteHistoryDepthLimitReached = 364; // QUOTE_HISTORY_DEPTH_LIMIT_REACHED
   public int MaxDailyLossLimit = 365; // MAX_DAILY_LOSS_LIMIT 
   public int MaxDayVolume = 366; // MAX_DAY_VOLUME
   public int MaxOrdersPerDay = 367; // MAX_ORDERS_PER_DAY
   public int MaxPositions = 368; // MAX_POSITIONS
   public int MaxPendingOrders = 369; // MAX_PENDING_ORDERS
   public int MaxOrderCapital = 370; // MAX_ORDER_CAPITAL
   public int MaxLot = 371; // MAX_LOT
   public int MaxPositionQtyPerSymbol = 372; // MAX_POSITION_QTY_PER_SYMBOL
   public int StopTradingReason = 373; // STOP_TRADING_REASON
   public int OpenCrossPrice = 374; // OPEN_CROSS_PRICE
   public int UseSameCrossPriceForOpenClose = 375; // USE_SAME_CROSSPRICEFOR_OPEN_CLOSE
   public int IsDelay = 376; // IS_DELAY
   public int DelayPeriod = 377; // DELAY_PERIOD
   public int SessionDayTemplate = 378; // SESSION_DAY_TEMPLATE
   public int SessionDayPeriod = 379; // SESSION_DAY_PERIOD
   public int SessionPeriodType = 380; // SESSION_PERIOD_TYPE
   public int SessionSubPeriodType = 381; // SESSION_SUB_PERIOD_TYPE
   public int SessiosnIsIntraday = 382; // SESSIOSN_IS_INTRADAY
   public int SessionAllowedOrderTypes = 383; // SESSION_ALLOWED_ORDER_TYPES
   public int SessionAllowedOperations = 384; // SESSION_ALLOWED_OPERATIONS
   public int DayIndex = 385; // DAY_INDEX
   /// <summary>
   /// TradeSessionId (386) gets the IntField factory. The alias Tradability below holds the same
   /// number.
   /// </summary>
   public int TradeSessionId = 386; // TRADE_SESSION_ID
   public int InitMarginSizeOvernight = 387; // INIT_MARGINGSIZE_OVERNIGHT
   public int HoldMarginSizeOvernight = 388; // HOLD_MARGINGSIZE_OVERNIGHT
   public int InitMarginSizeShort = 389; // INIT_MARGINGSIZE_SHORT
   public int HoldMarginSizeShort = 390; // HOLD_MARGINGSIZE_SHORT
   public int InitMarginSizeOvernightShort = 391; // INIT_MARGINGSIZE_OVERNIGHT_SHORT
   public int HoldMarginSizeOvernightShort = 392; // HOLD_MARGINGSIZE_OVERNIGHT_SHORT
   public int UseOvernightMargin = 393; // USE_OVERNIGHT_MARGIN
   public int UseLongShortMargin = 394; // USE_LONGSHORT_MARGIN
   public int AllowOvernightTrading = 395; // ALLOW_OVERNIGHT_TRADING
   public int TradeSessionCurrentPeriodId = 396; //TRADE_SESSION_CURRENT_PERIOD_ID
   public int StopoutType = 397; //STOPOUT_TYPE
   public int DerivativeExpirationTemplate = 398; //DERIVATIVE_EXPIRATION_TEMLATE
   public int PriceLowLimit = 399; // PRICE_LOW_LIMIT 
   public int PriceHiLimit = 400; // PRICE_HI_LIMIT 
   public int UseDst = 401; // USE_DST 
   public int PriceLimitMesure = 402; // PRICE_LIMIT_MESURE 
   public int IsDecreaseOnlyPositionCount = 403; // IS_DECREASE_ONLY_POSITION_COUNT 
   public int DayType = 404; // DAY_TYPE
   /// <summary>
   /// ErrorCode (405) gets the Int16Field factory. So do AuctionNumber, AuctionStatus and
   /// InitiatorType further down.
   /// </summary>
   public int ErrorCode = 405; // ERROR_CODE 
   public int FirstClearingTime = 406; // FIRST_CLEARING_TIME 
   public int ContractSize = 407; // CONTRACT_SIZE
   public int IsRemoved = 408; // IS_REMOVED 
   public int TimeZoneId = 409; // TIME_ZONE_ID 
   public int OpenPreMarket = 410; // OPEN_PRE_MARKET 
   public int ClosePostMarket = 411; // CLOSE_POST_MARKET 
   public int HighGeneral = 412; // HIGH_GENERAL 
   public int LowGeneral = 413; // LOW_GENERAL 
   public int Ticks = 414; // TICKS 
   public int TicksPreMarket = 415; // TICKS_PRE_MARKET 
   public int TicksPostMarket = 416; // TICKS_POST_MARKET 
   public int VolumePreMarket = 417; // VOLUME_PRE_MARKET
   public int VolumePostMarket = 418; // VOLUME_POST_MARKET
   public int IsInvestor = 419; // IS_INVESTOR
   public int AccountOperationId = 420; // ACCOUNT_OPERATION_ID
   public int OwnerType = 421; // OWNER_TYPE
   public int Volume = 422; // VOLUME
   public int BidVolume = 423; // BID_VOLUME
   public int AskVolume = 424; // ASK_VOLUME
   public int CommissionType = 425; // COMMISSION_TYPE
   public int CommissionPaymentType = 426; // COMMISSION_PAYMENT_TYPE
   public int CounterAccountId = 427; // COUNTER_ACCOUNT_ID
   public int CommissionActivateIb = 428; // COMMISSION_ACTIVATEIB
   public int ApplyOpertionType = 429; // APPLY_OPERTIONTYPE
   public int FromAmount = 430; // FROM_AMOUNT
   public int ToAmount = 431; // TO_AMOUNT
   public int CommissionValue = 432; // COMMISSION_VALUE
   public int CommissionForTransferValue = 433; // COMMISSION_FOR_TRANSFER_VALUE
   public int SpreadPlanId = 434; // SPREAD_PLAN_ID
   public int SettlementPrice = 435; // SETTLEMENT_PRICE
   public int PrevSettlementPrice = 436; // PREV_SETTLEMENT_PRICE
   public int MainClosePrice = 437; // MAIN_CLOSE_PRICE
   public int Interest = 438; // INTEREST
   public int AssetId = 439; // ASSET_ID
   public int AccountType = 440; // ACCOUNT_TYPE
   public int Turnover = 441; // TURNOVER
   public int DeliveryMethodId = 442; // DELIVERY_METHOD_ID
   public int IsNewsRoute = 443; // IS_NEWS_ROUTE
   public int SettlementCrossPrice = 444; // SETTLEMENT_CROSS_PRICE
   public int NodeFreeConnections = 445; // NODE_FREE_CONNECTIONS
   /// <summary>
   /// Tag 446 is the one tag mapped to asMessage. Its factory builds a MessageField whose tag is
   /// Group's value, 74, not 446.
   /// </summary>
   public int LongGroup = 446; // LONG_GROUP
   public int Rebates = 447; // REBATES
   public int TodayRebates = 448; // TODAY_REBATES
   public int EnableCall = 449; // ENABLE_CALL
   public int EnablePut = 450; // ENABLE_PUT
   public int UnderlierDate = 451; // UNDERLIER_DATE
   public int ExerciseStyle = 452; // EXERCISE_STYLE
   public int CheckIntrinsicValue = 453; // CHECK_INTRINSIC_VALUE
   public int UnderlierType = 454; // UNDERLIER_TYPE
   public int ExchangeId = 455; // EXCHANGE_ID
   public int AllowInterMonthSpread = 456; // ALLOW_INTER_MONTH_SPREAD
   public int AllowInterCommoditySpreadCharge = 457; // ALLOW_INTER_COMMODITY_SPREAD_CHARGE
   public int AllowDeliveryMonthSpreadCharge = 458; // ALLOW_DELIVERY_MONTH_SPREAD_CHARGE
   public int MdSource = 459; // MD_SOURCE
   public int CounterOrderId = 460; // COUNTER_ORDER_ID
   public int ConnectionTypeMain = 461; // CONNECTION_TYPE_MAIN
   public int InvestorId = 462; // INVESTOR_ID
   public int IsShortable = 463; // IS_SHORTABLE
   public int CommissionMinValue = 464; // COMMISSION_MIN_VALUE
   public int CommissionMaxValue = 465; // COMMISSION_MAX_VALUE
   public int CrossMarkupMeasure = 466; // CROSS_MARKUP_MEASURE
   public int CrossMarkup = 467; // CROSS_MARKUP
   public int CrossPlanId = 468; // CROSS_PLAN_ID
   public int ActivateMamFee = 469; // ACTIVATE_MAM_FEE
   public int MamFeeCounteraccount = 470; // MAM_FEE_COUNTERACCOUNT
   public int MamFeeCurrencyId = 471; // MAM_FEE_CURRENCYID
   public int MamAccountPerformanceFee = 472; // MAM_ACCOUNT_PERFORMANCE_FEE
   public int MamAccountManagementFee = 473; // MAM_ACCOUNT_MANAGEMENT_FEE
   public int MamAccountManagementFeeType = 474; // MAM_ACCOUNT_MANAGEMENT_FEE_TYPE
   public int PriceTypeForRisk = 475; // PRICE_TYPE_FOR_RISK
   public int AccountVisibilityFlag = 476; // ACCOUNT_VISIBILITY_FLAG
   public int ClientPanelId = 477; // CLIENT_PANEL_ID
   public int IndicativeAuctionVolume = 478; // INDICATIVE_AUCTION_VOLUME
   public int QuoteHistoryLimitReached = 479; // QUOTE_HISTORY_LIMIT_REACHED
   public int ExecutionType = 480; // EXECUTION_TYPE
   public int MarkupFormulaType = 481; // MARKUP_FORMULA_TYPE
   public int RiskPlanId = 482; // RISK_PLAN_ID
   public int UpdateTypeFlag = 483; // UPDATE_TYPE_FLAG
   public int TradingPositionType = 484; // TYPE_POSITION
   public int MaturityDate = 485; // MATURITY_DATE
   public int UseExpiredDateOnTicker = 486; // USE_EXPIRED_DATE_ON_TICKER
   public int TotalGain = 487; // TOTAL_GAIN
   public int AbsTotalGain = 488; // ABS_TOTAL_GAIN
   public int AbsAnnualGain = 489; // ABS_ANNUAL_GAIN
   public int BlockTrading = 490; // Block trading
   public int HiOpenInterest = 491; // HIGH_OPEN_INTEREST
   public int LowOpenInterest = 492; // LOW_OPEN_INTEREST
   /// <summary>
   /// LastTradedTime (493) gets the LongField factory, not the DateTimeField used by most other
   /// time tags.
   /// </summary>
   public int LastTradedTime = 493; // LAST_TRADED_TIME
   public int AvgTradedPrice = 494; // AVG_TRADED_PRICE
   public int TotalBuyQty = 495; // TOTAL_BUY_QTY
   public int TotalSellQty = 496; // TOTAL_SELL_QTY
   public int AuctionNumber = 497; // AUCTION_NUMBER
   public int AuctionStatus = 498; // AUCTION_STATUS
   public int InitiatorType = 499; // INITIATOR_TYPE
   public int InitiatorPrice = 500; // INITIATOR_PRICE
   public int InitiatorQty = 501; // INITIATOR_QTY
   public int OrderIsWasManual = 502; // WAS_MANUAL
   public int ContractId = 503; // CONTRACT_ID
   public int NumbersOfOrders = 504; // NUMBER_OF_ORDERS
   public int InterestsOnBalancePlanId = 505; // INTERESTS_ON_BALANCE_PLAN_ID
   public int DateFormat = 506; // DATE_FORMAT
   public int OptionsUseLongCp = 507; // OPTIONS_USE_LONG_CP
   public int OptionsSeparator = 508; // OPTIONS_SEPARATOR
   public int OptionsUseDesc = 509; // OPTIONS_USE_DESC
   public int DisclosedQuantity = 510; // DISCLOSED_QUANTITY
   public int SwapPlanId = 511; // SWAP_PLAN_ID
   public int ChargingPlanId = 512; // CHARGING_PLAN_ID
   public int ExternalOrderId = 513; // EXTERNAL_ORDER_ID
   public int ExternalOrderStatus = 514; // EXTERNAL_ORDER_STATUS
   public int FiftyTwoWeekHighPrice = 515; // FIFTY_TWO_WEEK_HIGH_PRICE
   public int FiftyTwoWeekLowPrice = 516; // FIFTY_TWO_WEEK_LOW_PRICE
   public int BarsTypeChart = 517; // BARS_TYPE_CHART
   public int InstrumentBarType = 518; // INSTRUMENT_BAR_TYPE
   public int SpreadType = 519; // SPREAD_TYPE
   public int SpreadOrderValue = 520; // SPREAD_ORDER_VALUE
   public int SpreadOrderMeasure = 521; // SPREAD_ORDER_MEASURE
   public int UseUnsettledProfit = 522; // USE_UNSETTLED_PROFIT
   public int UnsettledProfit = 523; // UNSETTLED_PROFIT
   public int UnsettledLoss = 524; // UNSETTLED_LOSS
   /// <summary>
   /// Tag 525 is the one tag mapped to asCompressed, which builds a CompressedBytesField.
   /// </summary>
   public int CompressedData = 525; // Compressed data
   /// <summary>
   /// ResponceEnd (526) gets the BoolField factory. The alias Tradable below holds the same number.
   /// </summary>
   public int ResponceEnd = 526; // RESPONSE END
   public int AssetId2 = 527; // ASSET_ID2
   public int MaxPendingOrdersValue = 528; // MAX_PENDING_ORDERS_VALUE
   public int VarCoeff = 529; // VAR_COEFF
   public int UseVarOnlyIntraday = 530; // USE_VAR_ONLY_INTRADAY
   public int VarCoeffApplying = 531; // VAR_COEFF_APPLYING
   public int UseUnsettledProfitForStocks = 532; // USE_UNSETTLED_PROFIT_FOR_STOCKS 
   public int AssetName = 533; // ASSET_NAME 
   public int TransactTime = 534; // TRANSACT_TIME 
   public int DayBarUpdateMode = 535; // DAY_BAR_UPDATE_MODE
   public int CommissionMinTradedValue = 536; // COMMISSION_MIN_TRADED_VALUE
   public int CommissionFinalValue = 537; // COMMISSION_FINAL_VALUE
   public int MaturityDateValue = 538; // MATURITY_DATE_VALUE
   public int FaceValue = 539; // FACE_VALUE
   /// <summary>
   /// CouponRateValue (540) and YieldRateValue (542) are the two tags mapped to asFloat, which
   /// builds a FloatField. Their neighbours use DoubleField.
   /// </summary>
   public int CouponRateValue = 540; // COUPON_RATE_VALUE
   public int CouponCycleValue = 541; // COUPON_CYCLE_VALUE
   public int YieldRateValue = 542; // YIELD_RATE_VALUE
   public int SourceId = 543; // SOURCE_ID
   /// <summary>
   /// Tag 544 is the one tag mapped to asPackedDate, which builds a PackedDateField.
   /// </summary>
   public int DerivativeDateType = 544; // DERIVATIVE_DATE_TYPE
   public int SourceBuyerSellerId = 545; // SOURCE_BUYER_SELLER_ID
   public int MaxWeeklyLossLimit = 546; // MAX_WEEKLY_LOSS_LIMIT
   public int TrailingDrawdownLevel = 547; // TRAILING_DRAWDOWN_LEVEL
   public int TotalMaxPositionQty = 548;  // TOTAL_MAX_POSITION_QTY
   public int SubscriptionPeriodicity = 549;  // SUBSCRIPTION_PERIODICITY
   public int ClientShowMode = 550;  // CLIENT_SHOW_MODE
   public int QuotingType = 551;  // QUOTING_TYPE
   /// <summary>
   /// The wire name in fieldNames is "2FA_TYPE". A C# identifier cannot begin with a digit, so the
   /// field name spells the number out. The tag maps to ByteField.
   /// </summary>
   public int TwoFaType = 552;  //2FA_TYPE
   public int CurrentDailyLoss = 553;  // CURRENT_DAILY_LOSS
   public int CurrentWeeklyLoss = 554;  // CURRENT_WEEKLY_LOSS
   public int Params = 555;  // PARAMS
   public int SlPriceType = 556;  // SL_PRICE_TYPE
   public int TpPriceType = 557;  // TP_PRICE_TYPE
   public int FieldQuoteType = 558;  // FIELD_QUOTE_TYPE
   public int StockReq = 559;  // STOCK_REQ
   public int PaperStockReq = 560;  // PAPER_STOCK_REQ
   public int CommissionTypeForTransfer = 561;  // COMMISSION_TYPE_FOR_TRANSFER
   public int CommissionTypeForWithdrawal = 562;  // COMMISSION_TYPE_FOR_WITHDRAWAL
   public int TransferCommissionPercentage = 563;  // TRANSFER_COMMISSION_PERCENTAGE
   public int WithdrawalCommissionPercentage = 564;  // WITHDRAWAL_COMMISSION_PERCENTAGE
   public int TransferCommissionFixedFee = 565;  // TRANSFER_COMMISSION_FIXED_FEE
   public int WithdrawalCommissionFixedFee = 566;  // WITHDRAWAL_COMMISSION_FIXED_FEE
   public int TransferCommissionCurrencyId = 567;  // TRANSFER_COMMISSION_CURRENCY_ID
   public int WithdrawalCommissionCurrencyId = 568;  // WITHDRAWAL_COMMISSION_CURRENCY_ID 
   public int TransferCommissionMinFee = 569;  // TRANSFER_COMMISSION_MIN_FEE 
   public int WithdrawalCommissionMinFee = 570;  // WITHDRAWAL_COMMISSION_MIN_FEE 
   public int TransferCommissionMaxFee = 571;  // TRANSFER_COMMISSION_MAX_FEE 
   /// <summary>
   /// This still gets a factory (BoolField) and a name ("NOT_USED"), so CreateField and
   /// GetFieldName treat 616 like any other tag. The same holds for NotUsed2 (631).
   /// </summary>
   public int WithdrawalCommissionMaxFee = 572;  // WITHDRAWAL_COMMISSION_MAX_FEE 
   public int TransferCommCounterAccountId = 573;  // TRANSFER_COMM_COUNTER_ACCOUNT_ID 
   public int WithdrawalCommCounterAccountId = 574;  // WITHDRAWAL_COMM_COUNTER_ACCOUNT_ID 
   public int AccruedInterest = 575;  // ACCRUED_INTEREST 
   public int IssueDate = 576;  // ISSUE_DATE 
   public int UnsettledNegativePremium = 577;  // UNSETTLED_NEGATIVE_PREMIUM 
   public int UnsettledPositivePremium = 578;  // UNSETTLED_POSITIVE_PREMIUM 
   public int UnsettledPremiumFromOpenSell = 579;  // UNSETTLED_PREMIUM_FROM_OPEN_SELL 
   public int PremiumFromOpenSell = 580;  // PREMIUM_FROM_OPEN_SELL 
   public int FieldIsActive = 581;  // FIELD_IS_ACTIVE
   public int FieldIsActivated = 582;  // FIELD_IS_ACTIVATED 
   public int UnsettledNegativeCashForStocks = 583;  // UNSETTLED_NEGATIVE_CASH_FOR_STOCKS 
   public int UnsettledPositiveCashForStocks = 584;  // UNSETTLED_POSITIVE_CASH_FOR_STOCKS 
   public int OptionTradingStyle = 585;  // OPTION_TRADING_STYLE 
   public int ProductType = 586;  // PRODUCT_TYPE 
   public int UnusedUnsettledNegativePremium = 587;  // UNUSED_UNSETTLED_NEGATIVE_PREMIUM 
   public int UnusedPremiumFromOpenSell = 588;  // UNUSED_PREMIUM_FROM_OPEN_SELL 
   public int UnusedUnsettledNegativeCashForStocks = 589;  // UNUSED_UNSETTLED_NEGATIVE_CASH_FOR_STOCKS 
   public int CreditForSell = 590;  // CREDIT_FOR_SELL 
   public int LiquidityRate = 591;  // LIQUIDITY_RATE 
   public int TotalQuantity = 592;  // TOTAL_QUANTITY 
   public int TotalQuantityForMarginAvailable = 593;  // TOTAL_QUANTITY_FOR_MARGIN_AVAILABLE 
   public int CalculationMethod = 594;  // CALCULATION_METHOD 
   public int TodayTradedQty = 595;  // TODAY_TRADED_QTY 
   public int AssetSharesNames = 596;  // ASSET_SHARES_NAMES 
   public int StocksLiquidity = 597;  // STOCKS_LIQUIDITY
   public int TradingSignalId = 598;  // TRADING_SIGNAL_ID
   public int TradingSystemId = 599;  // TRADING_SYSTEM_ID
   public int TradingSignalTitle = 600;  // TRADING_SIGNAL_TITLE
   public int TradingStrategySubscriptionStatus = 601;  // TRADING_STRATEGY_SUBSCRIPTION_STATUS
   public int FieldTradingSignalLifetime = 602;  // FIELD_TRADING_SIGNAL_LIFETIME
   public int TradingSignalScreenAddress = 603;  // TRADING_SIGNAL_SCREEN_ADDRESS
   public int TradingSignalTime = 604;  // TRADING_SIGNAL_TIME
   public int TradingSignalExpTime = 605;  // TRADING_SIGNAL_EXP_TIME
   public int TradingSystemCompanyName = 606;  // TRADING_SYSTEM_COMPANY_NAME
   public int TradingSystemRiskDisclosure = 607;  // TRADING_SYSTEM_RISK_DISCLOSURE
   public int TradingSystemAmount1 = 608;  // TRADING_SYSTEM_AMOUNT1
   public int TradingSystemAmount2 = 609;  // TRADING_SYSTEM_AMOUNT2
   public int TradingSystemAmount3 = 610;  // TRADING_SYSTEM_AMOUNT3
   public int TradingSignalIsAggressive = 611;  // TRADING_SIGNAL_IS_AGGRESSIVE
   public int TradingStrategyActiveSubscriptions = 612;  // TRADING_STRATEGY_ACTIVE_SUBSCRIPTIONS
   public int TradingStrategySignalsPosted = 613;  // TRADING_STRATEGY_SIGNALS_POSTED
   public int MaxUnrealizedLossLimit = 614;  // MAX_UNREALIZED_LOSS_LIMIT
   public int SourceExtId = 615;  // SOURCE_EXT_ID
   public int NotUsed = 616;  // NOT_USED
   public int UseInVat = 617;  // USE_IN_VAT
   public int VolumePercentage = 618;  // VOLUME_PERCENTAGE
   public int HistorySourceType = 619;  // HISTORY_SOURCE_TYPE
   public int LastHistoryChangeDate = 620;  // LAST_HISTORY_CHANGE_DATE
   public int TradingUnlockLogic = 621;  // TRADING_UNLOCK_LOGIC
   public int TradingUnlockMessageResponse = 622;  // TRADING_UNLOCK_MESSAGE_RESPONSE
   public int QuotesLimit = 623;  // QUOTES_LIMIT
   public int SortOrder = 624;  // SORT_ORDER

   public int TradeSessionStatusId = 625; // TRADE_SESSION_STATUS_ID
   public int ExchangeSessionName = 626; // EXCHANGE_SESSION_NAME
   public int AssetTradingMode = 627; // ASSET_TRADING_MODE
   public int MaxTrailingDrawdown = 628; // MAX_TRAILING_DRAWDOWN
   public int OptionContractId = 629; // OPTION_CONTRACT_ID
   /// <summary>
   /// MessageCode (630) maps to asIntArray, which builds an IntArrayField. RouteIds, TradeRouteIds,
   /// FieldInstrumentIds and FieldInstrumentGroupIds use the same factory.
   /// </summary>
   public int MessageCode = 630; // MESSAGE_CODE
   public int NotUsed2 = 631; // NOT_USED_2
   public int MaxOrderAmount = 632; // MAX_ORDER_AMOUNT
   public int ValueDate = 633; // VALUE_DATE
   public int RiskWarnLevel = 634; // RISK_WARN_LEVEL
   public int LastHistoryChangeSequenceNum = 635; // LAST_HISTORY_CHANGE_SEQUENCE_NUM
   public int PowerOfAttorneyUserId = 636; // POWER_OF_ATTORNEY_USER_ID
   public int OrderAlgorithm = 637; // ORDER_ALGORITHM
   public int LastTradeDateValue = 638; // LAST_TRADE_DATE_VALUE
   public int ReferencePrice = 639; // REFERENCE_PRICE
   public int UnsettledLossAvailableForWithdrawal = 640; // UNSETTLED_LOSS_AVAILABLE_FOR_WITHDRAWAL
   public int OptionPremiumReq = 641; // OPTION_PREMIUM_REQ
   public int Lang = 642; // LANGUAGE
   public int OrderReceivedBy = 643; // ORDER_RECEIVED_BY
   public int TradedValue = 644; // TRADED_VALUE
   public int OffExchangeVolume = 645; // OFF_EXCHANGE_VOLUME
   public int OffExchangeValue = 646; // OFF_EXCHANGE_VALUE
   public int Success = 647; // SUCCESS
   public int FmaskedName = 648; // FMASKED_NAME
   /// <summary>
   /// KeyboardLetters and KeyboardValues (649, 650) map to asStringList, which builds a
   /// StringListField.
   /// </summary>
   public int KeyboardLetters = 649; // KEYBOARD_LETTERS
   public int KeyboardValues = 650; // KEYBOARD_VALUES
   public int UserNodeIp = 651; // USER_NODE_IP
   public int TokenId = 652; // TOKEN_ID
   public int VerificationError = 653; // VERIFICATION_ERROR
   public int ExtResource = 654; // EXT_RESOURCE
   /// <summary>
   /// TradableInstrumentId (655) gets the LongField factory, while InstrumentId (25) gets IntField.
   /// The alias TradableId below holds 655.
   /// </summary>
   public int TradableInstrumentId = 655; // TRADABLE_INSTRUMENT_ID
   public int UseUnsettledStockOperationInWa = 656; // USE_UNSETTLED_STOCK_OPERATION_IN_WA
   public int UseProfitAndUnsettledPnlInWa = 657; // USE_PROFIT_AND_UNSETTLED_PNL_IN_WA
   public int ValuationType = 658; // VALUATION_TYPE
   public int ValuationTypeForShorts = 659; // VALUATION_TYPE_FOR_SHORTS
   public int MarginMarketValue = 660; // MARGIN_MARKET_VALUE
   public int MarginTradedBalance = 661; // MARGIN_TRADED_BALANCE
   public int ShortTradedBalance = 662; // SHORT_TRADED_BALANCE
   public int MarginEquity = 663; // MARGIN_EQUITY
   public int SmaEquity = 664; // SMA_EQUITY
   public int WithdrawableCashForStocks = 665; // WITHDRAWABLE_CASH_FOR_STOCKS
   public int WithdrawableUnsettledPnl = 666; // WITHDRAWABLE_UNSETTLED_PNL
   public int UseUnsettledNegativeStockOperationInWa = 667; // USE_UNSETTLED_NEGATIVE_STOCK_OPERATION_IN_WA
   public int UseUnsettledPositiveStockOperationInWa = 668; // USE_UNSETTLED_POSITIVE_STOCK_OPERATION_IN_WA
   public int UseUnsettledProfitInWa = 669; // USE_UNSETTLED_PROFIT_IN_WA
   public int UseNonSslConnectionsForQuotesAndHistory = 670; // USE_NON_SSL_CONNECTIONS_FOR_QUOTES_AND_HISTORY
   public int NodeState = 671; // NODE_STATE
   public int VerificationDescription = 672; // VERIFICATION_DESCRIPTION
   public int VerificationType = 673; // VERIFICATION_TYPE
   public int MaxDrawdownLevel = 674; // MAX_DRAWDOWN_LEVEL
   /// <summary>
   /// AuctionEndTime (675) gets the StringField factory, not a date factory.
   /// </summary>
   public int AuctionEndTime = 675; // AUCTION_END_TIME
   public int SuperPositionId = 676; // SUPER_POSITION_ID
   public int Isin = 677; // ISIN
   public int RouteIds = 678; // ROUTE_IDS
   public int TradeRouteIds = 679; // TRADE_ROUTE_IDS
   public int UnderlierContractTradableInstrumentId = 680; // UNDERLIER_CONTRACT_TRADABLE_INSTRUMENT_ID
   public int AccessToken = 681; // ACCESS_TOKEN
   public int InfoMsgType = 682; // INFO_MSG_TYPE
   /// <summary>
   /// Content (683) maps to asStringList. InfoMsgType just above it maps to plain StringField.
   /// </summary>
   public int Content = 683; // CONTENT
   public int UseUnsettledCollateralInMa = 684; // USE_UNSETTLED_COLLATERAL_IN_MA
   public int UseUnsettledCollateralInWa = 685; // USE_UNSETTLED_COLLATERAL_IN_WA
   public int UnsettledCollateral = 686; // UNSETTLED_COLLATERAL
   public int WithdrawableUnsettledCollateral = 687; // WITHDRAWABLE_UNSETTLED_COLLATERAL
   public int Collateral = 688; // COLLATERAL
   public int FieldAccessTokenLifeTime = 689; // FIELD_ACCESS_TOKEN_LIFE_TIME
   public int FieldRefreshToken = 690; // FIELD_REFRESH_TOKEN
   public int FieldRefreshTokenLifeTime = 691; // FIELD_REFRESH_TOKEN_LIFE_TIME
   public int FieldRemainingQty = 692; // FIELD_REMAINING_QTY
   public int FieldRemainingQtySide = 693; // FIELD_REMAINING_QTY_SIDE
   public int FieldAlgorithmId = 694; // FIELD_ALGORITHM_ID
   public int FieldAlgorithmType = 695; // FIELD_ALGORITHM_TYPE
   public int FieldAlgorithmName = 696; // FIELD_ALGORITHM_NAME
   public int FieldAlgorithmStatus = 697; // FIELD_ALGORITHM_STATUS
   public int FieldMdExchangeName = 698; // FIELD_MD_EXCHANGE_NAME
   public int FieldTradeExchangeName = 699; // FIELD_TRADE_EXCHANGE_NAME
   public int FieldAlgorithmTop = 700; // FIELD_ALGORITHM_TOP
   public int FieldInterestChange = 701; // FIELD_INTEREST_CHANGE
   public int FieldBehavior = 702; // FIELD_BEHAVIOR
   public int FieldAbsoluteChange = 703; // FIELD_ABSOLUTE_CHANGE
   public int FieldHighLowEvent = 704; // FIELD_HIGH_LOW_EVENT
   public int FieldBrokerName = 705; // FIELD_BROKER_NAME
   public int FieldCurrencyId = 706; // FIELD_CURRENCY_ID
   public int FieldExtName = 707; // FIELD_EXT_NAME
   public int FieldStatus = 708; // FIELD_STATUS
   public int FieldRestriction = 709; // FIELD_RESTRICTION
   public int FieldIsOverridden = 710; // FIELD_IS_OVERRIDDEN
   /// <summary>
   /// Tag 711 uses the same BytesField factory as RawBytes (304).
   /// </summary>
   public int FieldRawBytesAttachment = 711; // FIELD_RAW_BYTES_ATTACHMENT
   public int FieldAttachmentMetadata = 712; // FIELD_ATTACHMENT_METADATA
   public int FieldTradingSignalAttachmentAddress = 713; // FIELD_TRADING_SIGNAL_ATTACHMENT_ADDRESS
   public int FieldIsTradingSignalNotSeen = 714; // FIELD_IS_TRADING_SIGNAL_NOT_SEEN
   public int FieldPositionCloseOnly = 715; // FIELD_POSITION_CLOSE_ONLY
   public int FieldBrandingId = 716; // FIELD_BRANDING_ID
   public int FieldWaivedMargin = 717; // FIELD_WAIVED_MARGIN
   public int FieldIsTechnicalReport = 718; // FIELD_IS_TECHNICAL_REPORT
   public int FieldIsAllowListedMessage = 719; // FIELD_IS_ALLOW_LISTED_MESSAGE
   public int FieldValueInstrumentIndustry = 720; // FIELD_VALUE_INSTRUMENT_INDUSTRY
   public int FieldValueInstrumentSector = 721; // FIELD_VALUE_INSTRUMENT_SECTOR
   public int FieldExecutionVenue = 722; // FIELD_EXECUTION_VENUE
   public int FieldTradingExchange = 723; // FIELD_TRADING_EXCHANGE
   public int FieldMarketDataExchange = 724; // FIELD_MARKET_DATA_EXCHANGE
   public int FieldCountryId = 725; // FIELD_COUNTRY_ID
   public int FieldBrokerMessageResponseCases = 726; // FIELD_BROKER_MESSAGE_RESPONSE_CASES
   /// <summary>
   /// FieldPortfolioSystemId (727) gets the IntField factory. The alias PortfolioId below holds the
   /// same number.
   /// </summary>
   public int FieldPortfolioSystemId = 727; // FIELD_PORTFOLIO_SYSTEM_ID
   public int FieldPortfolioModelId = 728; // FIELD_PORTFOLIO_MODEL_ID
   public int FieldPercent = 729; // FIELD_PERCENT
   public int FieldReportId = 730; // FIELD_REPORT_ID
   public int FieldWarningMargin = 731; // FIELD_WARNING_MARGIN
   public int FieldMarginBeforeWarning = 732; // FIELD_MARGIN_BEFORE_WARNING
   public int FieldWarnMarginSize = 733; // FIELD_WARN_MARGINGSIZE
   public int FieldWarnMarginSizeShort = 734; // FIELD_WARN_MARGINGSIZE_SHORT
   public int FieldWarnMarginSizeOvernight = 735; // FIELD_WARN_MARGINGSIZE_OVERNIGHT
   public int FieldWarnMarginSizeOvernightShort = 736; // FIELD_WARN_MARGINGSIZE_OVERNIGHT_SHORT
   public int FieldInitialMarginWithoutWaived = 737; // FIELD_INITIAL_MARGIN_WITHOUT_WAIVED
   public int SlLimitPrice = 738; // SL_LIMIT_PRICE
   public int FieldMobileDeviceId = 739; // FIELD_MOBILE_DEVICE_ID
   public int FieldSortedMd = 740; // FIELD_SORTED_MD
   public int FieldMdOrderId = 741; // FIELD_MD_ORDER_ID
   /// <summary>
   /// FieldSubId (742) gets Int16Field, while FieldSubIdDate (743) gets LongField rather than a
   /// date factory.
   /// </summary>
   public int FieldSubId = 742; // FIELD_SUB_ID
   public int FieldSubIdDate = 743; // FIELD_SUB_ID_DATE
   public int FieldPrevMdOrderId = 744; // FIELD_PREV_MD_ORDER_ID
   public int FieldInstrumentLogoAddress = 745; // FIELD_INSTRUMENT_LOGO_ADDRESS
   public int FieldTimeOffset = 746; // FIELD_TIME_OFFSET
   public int FieldCustodialPlanId = 747; // FIELD_CUSTODIAL_PLAN_ID
   public int FieldCustodialFee = 748; // FIELD_CUSTODIAL_FEE
   public int FieldCustodialMeasure = 749; // FIELD_CUSTODIAL_MEASURE
   public int FieldOptionExerciseStatus = 750; // FIELD_OPTION_EXERCISE_STATUS
   public int FieldShortPositionInterest = 751; // FIELD_SHORT_POSITION_INTEREST
   public int FieldDailyAvailableForShort = 752; // FIELD_DAILY_AVAILABLE_FOR_SHORT
   public int FieldTotalReturn = 753; // FIELD_TOTAL_RETURN
   public int FieldPushNotificationToken = 754; // FIELD_PUSH_NOTIFICATION_TOKEN
   public int FieldFingerprint = 755; // FIELD_FINGERPRINT
   public int FieldAttributes = 756; // FIELD_ATTRIBUTES
   public int FieldAllowWithdrawUnrealizedProfit = 757; // FIELD_ALLOW_WITHDRAW_UNREALIZED_PROFIT
   public int FieldAlertType = 758; // FIELD_ALERT_TYPE
   public int FieldAlertCondition = 759; // FIELD_ALERT_CONDITION
   public int FieldAlertValue = 760; // FIELD_ALERT_VALUE
   public int FieldAlertImportance = 761; // FIELD_ALERT_IMPORTANCE
   public int FieldAlertAfterExecute = 762; // FIELD_ALERT_AFTER_EXECUTE
   public int FieldAlertAction = 763; // FIELD_ALERT_ACTION
   public int FieldAlertNotification = 764; // FIELD_ALERT_NOTIFICATION
   public int FieldAlertId = 765; // FIELD_ALERT_ID
   public int FieldAlertEvent = 766; // FIELD_ALERT_EVENT
   public int FieldAlertStatus = 767; // FIELD_ALERT_STATUS
   public int FieldAlertCommand = 768; // FIELD_ALERT_COMMAND
   public int FieldDayTraderPattern = 769; // FIELD_DAY_TRADER_PATTERN
   public int FieldDayTraderPatternProtection = 770; // FIELD_DAY_TRADER_PATTERN_PROTECTION
   public int FieldAvailableDayTrades = 771; // FIELD_AVAILABLE_DAY_TRADES
   public int FieldUseSettledCashForStocksForOpenedPositionsInMa = 772; // FIELD_USE_SETTLED_CASH_FOR_STOCKS_FOR_OPENED_POSITIONS_IN_MA
   public int FieldUseSettledCollateralForOpenedPositionInMa = 773; // FIELD_USE_SETTLED_COLLATERAL_FOR_OPENED_POSITION_IN_MA
   public int FieldUnusedSettledCashForStocks = 774; // FIELD_UNUSED_SETTLED_CASH_FOR_STOCKS
   public int FieldUnusedSettledCollateral = 775; // FIELD_UNUSED_SETTLED_COLLATERAL
   public int FieldSaveQuotesHistory = 776; // FIELD_SAVE_QUOTES_HISTORY
   public int FieldIsTokenExpired = 777; // FIELD_IS_TOKEN_EXPIRED
   public int FieldUseOvernightKoefficientForWaCalculation = 778; // FIELD_USE_OVERNIGHT_KOEFICIENT_FOR_WA_CALCULATION 
   public int FieldUnusedIntradayInitialMargin = 779; // FIELD_UNUSED_INTRADAY_INITIAL_MARGIN 
   public int FieldUsedOvernightInitialMarginForIntraday = 780; // FIELD_USED_OVERNIGHT_INITIAL_MARGIN_FOR_INTRADAY
   public int FieldUseSessionPeriod = 781; // FIELD_USE_SESSION_PERIOD  
   public int FieldIsSnapshot = 782; // FIELD_IS_SNAPSHOT
   /// <summary>
   /// FieldTradableInstrumentIds (783) maps to asLongArray, which builds a LongArrayField.
   /// FieldMessageIds (867) uses the same factory.
   /// </summary>
   public int FieldTradableInstrumentIds = 783; // FIELD_TRADABLE_INSTRUMENT_IDS
   public int FieldProductId = 784; // FIELD_PRODUCT_ID
   public int FieldProductProPrice = 785; // FIELD_PRODUCT_PRO_PRICE
   public int FieldProductNonProPrice = 786; // FIELD_PRODUCT_NON_PRO_PRICE
   public int FieldProductHasDocuments = 787; // FIELD_PRODUCT_HAS_DOCUMENTS
   public int FieldProductRequestStatus = 788; // FIELD_PRODUCT_REQUEST_STATUS
   public int FieldDocumentId = 789; // FIELD_DOCUMENT_ID
   public int FieldDocumentContent = 790; // FIELD_DOCUMENT_CONTENT
   public int FieldProductRequestType = 791; // FIELD_PRODUCT_REQUEST_TYPE
   public int FieldProductRequestTime = 792; // FIELD_PRODUCT_REQUEST_TIME
   public int FieldExternalAccount = 793; // FIELD_EXTERNAL_ACCOUNT
   public int FieldProductCategory = 794; // FIELD_PRODUCT_CATEGORY
   public int FieldProductBasisType = 795; // FIELD_PRODUCT_BASIS_TYPE
   public int FieldInstrumentIds = 796; // FIELD_INSTRUMENT_IDS
   public int FieldInstrumentGroupIds = 797; // FIELD_INSTRUMENT_GROUP_IDS
   public int FieldTradingExchanges = 798; // FIELD_TRADING_EXCHANGES
   public int FieldAccountStatusReason = 799; // FIELD_ACCOUNT_STATUS_REASON
   public int FieldMinimalProjectedBalance = 800; // FIELD_MINIMAL_PROJECTED_BALANCE
   public int FieldPdtConfirmationMode = 801; // FIELD_PDT_CONFIRMATION_MODE
   public int FieldPdtConfirmation = 802; // FIELD_PDT_CONFIRMATION
   /// <summary>
   /// FieldOperationType2, FieldBidVenue, FieldAskVenue and FieldVenue (803 to 806) all get the
   /// Int16Field factory.
   /// </summary>
   public int FieldOperationType2 = 803; // FIELD_OPERATION_TYPE2
   public int FieldBidVenue = 804; // FIELD_BID_VENUE
   public int FieldAskVenue = 805; // FIELD_ASK_VENUE
   public int FieldVenue = 806; // FIELD_VENUE
   public int FieldIsDataSource = 807; // FIELD_IS_DATA_SOURCE
   public int FieldDataSourceTrInstrId = 808; // FIELD_DATA_SOURCE_TR_INSTR_ID
   public int FieldDataSourceRouteId = 809; // FIELD_DATA_SOURCE_ROUTE_ID
   public int FieldTargetTrInstrId = 810; // FIELD_TARGET_TR_INSTR_ID
   public int FieldExternalLinkUrl = 811; // FIELD_EXTERNAL_LINK_URL
   public int FieldExternalLinkClientUseInternalBrowser = 812; // FIELD_EXTERNAL_LINK_CLIENT_USE_INTERNAL_BROWSER
   public int FieldExternalResource = 813; // FIELD_EXTERNAL_RESOURCE
   public int FieldExternalLinkParameters = 814; // FIELD_EXTERNAL_LINK_PARAMETERS
   public int FieldCorpActionType = 815; // FIELD_CORP_ACTION_TYPE
   public int FieldBeginProjectedBalance = 816; // FIELD_BEGIN_PROJECTED_BALANCE
   public int FieldUploadedAmount = 817; // FIELD_UPLOADED_AMOUNT
   public int FieldCashOrderQty = 818; // FIELD_CASH_ORDER_QTY
   public int FieldMinPasswordLength = 819; // FIELD_MIN_PASSWORD_LENGTH
   public int FieldFirstDayChange = 820; // FIELD_FIRST_DAY_CHANGE
   public int FieldRanking30Day = 821; // FIELD_RANKING_30_DAY
   public int FieldRanking60Day = 822; // FIELD_RANKING_60_DAY
   public int FieldRanking120Day = 823; // FIELD_RANKING_120_DAY
   public int FieldIsL1 = 824; // FIELD_IS_L1
   public int FieldIsMd = 825; // FIELD_IS_MD
   public int FieldIsL3 = 826; // FIELD_IS_L3
   public int FieldAccruedDividends = 827; // FIELD_ACCRUED_DIVIDENDS
   public int FieldListType = 828; // FIELD_LIST_TYPE
   public int FieldValueInstrumentSectorCustomListId = 829; // FIELD_VALUE_INSTRUMENT_SECTOR_CUSTOM_LIST_ID
   public int FieldValueInstrumentIndustryCustomListId = 830; // FIELD_VALUE_INSTRUMENT_INDUSTRY_CUSTOM_LIST_ID
   public int FieldCalculatedDrawdown = 831; // FIELD_CALCULATED_DRAWDOWN
   public int FieldMarketCap = 832; // FIELD_MARKET_CAP
   public int FieldAnnouncementDate = 833; // FIELD_ANNOUNCEMENT_DATE
   public int FieldDeclarationDate = 834; // FIELD_DECLARATION_DATE
   public int FieldRecordDate = 835; // FIELD_RECORD_DATE
   public int FieldExDate = 836; // FIELD_EX_DATE
   public int FieldPaymentDate = 837; // FIELD_PAYMENT_DATE
   public int FieldUnit = 838; // FIELD_UNIT
   public int FieldTaxationDetailRate = 839; // FIELD_TAXATIONDETAIL_RATE
   public int FieldIsIgnoreUnfixedList = 840; // FIELD_IS_IGNORE_UNFIXED_LIST
   public int FieldAllowFractionalTrading = 841; // FIELD_ALLOW_FRACTIONAL_TRADING
   public int FieldTradeRouteId = 842; // FIELD_TRADE_ROUTE_ID
   public int FieldInstrumentName = 843; // FIELD_INSTRUMENT_NAME
   public int FieldMarketConsensusPercentType = 844; // FIELD_MARKET_CONSENSUS_PERCENT_TYPE
   public int FieldAlgorithmTopLongTopShortExpertChoice = 845; // FIELD_ALGORITHM_TOP_LONG_TOP_SHORT_EXPERT_CHOICE
   public int FieldWithdrawableOptionsPremium = 846; // FIELD_WITHDRAWABLE_OPTIONS_PREMIUM
   public int FieldFixgatewayId = 847; // FIELD_FIXGATEWAY_ID
   public int FieldLossLimitPerTrade = 848; // FIELD_LOSS_LIMIT_PER_TRADE
   public int FieldProductIsDefault = 849; // FIELD_PRODUCT_IS_DEFAULT
   public int FieldTimeRangeType = 850; // FIELD_TIME_RANGE_TYPE
   public int FieldTimeRangeNumber = 851; // FIELD_TIME_RANGE_NUMBER
   public int FieldAlgorithmContainerType = 852; // FIELD_ALGORITHM_CONTAINER_TYPE
   public int FieldAlgorithmFilterName = 853; // FIELD_ALGORITHM_FILTER_NAME
   public int FieldUnsettledDeposit = 854; // FIELD_UNSETTLED_DEPOSIT
   public int FieldLastChange = 855; // FIELD_LAST_CHANGE
   public int FieldTitle = 856; // FIELD_TITLE
   public int FieldTooltip = 857; // FIELD_TOOLTIP
   public int FieldUrl = 858; // FIELD_URL
   public int FieldBrokerMessageResponseType = 859; // FIELD_BROKER_MESSAGE_RESPONSE_TYPE
   public int FieldShowInSetting = 860; // FIELD_SHOW_IN_SETTING
   public int FieldAllowCustomSlTpTriggerPrice = 861; // FIELD_ALLOW_CUSTOM_SL_TP_TRIGGER_PRICE
   /// <summary>
   /// FieldSlTriggerPrice, FieldTpTriggerPrice and FieldSlTpTriggerPrice (862 to 864) all get the
   /// ByteField factory. By the code, each holds a byte value, not a price.
   /// </summary>
   public int FieldSlTriggerPrice = 862; // FIELD_SL_TRIGGER_PRICE
   public int FieldTpTriggerPrice = 863; // FIELD_TP_TRIGGER_PRICE
   public int FieldSlTpTriggerPrice = 864; // FIELD_SL_TP_TRIGGER_PRICE
   public int FieldColorInFront = 865; // FIELD_COLOR_IN_FRONT
   public int FieldIsUnread = 866; // FIELD_IS_UNREAD
   public int FieldMessageIds = 867; // FIELD_MESSAGE_IDS
   public int FieldShowPopup = 868; // FIELD_SHOW_POPUP
   /// <summary>
   /// At 869 this is the highest tag that has a factory, so after the trim LastFieldIndex is 869
   /// and the factory list holds 870 entries. A new tag may go above it, but it must stay below the
   /// 900 slots the constructor allocates.
   /// </summary>
   public int FieldInstrumentListId = 869; // FIELD_INSTRUMENT_LIST_ID

   // The names the history request (403, TalnoNor/Messages/InstrumentUpdateRequest.cs) and its answers
   // (404 QuoteHistoryRequest, 408 SecurityDataResponse: MessageForBroker.History.cs) give tags of the
   // table: the same value type, and the tags the history-bars request (437) sends the same values by.
   public int Channel = 29; // BarsType: the history type
   /// <summary>
   /// None of the aliases from here down is assigned in the constructor or named in fieldNames.
   /// Each one works only because its value equals an earlier tag. Channel is 29, the same as
   /// BarsType, so CreateField(Channel) builds a ByteField and GetFieldName(Channel) prints
   /// "BARS_TYPE[29]". Changing an alias's number alone makes it pick up whatever factory and name
   /// sit at the new number.
   /// </summary>
   public int Flags = 308; // HISTORY_PERION_TYPE: the period
   /// <summary>
   /// Flags is 308, the same as HistoryPerionType, so it yields an Int16Field and prints as
   /// "HISTORY_PERION_TYPE[308]".
   /// </summary>
   public int ExchangeCode = 151; // EXCHANGE
   /// <summary>
   /// ExchangeCode is 151, the same as Exchange, so CreateField gives a StringField and
   /// GetFieldName prints "EXCHANGE[151]".
   /// </summary>
   public int PortfolioId = 727; // FIELD_PORTFOLIO_SYSTEM_ID
   /// <summary>
   /// PortfolioId is 727, the same as FieldPortfolioSystemId, so it yields an IntField and prints
   /// as "FIELD_PORTFOLIO_SYSTEM_ID[727]".
   /// </summary>
   public int ClientId = 98; // ClientType
   /// <summary>
   /// ClientId is 98, the same as ClientType, so it yields an IntField and prints as
   /// "CLIENT_TYPE[98]".
   /// </summary>
   public int Tradability = 386; // TRADE_SESSION_ID
   /// <summary>
   /// Tradability is 386, the same as TradeSessionId, so it yields an IntField and prints as
   /// "TRADE_SESSION_ID[386]".
   /// </summary>
   public int Level = 200; // SIDE
   /// <summary>
   /// Level is 200, the same as Side, so it yields a ByteField and prints as "SIDE[200]".
   /// </summary>
   public int TradableId = 655; // TRADABLE_INSTRUMENT_ID
   /// <summary>
   /// TradableId is 655, the same as TradableInstrumentId, so it yields a LongField and prints as
   /// "TRADABLE_INSTRUMENT_ID[655]".
   /// </summary>
   public int SecurityId = 25; // InstrumentId
   /// <summary>
   /// SecurityId is 25, the same as InstrumentId, so it yields an IntField and prints as
   /// "INSTRUMENT_ID[25]".
   /// </summary>
   public int Payload = 304; // RAW_BYTES
   /// <summary>
   /// Payload is 304, the same as RawBytes, so it yields a BytesField and prints as
   /// "RAW_BYTES[304]".
   /// </summary>
   public int Active = 364; // QUOTE_HISTORY_DEPTH_LIMIT_REACHED
   /// <summary>
   /// Active is 364 and Tradable is 526. Both numbers map to BoolField, and they print as
   /// "QUOTE_HISTORY_DEPTH_LIMIT_REACHED[364]" and "RESPONCE_END[526]". Because their numbers are
   /// already keys in fieldNames, the static constructor's scan adds nothing for any alias and
   /// writes no console line.
   /// </summary>
   public int Tradable = 526; // RESPONSE END

   /// <summary>
   /// Returns 0 before the trim in the Instance getter finishes, and 869 after a successful trim.
   /// It returns Int32.MaxValue if the trim threw.
   /// </summary>
   public int LastFieldIndex { get { return lastIndex; } }

   /// <summary>
   /// Only the Instance getter sets this field. An object built some other way, for example through
   /// a subclass constructor, keeps 0 here.
   /// </summary>
   private int lastIndex = 0;
   /// <summary>
   /// Each slot holds the factory for the tag equal to its index. The slot stays null when that tag
   /// has no factory. Because the field is protected, a subclass can replace entries. The trim to
   /// 870 entries happens only for the shared object, in the Instance getter.
   /// </summary>
   protected List<FieldFactory> fieldFactories;
   /// <summary>
   /// This field has no initializer. It stays null until the first Instance call, which happens
   /// while the fieldNames static initializer runs.
   /// </summary>
   private static ProtocolFields instance;

   /// <summary>
   /// Instance field initializers run before this body. So every tag field already holds its number
   /// when it is used as an index below.
   /// </summary>
   protected ProtocolFields() {
      // Each local is named after the field class its factory builds, not after the Create method
      // it wraps. Here asBool wraps CreateIntegerField, which returns a BoolField. When checking a
      // mapping, read the return statements of the Create methods further down.
      FieldFactory asBool = new FieldFactory(CreateIntegerField);
      FieldFactory asByte = new FieldFactory(CreateStringField);
      // asDate wraps CreateDecimalField, which returns a DateTimeField. asDouble, on the next
      // line, wraps CreateBooleanField, which returns a DoubleField.
      FieldFactory asDate = new FieldFactory(CreateDecimalField);
      FieldFactory asDouble = new FieldFactory(CreateBooleanField);
      FieldFactory asFloat = new FieldFactory(CreateDateField);
      FieldFactory asGroup = new FieldFactory(CreateTimeField);
      // asInt wraps CreateFloatField, which returns an IntField. asFloat, two lines up, wraps
      // CreateDateField, which returns a FloatField.
      FieldFactory asInt = new FieldFactory(CreateFloatField);
      FieldFactory asLong = new FieldFactory(CreateLongField);
      FieldFactory asShort = new FieldFactory(CreateShortField);
      // asString wraps CreateCharField, which returns a StringField. It is the factory for
      // free-text tags such as Login, Comment and Symbol.
      FieldFactory asString = new FieldFactory(CreateCharField);
      FieldFactory asBlob = new FieldFactory(CreateGroupField);
      FieldFactory asShortBytes = new FieldFactory(CreateRawField);
      FieldFactory asBytes = new FieldFactory(CreateArrayField);
      // asMessage wraps CreateConstantField, which ignores the tag it is given and always builds a
      // MessageField tagged with Group (74).
      FieldFactory asMessage = new FieldFactory(CreateConstantField);
      FieldFactory asCompressed = new FieldFactory(CreateByteField);
      // asPackedDate wraps CreateErrorField, which returns a PackedDateField. asIntArray, on the
      // next line, wraps CreateEnumField, which returns an IntArrayField.
      FieldFactory asPackedDate = new FieldFactory(CreateErrorField);
      FieldFactory asIntArray = new FieldFactory(CreateEnumField);
      // asStringList wraps CreateDoubleField, which returns a StringListField. asLongArray, on the
      // next line, wraps CreateObjectField, which returns a LongArrayField.
      FieldFactory asStringList = new FieldFactory(CreateDoubleField);
      FieldFactory asLongArray = new FieldFactory(CreateObjectField);

      // The list starts as 900 null slots. The List<T> indexer replaces existing slots and never
      // grows the list, so assigning a tag of 900 or more throws ArgumentOutOfRangeException here.
      // Assigning the same slot twice keeps the later factory without any error.
      fieldFactories = new List<FieldFactory>(new FieldFactory[900]);
      // MsgType is 0, so this fills slot 0 with the Int16Field factory.
      fieldFactories[MsgType] = asShort;
      fieldFactories[XmlRequest] = asString;
      // This tag is the only one given an inline delegate rather than one of the shared locals.
      // Its factory, CreateListField, builds a ByteBlockField.
      fieldFactories[GarrivikMessage] = new FieldFactory(CreateListField);
      fieldFactories[Login] = asString;
      fieldFactories[Password] = asString;
      fieldFactories[SessionId] = asString;
      fieldFactories[Id] = asLong;
      fieldFactories[Amount] = asDouble;
      fieldFactories[AmountLong] = asLong;
      fieldFactories[Balance] = asDouble;
      fieldFactories[CloseOrderId] = asLong;
      fieldFactories[OpenOrderId] = asLong;
      fieldFactories[Date] = asDate;
      fieldFactories[Price] = asDouble;
      fieldFactories[Number] = asInt;
      fieldFactories[BoundToOrderId] = asLong;
      fieldFactories[None] = asByte;
      fieldFactories[Comment] = asString;
      fieldFactories[OrderId] = asLong;
      fieldFactories[RequestId] = asInt;
      fieldFactories[LotSize] = asLong;
      fieldFactories[PointSize] = asDouble;
      fieldFactories[Name] = asString;
      fieldFactories[NameExp1] = asString;
      fieldFactories[NameExp2] = asString;
      fieldFactories[InstrumentId] = asInt;
      fieldFactories[FieldInstrumentTypeId] = asInt;
      fieldFactories[TradeMode] = asByte;
      fieldFactories[Description] = asString;
      fieldFactories[BarsType] = asByte;
      fieldFactories[NumberOfShares] = asLong;
      fieldFactories[BeginDayDate] = asDate;
      fieldFactories[EndDayDate] = asDate;
      fieldFactories[RouteList] = asString;
      fieldFactories[TradeRouteList] = asString;
      fieldFactories[MarginType] = asInt;
      fieldFactories[BaseLeverageNeg] = asDouble;
      fieldFactories[BaseLeveragePos] = asDouble;
      fieldFactories[CounterLeverageNeg] = asDouble;
      fieldFactories[CounterLeveragePos] = asDouble;
      fieldFactories[HoldMarginSize] = asDouble;
      fieldFactories[HoldMarginSize10] = asDouble;
      fieldFactories[HoldMarginSize25] = asDouble;
      fieldFactories[HoldMarginSize50] = asDouble;
      fieldFactories[InitMarginSize] = asDouble;
      fieldFactories[InitMarginSize10] = asDouble;
      fieldFactories[InitMarginSize25] = asDouble;
      fieldFactories[InitMarginSize50] = asDouble;
      fieldFactories[IsUseLeverage] = asByte;
      fieldFactories[MarginCoef] = asDouble;
      fieldFactories[SwapBuy] = asDouble;
      fieldFactories[SwapSell] = asDouble;
      fieldFactories[SwapMeasure] = asInt;
      fieldFactories[Type] = asByte;
      fieldFactories[BaseInstrumentId] = asInt;
      fieldFactories[FormulaType] = asInt;
      fieldFactories[StrikeIncrement] = asDouble;
      fieldFactories[StrikeNumbe] = asInt;
      fieldFactories[FirstBaseStrikePrice] = asDouble;
      fieldFactories[StartTime] = asDate;
      fieldFactories[ExpirationPeriodNum] = asInt;
      fieldFactories[ExpirationPeriodDuration] = asInt;
      fieldFactories[ExpDates] = asString;
      fieldFactories[StrikePrices] = asString;
      fieldFactories[MarginMode] = asByte;
      fieldFactories[SpreadMode] = asInt;
      fieldFactories[SpreadMeasure] = asInt;
      fieldFactories[Spread] = asDouble;
      fieldFactories[BidShift] = asDouble;
      fieldFactories[AskShift] = asDouble;
      fieldFactories[IsHedgedMarginSize] = asByte;
      fieldFactories[BeginPreSesDate] = asDate;
      fieldFactories[EndPostSesDate] = asDate;
      fieldFactories[IsOptions] = asBool;
      // Group (74) is the only tag mapped to GroupField. Its number is also reused as the tag of
      // every MessageField that CreateConstantField builds.
      fieldFactories[Group] = asGroup;
      fieldFactories[OrderType] = asByte;
      fieldFactories[OperationType] = asByte;
      fieldFactories[IsUnfixedList] = asBool;
      fieldFactories[IsByBroker] = asBool;
      fieldFactories[Validity] = asByte;
      fieldFactories[ExpDay] = asByte;
      fieldFactories[ExpMonth] = asByte;
      // ExpYear gets Int16Field, while ExpDay and ExpMonth just above get ByteField.
      fieldFactories[ExpYear] = asShort;
      fieldFactories[StrikePrice] = asDouble;
      fieldFactories[OptionType] = asByte;
      fieldFactories[RouteId] = asInt;
      fieldFactories[SlPrice] = asDouble;
      fieldFactories[TpPrice] = asDouble;
      fieldFactories[TrOffset] = asDouble;
      fieldFactories[AccountId] = asInt;
      fieldFactories[UserId] = asInt;
      fieldFactories[ClientOrderId] = asString;
      fieldFactories[SequenceId] = asLong;
      fieldFactories[OrderActionType] = asByte;
      fieldFactories[ProtocolId] = asString;
      fieldFactories[VerificationPassword] = asString;
      fieldFactories[DateOfBuild] = asString;
      fieldFactories[ConnectionMode] = asInt;
      fieldFactories[ClientType] = asInt;
      fieldFactories[Firstname] = asString;
      fieldFactories[Lastname] = asString;
      fieldFactories[Middlename] = asString;
      fieldFactories[StreetAddress] = asString;
      fieldFactories[City] = asString;
      fieldFactories[Country] = asString;
      fieldFactories[Zip] = asString;
      fieldFactories[State] = asString;
      fieldFactories[Accounts] = asString;
      fieldFactories[NeedVerificationPwd] = asBool;
      fieldFactories[PwdExpired] = asBool;
      fieldFactories[TimeZoneOffset] = asInt;
      fieldFactories[SubscriptionType] = asInt;
      fieldFactories[SubscriptionAction] = asByte;
      fieldFactories[SenderId] = asInt;
      fieldFactories[TargetId] = asInt;
      fieldFactories[Text] = asString;
      fieldFactories[Theme] = asString;
      fieldFactories[Source] = asString;
      fieldFactories[LineNumber] = asInt;
      fieldFactories[NewsId] = asLong;
      fieldFactories[Symbol] = asString;
      fieldFactories[Priority] = asInt;
      fieldFactories[IsUppercaseSearch] = asBool;
      fieldFactories[IsContentSearch] = asBool;
      fieldFactories[IsEventSearch] = asBool;
      fieldFactories[LightSubs] = asBool;
      fieldFactories[PositionId] = asLong;
      fieldFactories[CreatedAt] = asDate;
      fieldFactories[ActiveFlag] = asByte;
      fieldFactories[FilledAmount] = asDouble;
      fieldFactories[AverageFilledPrice] = asDouble;
      fieldFactories[OrderGroupId] = asLong;
      fieldFactories[MasterId] = asLong;
      fieldFactories[StopPrice] = asDouble;
      fieldFactories[ReferenceId] = asString;
      fieldFactories[OrderStatus] = asInt;
      fieldFactories[OpenPrice] = asDouble;
      fieldFactories[ClosePrice] = asDouble;
      fieldFactories[Swap] = asDouble;
      fieldFactories[SlOrderId] = asLong;
      fieldFactories[TpOrderId] = asLong;
      fieldFactories[CloseTime] = asDate;
      fieldFactories[Commision] = asDouble;
      fieldFactories[IsTrailing] = asBool;
      fieldFactories[LastOrderId] = asLong;
      fieldFactories[TradeId] = asLong;
      fieldFactories[Pnl] = asDouble;
      fieldFactories[ExtId] = asString;
      fieldFactories[CreatorName] = asString;
      fieldFactories[ExternalPrice] = asDouble;
      fieldFactories[IsBuy] = asBool;
      fieldFactories[Exchange] = asString;
      fieldFactories[IsOpen] = asBool;
      fieldFactories[Range] = asDouble;
      fieldFactories[XmlBody] = asString;
      fieldFactories[ServerIds] = asString;
      fieldFactories[Holidays] = asString;
      fieldFactories[AllowDay] = asBool;
      fieldFactories[AllowGtc] = asBool;
      fieldFactories[AllowGtd] = asBool;
      fieldFactories[AllowIoc] = asBool;
      fieldFactories[AllowMarket] = asBool;
      fieldFactories[AllowMoc] = asBool;
      fieldFactories[AllowStop] = asBool;
      fieldFactories[AllowLimit] = asBool;
      fieldFactories[AllowStopToLimit] = asBool;
      fieldFactories[AllowTrailingStop] = asBool;
      fieldFactories[AllowTradeStatus] = asByte;
      fieldFactories[CommisionPlanId] = asInt;
      fieldFactories[AllowMoo] = asBool;
      fieldFactories[IsMarginCall] = asBool;
      fieldFactories[UnsecureDeviceAccepted] = asBool;
      fieldFactories[GroupId] = asInt;
      fieldFactories[Levrage] = asDouble;
      fieldFactories[Currency] = asString;
      fieldFactories[CrossType] = asByte;
      fieldFactories[CrossInstrumentId] = asInt;
      fieldFactories[BlockedSum] = asDouble;
      fieldFactories[MinChange] = asDouble;
      fieldFactories[TradingLevel] = asDouble;
      fieldFactories[WarningLevel] = asDouble;
      fieldFactories[MarginLevel] = asDouble;
      fieldFactories[BrokerId] = asInt;
      fieldFactories[BeginBalance] = asDouble;
      fieldFactories[LockedForOrders] = asDouble;
      fieldFactories[Comunity] = asString;
      fieldFactories[SubscribePlanId] = asInt;
      fieldFactories[Bid] = asDouble;
      fieldFactories[Ask] = asDouble;
      fieldFactories[BidSize] = asInt;
      fieldFactories[AskSize] = asInt;
      fieldFactories[Open] = asDouble;
      fieldFactories[High] = asDouble;
      fieldFactories[Low] = asDouble;
      fieldFactories[PreClose] = asDouble;
      fieldFactories[LastPrice] = asDouble;
      fieldFactories[VolumeTotal] = asDouble;
      fieldFactories[BidId] = asString;
      fieldFactories[AskId] = asString;
      fieldFactories[QuoteId] = asString;
      fieldFactories[Side] = asByte;
      fieldFactories[Size] = asLong;
      fieldFactories[DayTradeVolume] = asDouble;
      fieldFactories[OnBehalfUserId] = asInt;
      fieldFactories[SuperId] = asInt;
      fieldFactories[SortId] = asInt;
      fieldFactories[IsOpenPriceInMargin] = asBool;
      fieldFactories[IsMaster] = asBool;
      fieldFactories[LastSize] = asDouble;
      fieldFactories[CrossPrice] = asDouble;
      fieldFactories[IsClosed] = asBool;
      fieldFactories[Underlier] = asString;
      fieldFactories[OrderRefId] = asString;
      fieldFactories[Timestamp] = asDate;
      fieldFactories[TextMessageType] = asInt;
      fieldFactories[BrokerIds] = asString;
      fieldFactories[IsLock] = asBool;
      fieldFactories[NewsCategory] = asString;
      fieldFactories[NewPassword] = asString;
      fieldFactories[Mode] = asInt;
      fieldFactories[IsMd5] = asBool;
      fieldFactories[Accs] = asString;
      fieldFactories[InstrumentList] = asString;
      fieldFactories[RulesList] = asString;
      fieldFactories[Reports] = asString;
      fieldFactories[IsPwdExpired] = asBool;
      fieldFactories[Phone] = asString;
      fieldFactories[PhonePwd] = asString;
      fieldFactories[Email] = asString;
      fieldFactories[IsBlocked] = asBool;
      fieldFactories[Value] = asString;
      fieldFactories[Key] = asString;
      fieldFactories[Template] = asString;
      fieldFactories[DerivativePositionId] = asLong;
      fieldFactories[IsDepsit] = asBool;
      fieldFactories[PageNum] = asInt;
      fieldFactories[MaxRow] = asInt;
      fieldFactories[TableName] = asString;
      fieldFactories[BrandingKey] = asString;
      // This slot gets ShortLengthBytesField through asShortBytes.
      fieldFactories[Signature] = asShortBytes;
      fieldFactories[AccState] = asByte;
      fieldFactories[TodayFees] = asDouble;
      fieldFactories[MinimalLot] = asDouble;
      fieldFactories[LotStep] = asDouble;
      // This slot gets BlobField through asBlob.
      fieldFactories[PublicKey] = asBlob;
      fieldFactories[ExpireAt] = asDate;
      fieldFactories[FieldModifiedAmount] = asDouble;
      fieldFactories[AllowFok] = asBool;
      fieldFactories[MaxSelvifenFieldIndex] = asInt;
      fieldFactories[TypeModification] = asBool;
      fieldFactories[AmountModification] = asBool;
      fieldFactories[TifModification] = asBool;
      fieldFactories[PriceModification] = asBool;
      fieldFactories[OperaionTypeModification] = asBool;
      fieldFactories[ExpirationDateModification] = asBool;
      fieldFactories[TifsForOrderTypes] = asString;
      fieldFactories[ClearingSpan] = asString;
      fieldFactories[InvestmentSpan] = asString;
      fieldFactories[ManualConfirm] = asBool;
      fieldFactories[LiquidationLevel] = asDouble;
      fieldFactories[RewardAlgorithm] = asString;
      fieldFactories[RewardFromTotal] = asBool;
      fieldFactories[GovernorAccountId] = asInt;
      fieldFactories[TradingVisible] = asBool;
      fieldFactories[GrossPnl] = asDouble;
      fieldFactories[ReinvestCycles] = asInt;
      fieldFactories[ReinvestProfit] = asBool;
      fieldFactories[SlExpireAt] = asDate;
      fieldFactories[TpExpireAt] = asDate;
      fieldFactories[OrderLinkType] = asInt;
      fieldFactories[ClientOrderIdToLink] = asString;
      fieldFactories[SessionDescr] = asString;
      fieldFactories[SessionBegin] = asDate;
      fieldFactories[SessionEnd] = asDate;
      fieldFactories[SessionType] = asInt;
      fieldFactories[TradeCount] = asInt;
      fieldFactories[CashBalance] = asDouble;
      fieldFactories[Precision] = asByte;
      fieldFactories[RolloverSpan] = asString;
      fieldFactories[PositionCloserSetup] = asString;
      fieldFactories[FundType] = asByte;
      fieldFactories[AccountIdOfUser] = asInt;
      fieldFactories[IsSigned] = asBool;
      fieldFactories[MinimalShareCount] = asLong;
      fieldFactories[MonthAvgGrossPerShare] = asDouble;
      fieldFactories[OpenPrice1Month] = asDouble;
      fieldFactories[OpenPrice3Month] = asDouble;
      fieldFactories[OpenPrice6Month] = asDouble;
      fieldFactories[OpenPrice1Year] = asDouble;
      fieldFactories[AvgDayPriceChange] = asDouble;
      fieldFactories[AvgMonthPriceChange] = asDouble;
      fieldFactories[AnnualGain] = asDouble;
      fieldFactories[AvgExposure] = asDouble;
      fieldFactories[MaxDrawdown] = asDouble;
      fieldFactories[MaxDrawdownDate] = asDate;
      fieldFactories[RecoveryFactor] = asDouble;
      fieldFactories[PayoffRatio] = asDouble;
      fieldFactories[SharpeRatio] = asDouble;
      fieldFactories[ValueAtRisk] = asDouble;
      fieldFactories[SortinoRatioR] = asDouble;
      fieldFactories[SortinoRatioG] = asDouble;
      fieldFactories[ClientOrderGroupId] = asLong;
      fieldFactories[ProfitFactor] = asDouble;
      fieldFactories[Days] = asInt;
      // This slot gets BytesField through asBytes. The same factory serves FieldRawBytesAttachment
      // (711) later in the table.
      fieldFactories[RawBytes] = asBytes;
      fieldFactories[EndTime] = asDate;
      fieldFactories[Version] = asInt;
      fieldFactories[IsCompressed] = asBool;
      fieldFactories[HistoryPerionType] = asShort;
      fieldFactories[Pointer] = asLong;
      fieldFactories[TickCoast] = asDouble;
      fieldFactories[CounterId] = asLong;
      fieldFactories[AllowMamOrders] = asBool;
      fieldFactories[ReservedBalance] = asDouble;
      fieldFactories[IsAutotradeOrder] = asBool;
      fieldFactories[SlTrOffset] = asDouble;
      fieldFactories[HedgedMarginCallCoeff] = asDouble;
      fieldFactories[IsOk] = asBool;
      fieldFactories[UsedMargin] = asDouble;
      fieldFactories[OpenInterest] = asLong;
      fieldFactories[ContractMonthDate] = asDate;
      fieldFactories[LastTradeDate] = asDate;
      fieldFactories[SettlementDate] = asDate;
      fieldFactories[NoticeDate] = asDate;
      fieldFactories[FirstTradeDate] = asDate;
      fieldFactories[AutoCloseDate] = asDate;
      fieldFactories[IndicativeAuctionPrice] = asDouble;
      fieldFactories[ContractDeliveryStatus] = asInt;
      fieldFactories[PerOrderPrice] = asDouble;
      fieldFactories[FreeCommissionAmount] = asDouble;
      fieldFactories[DealerCommission] = asDouble;
      fieldFactories[MaxPerOrder] = asDouble;
      fieldFactories[MinPerOrder] = asDouble;
      fieldFactories[DeliveryMethod] = asString;
      fieldFactories[QuoteRouteId] = asInt;
      fieldFactories[LastAmount] = asDouble;
      fieldFactories[IsContiniousContract] = asBool;
      fieldFactories[ManualConfirmExit] = asBool;
      fieldFactories[CreditValue] = asDouble;
      fieldFactories[ManagerShareCount] = asLong;
      fieldFactories[ManagerCapital] = asDouble;
      fieldFactories[InvestorCount] = asInt;
      fieldFactories[ValuedDateBasis] = asByte;
      fieldFactories[OperationMode] = asByte;
      fieldFactories[BuyInit] = asDouble;
      fieldFactories[BuySupp] = asDouble;
      fieldFactories[SellInit] = asDouble;
      fieldFactories[SellSupp] = asDouble;
      fieldFactories[LogonForTrade] = asBool;
      fieldFactories[QuoteDelay] = asInt;
      fieldFactories[NodeId] = asInt;
      fieldFactories[NodeReportable] = asBool;
      fieldFactories[AddressProtocol] = asByte;
      fieldFactories[IsHostNode] = asBool;
      fieldFactories[NodeLoad] = asInt;
      fieldFactories[LastRolloverTime] = asDate;
      fieldFactories[NextRolloverTime] = asDate;
      fieldFactories[ChangePwdStatus] = asByte;
      fieldFactories[AvailableMargin] = asDouble;
      fieldFactories[MaintanceMargin] = asDouble;
      fieldFactories[DeficiencyMargin] = asDouble;
      fieldFactories[SurplusMargin] = asDouble;
      fieldFactories[IntradayRiskManagement] = asBool;
      fieldFactories[AccountTradeStatus] = asByte;
      fieldFactories[QuoteHistoryDepthLimitReached] = asBool;
      fieldFactories[MaxDailyLossLimit] = asDouble;
      fieldFactories[MaxDayVolume] = asDouble;
      fieldFactories[MaxOrdersPerDay] = asInt;
      fieldFactories[MaxPositions] = asInt;
      fieldFactories[MaxPendingOrders] = asInt;
      fieldFactories[MaxOrderCapital] = asDouble;
      fieldFactories[MaxLot] = asInt;
      fieldFactories[MaxPositionQtyPerSymbol] = asInt;
      fieldFactories[StopTradingReason] = asByte;
      fieldFactories[OpenCrossPrice] = asDouble;
      fieldFactories[UseSameCrossPriceForOpenClose] = asBool;
      fieldFactories[IsDelay] = asBool;
      fieldFactories[DelayPeriod] = asInt;
      fieldFactories[SessionDayTemplate] = asByte;
      fieldFactories[SessionDayPeriod] = asByte;
      fieldFactories[SessionPeriodType] = asByte;
      fieldFactories[SessionSubPeriodType] = asByte;
      fieldFactories[SessiosnIsIntraday] = asBool;
      fieldFactories[SessionAllowedOrderTypes] = asString;
      fieldFactories[SessionAllowedOperations] = asString;
      fieldFactories[DayIndex] = asInt;
      fieldFactories[TradeSessionId] = asInt;
      fieldFactories[InitMarginSizeOvernight] = asDouble;
      fieldFactories[HoldMarginSizeOvernight] = asDouble;
      fieldFactories[InitMarginSizeShort] = asDouble;
      fieldFactories[HoldMarginSizeShort] = asDouble;
      fieldFactories[InitMarginSizeOvernightShort] = asDouble;
      fieldFactories[HoldMarginSizeOvernightShort] = asDouble;
      fieldFactories[UseOvernightMargin] = asBool;
      fieldFactories[UseLongShortMargin] = asBool;
      fieldFactories[AllowOvernightTrading] = asBool;
      fieldFactories[TradeSessionCurrentPeriodId] = asInt;
      fieldFactories[StopoutType] = asInt;
      fieldFactories[DerivativeExpirationTemplate] = asInt;
      fieldFactories[PriceLowLimit] = asDouble;
      fieldFactories[PriceHiLimit] = asDouble;
      fieldFactories[UseDst] = asBool;
      fieldFactories[PriceLimitMesure] = asByte;
      fieldFactories[IsDecreaseOnlyPositionCount] = asBool;
      fieldFactories[DayType] = asByte;
      fieldFactories[ErrorCode] = asShort;
      fieldFactories[FirstClearingTime] = asDate;
      fieldFactories[ContractSize] = asLong;
      fieldFactories[IsRemoved] = asBool;
      fieldFactories[TimeZoneId] = asString;
      fieldFactories[OpenPreMarket] = asDouble;
      fieldFactories[ClosePostMarket] = asDouble;
      fieldFactories[HighGeneral] = asDouble;
      fieldFactories[LowGeneral] = asDouble;
      fieldFactories[Ticks] = asLong;
      fieldFactories[TicksPreMarket] = asLong;
      fieldFactories[TicksPostMarket] = asLong;
      fieldFactories[VolumePreMarket] = asDouble;
      fieldFactories[VolumePostMarket] = asDouble;
      fieldFactories[IsInvestor] = asBool;
      fieldFactories[AccountOperationId] = asLong;
      fieldFactories[OwnerType] = asInt;
      fieldFactories[Volume] = asDouble;
      fieldFactories[BidVolume] = asDouble;
      fieldFactories[AskVolume] = asDouble;
      fieldFactories[CommissionType] = asByte;
      fieldFactories[CommissionPaymentType] = asByte;
      fieldFactories[CounterAccountId] = asInt;
      fieldFactories[CommissionActivateIb] = asBool;
      fieldFactories[ApplyOpertionType] = asString;
      fieldFactories[FromAmount] = asInt;
      fieldFactories[ToAmount] = asInt;
      fieldFactories[CommissionValue] = asDouble;
      fieldFactories[CommissionForTransferValue] = asDouble;
      fieldFactories[SpreadPlanId] = asInt;
      fieldFactories[SettlementPrice] = asDouble;
      fieldFactories[PrevSettlementPrice] = asDouble;
      fieldFactories[MainClosePrice] = asDouble;
      fieldFactories[Interest] = asDouble;
      fieldFactories[AssetId] = asInt;
      fieldFactories[AccountType] = asByte;
      fieldFactories[Turnover] = asDouble;
      fieldFactories[DeliveryMethodId] = asByte;
      fieldFactories[IsNewsRoute] = asBool;
      fieldFactories[SettlementCrossPrice] = asDouble;
      fieldFactories[NodeFreeConnections] = asInt;
      // CreateField(446) returns a MessageField whose tag is 74, because CreateConstantField
      // ignores the id it receives.
      fieldFactories[LongGroup] = asMessage;
      fieldFactories[Rebates] = asDouble;
      fieldFactories[TodayRebates] = asDouble;
      fieldFactories[EnableCall] = asBool;
      fieldFactories[EnablePut] = asBool;
      fieldFactories[UnderlierDate] = asDate;
      fieldFactories[ExerciseStyle] = asByte;
      fieldFactories[CheckIntrinsicValue] = asDouble;
      fieldFactories[UnderlierType] = asByte;
      fieldFactories[ExchangeId] = asInt;
      fieldFactories[AllowInterMonthSpread] = asBool;
      fieldFactories[AllowInterCommoditySpreadCharge] = asBool;
      fieldFactories[AllowDeliveryMonthSpreadCharge] = asBool;
      fieldFactories[MdSource] = asString;
      fieldFactories[CounterOrderId] = asLong;
      fieldFactories[ConnectionTypeMain] = asInt;
      fieldFactories[InvestorId] = asInt;
      fieldFactories[IsShortable] = asBool;
      fieldFactories[CommissionMinValue] = asDouble;
      fieldFactories[CommissionMaxValue] = asDouble;
      fieldFactories[CrossMarkupMeasure] = asInt;
      fieldFactories[CrossMarkup] = asDouble;
      fieldFactories[CrossPlanId] = asLong;
      fieldFactories[ActivateMamFee] = asBool;
      fieldFactories[MamFeeCounteraccount] = asInt;
      fieldFactories[MamFeeCurrencyId] = asInt;
      fieldFactories[MamAccountPerformanceFee] = asDouble;
      fieldFactories[MamAccountManagementFee] = asDouble;
      fieldFactories[MamAccountManagementFeeType] = asByte;
      fieldFactories[PriceTypeForRisk] = asByte;
      fieldFactories[AccountVisibilityFlag] = asInt;
      fieldFactories[ClientPanelId] = asByte;
      fieldFactories[IndicativeAuctionVolume] = asDouble;
      fieldFactories[QuoteHistoryLimitReached] = asBool;
      fieldFactories[ExecutionType] = asByte;
      fieldFactories[MarkupFormulaType] = asByte;
      fieldFactories[RiskPlanId] = asLong;
      fieldFactories[UpdateTypeFlag] = asByte;
      fieldFactories[TradingPositionType] = asByte;
      fieldFactories[MaturityDate] = asDate;
      fieldFactories[UseExpiredDateOnTicker] = asBool;
      fieldFactories[TotalGain] = asDouble;
      fieldFactories[AbsTotalGain] = asDouble;
      fieldFactories[AbsAnnualGain] = asDouble;
      fieldFactories[BlockTrading] = asBool;
      fieldFactories[HiOpenInterest] = asLong;
      fieldFactories[LowOpenInterest] = asLong;
      fieldFactories[LastTradedTime] = asLong;
      fieldFactories[AvgTradedPrice] = asDouble;
      fieldFactories[TotalBuyQty] = asDouble;
      fieldFactories[TotalSellQty] = asDouble;
      fieldFactories[AuctionNumber] = asShort;
      fieldFactories[AuctionStatus] = asShort;
      fieldFactories[InitiatorType] = asShort;
      fieldFactories[InitiatorPrice] = asDouble;
      fieldFactories[InitiatorQty] = asLong;
      fieldFactories[OrderIsWasManual] = asBool;
      fieldFactories[ContractId] = asLong;
      fieldFactories[NumbersOfOrders] = asInt;
      fieldFactories[InterestsOnBalancePlanId] = asLong;
      fieldFactories[DateFormat] = asString;
      fieldFactories[OptionsUseLongCp] = asBool;
      fieldFactories[OptionsSeparator] = asString;
      fieldFactories[OptionsUseDesc] = asBool;
      fieldFactories[DisclosedQuantity] = asDouble;
      fieldFactories[SwapPlanId] = asLong;
      fieldFactories[ChargingPlanId] = asLong;
      fieldFactories[ExternalOrderId] = asString;
      fieldFactories[ExternalOrderStatus] = asInt;
      fieldFactories[FiftyTwoWeekHighPrice] = asDouble;
      fieldFactories[FiftyTwoWeekLowPrice] = asDouble;
      fieldFactories[BarsTypeChart] = asByte;
      fieldFactories[InstrumentBarType] = asByte;
      fieldFactories[SpreadType] = asByte;
      fieldFactories[SpreadOrderValue] = asDouble;
      fieldFactories[SpreadOrderMeasure] = asByte;
      fieldFactories[UseUnsettledProfit] = asBool;
      fieldFactories[UnsettledProfit] = asDouble;
      fieldFactories[UnsettledLoss] = asDouble;
      // This slot gets CompressedBytesField through asCompressed.
      fieldFactories[CompressedData] = asCompressed;
      fieldFactories[ResponceEnd] = asBool;
      fieldFactories[AssetId2] = asInt;
      fieldFactories[MaxPendingOrdersValue] = asInt;
      fieldFactories[VarCoeff] = asDouble;
      fieldFactories[UseVarOnlyIntraday] = asBool;
      fieldFactories[VarCoeffApplying] = asByte;
      fieldFactories[UseUnsettledProfitForStocks] = asBool;
      fieldFactories[AssetName] = asString;
      fieldFactories[TransactTime] = asDate;
      fieldFactories[DayBarUpdateMode] = asInt;
      fieldFactories[CommissionMinTradedValue] = asDouble;
      fieldFactories[CommissionFinalValue] = asDouble;
      fieldFactories[MaturityDateValue] = asDate;
      fieldFactories[FaceValue] = asLong;
      // This line and YieldRateValue, two lines down, are the two uses of asFloat, each building a
      // FloatField.
      fieldFactories[CouponRateValue] = asFloat;
      fieldFactories[CouponCycleValue] = asInt;
      fieldFactories[YieldRateValue] = asFloat;
      fieldFactories[SourceId] = asShort;
      // This slot gets PackedDateField through asPackedDate.
      fieldFactories[DerivativeDateType] = asPackedDate;
      fieldFactories[SourceBuyerSellerId] = asInt;
      fieldFactories[MaxWeeklyLossLimit] = asDouble;
      fieldFactories[TrailingDrawdownLevel] = asDouble;
      fieldFactories[TotalMaxPositionQty] = asDouble;
      fieldFactories[SubscriptionPeriodicity] = asByte;
      fieldFactories[ClientShowMode] = asInt;
      fieldFactories[QuotingType] = asByte;
      fieldFactories[TwoFaType] = asByte;
      fieldFactories[CurrentDailyLoss] = asDouble;
      fieldFactories[CurrentWeeklyLoss] = asDouble;
      fieldFactories[Params] = asString;
      fieldFactories[SlPriceType] = asByte;
      fieldFactories[TpPriceType] = asByte;
      fieldFactories[FieldQuoteType] = asByte;
      fieldFactories[StockReq] = asDouble;
      fieldFactories[PaperStockReq] = asDouble;
      fieldFactories[CommissionTypeForTransfer] = asByte;
      fieldFactories[CommissionTypeForWithdrawal] = asByte;
      fieldFactories[TransferCommissionPercentage] = asDouble;
      fieldFactories[WithdrawalCommissionPercentage] = asDouble;
      fieldFactories[TransferCommissionFixedFee] = asDouble;
      fieldFactories[WithdrawalCommissionFixedFee] = asDouble;
      fieldFactories[TransferCommissionCurrencyId] = asInt;
      fieldFactories[WithdrawalCommissionCurrencyId] = asInt;
      fieldFactories[TransferCommissionMinFee] = asDouble;
      fieldFactories[WithdrawalCommissionMinFee] = asDouble;
      fieldFactories[TransferCommissionMaxFee] = asDouble;
      fieldFactories[WithdrawalCommissionMaxFee] = asDouble;
      fieldFactories[TransferCommCounterAccountId] = asInt;
      fieldFactories[WithdrawalCommCounterAccountId] = asInt;
      fieldFactories[AccruedInterest] = asDouble;
      fieldFactories[IssueDate] = asDate;
      fieldFactories[UnsettledNegativePremium] = asDouble;
      fieldFactories[UnsettledPositivePremium] = asDouble;
      fieldFactories[UnsettledPremiumFromOpenSell] = asDouble;
      fieldFactories[PremiumFromOpenSell] = asDouble;
      fieldFactories[FieldIsActive] = asBool;
      fieldFactories[FieldIsActivated] = asBool;
      fieldFactories[UnsettledNegativeCashForStocks] = asDouble;
      fieldFactories[UnsettledPositiveCashForStocks] = asDouble;
      fieldFactories[OptionTradingStyle] = asByte;
      fieldFactories[ProductType] = asByte;
      fieldFactories[UnusedUnsettledNegativePremium] = asDouble;
      fieldFactories[UnusedPremiumFromOpenSell] = asDouble;
      fieldFactories[UnusedUnsettledNegativeCashForStocks] = asDouble;
      fieldFactories[CreditForSell] = asDouble;
      fieldFactories[LiquidityRate] = asDouble;
      fieldFactories[TotalQuantity] = asDouble;
      fieldFactories[TotalQuantityForMarginAvailable] = asDouble;
      fieldFactories[CalculationMethod] = asByte;
      fieldFactories[TodayTradedQty] = asDouble;
      fieldFactories[AssetSharesNames] = asString;
      fieldFactories[StocksLiquidity] = asDouble;
      fieldFactories[TradingSignalId] = asLong;
      fieldFactories[TradingSystemId] = asLong;
      fieldFactories[TradingSignalTitle] = asString;
      fieldFactories[TradingStrategySubscriptionStatus] = asByte;
      fieldFactories[FieldTradingSignalLifetime] = asInt;
      fieldFactories[TradingSignalScreenAddress] = asString;
      fieldFactories[TradingSignalTime] = asDate;
      fieldFactories[TradingSignalExpTime] = asDate;
      fieldFactories[TradingSystemCompanyName] = asString;
      fieldFactories[TradingSystemRiskDisclosure] = asString;
      fieldFactories[TradingSystemAmount1] = asInt;
      fieldFactories[TradingSystemAmount2] = asInt;
      fieldFactories[TradingSystemAmount3] = asInt;
      fieldFactories[TradingSignalIsAggressive] = asBool;
      fieldFactories[TradingStrategyActiveSubscriptions] = asInt;
      fieldFactories[TradingStrategySignalsPosted] = asInt;
      fieldFactories[MaxUnrealizedLossLimit] = asDouble;
      fieldFactories[SourceExtId] = asString;
      fieldFactories[NotUsed] = asBool;
      fieldFactories[UseInVat] = asBool;
      fieldFactories[VolumePercentage] = asDouble;
      fieldFactories[HistorySourceType] = asInt;
      fieldFactories[LastHistoryChangeDate] = asDate;
      fieldFactories[TradingUnlockLogic] = asByte;
      fieldFactories[TradingUnlockMessageResponse] = asBool;
      fieldFactories[QuotesLimit] = asInt;
      fieldFactories[SortOrder] = asByte;
      fieldFactories[TradeSessionStatusId] = asInt;
      fieldFactories[ExchangeSessionName] = asString;
      fieldFactories[AssetTradingMode] = asByte;
      fieldFactories[MaxTrailingDrawdown] = asDouble;
      fieldFactories[OptionContractId] = asLong;
      // MessageCode gets the IntArrayField factory, the same one used for RouteIds, TradeRouteIds,
      // FieldInstrumentIds and FieldInstrumentGroupIds.
      fieldFactories[MessageCode] = asIntArray;
      fieldFactories[NotUsed2] = asBool;
      fieldFactories[MaxOrderAmount] = asInt;
      fieldFactories[ValueDate] = asDate;
      fieldFactories[RiskWarnLevel] = asByte;
      fieldFactories[LastHistoryChangeSequenceNum] = asLong;
      fieldFactories[PowerOfAttorneyUserId] = asLong;
      fieldFactories[OrderAlgorithm] = asByte;
      fieldFactories[LastTradeDateValue] = asDate;
      fieldFactories[ReferencePrice] = asDouble;
      fieldFactories[UnsettledLossAvailableForWithdrawal] = asDouble;
      fieldFactories[OptionPremiumReq] = asDouble;
      fieldFactories[Lang] = asString;
      fieldFactories[OrderReceivedBy] = asInt;
      fieldFactories[TradedValue] = asDouble;
      fieldFactories[OffExchangeVolume] = asDouble;
      fieldFactories[OffExchangeValue] = asDouble;
      fieldFactories[Success] = asBool;
      fieldFactories[FmaskedName] = asString;
      // This line and the next give KeyboardLetters and KeyboardValues the StringListField
      // factory.
      fieldFactories[KeyboardLetters] = asStringList;
      fieldFactories[KeyboardValues] = asStringList;
      fieldFactories[UserNodeIp] = asString;
      fieldFactories[TokenId] = asString;
      fieldFactories[VerificationError] = asString;
      fieldFactories[ExtResource] = asByte;
      fieldFactories[TradableInstrumentId] = asLong;
      fieldFactories[UseUnsettledStockOperationInWa] = asBool;
      fieldFactories[UseProfitAndUnsettledPnlInWa] = asBool;
      fieldFactories[ValuationType] = asByte;
      fieldFactories[ValuationTypeForShorts] = asByte;
      fieldFactories[MarginMarketValue] = asDouble;
      fieldFactories[MarginTradedBalance] = asDouble;
      fieldFactories[ShortTradedBalance] = asDouble;
      fieldFactories[MarginEquity] = asDouble;
      fieldFactories[SmaEquity] = asDouble;
      fieldFactories[WithdrawableCashForStocks] = asDouble;
      fieldFactories[WithdrawableUnsettledPnl] = asDouble;
      fieldFactories[UseUnsettledNegativeStockOperationInWa] = asBool;
      fieldFactories[UseUnsettledPositiveStockOperationInWa] = asBool;
      fieldFactories[UseUnsettledProfitInWa] = asBool;
      fieldFactories[UseNonSslConnectionsForQuotesAndHistory] = asBool;
      fieldFactories[NodeState] = asByte;
      fieldFactories[VerificationDescription] = asString;
      fieldFactories[VerificationType] = asString;
      fieldFactories[MaxDrawdownLevel] = asDouble;
      fieldFactories[AuctionEndTime] = asString;
      fieldFactories[SuperPositionId] = asLong;
      fieldFactories[Isin] = asString;
      fieldFactories[RouteIds] = asIntArray;
      fieldFactories[TradeRouteIds] = asIntArray;
      fieldFactories[UnderlierContractTradableInstrumentId] = asLong;
      fieldFactories[AccessToken] = asString;
      fieldFactories[InfoMsgType] = asString;
      fieldFactories[Content] = asStringList;
      fieldFactories[UseUnsettledCollateralInMa] = asBool;
      fieldFactories[UseUnsettledCollateralInWa] = asBool;
      fieldFactories[UnsettledCollateral] = asDouble;
      fieldFactories[WithdrawableUnsettledCollateral] = asDouble;
      fieldFactories[Collateral] = asDouble;
      fieldFactories[FieldAccessTokenLifeTime] = asLong;
      fieldFactories[FieldRefreshToken] = asString;
      fieldFactories[FieldRefreshTokenLifeTime] = asLong;
      fieldFactories[FieldRemainingQty] = asDouble;
      fieldFactories[FieldRemainingQtySide] = asInt;
      fieldFactories[FieldAlgorithmId] = asLong;
      fieldFactories[FieldAlgorithmType] = asInt;
      fieldFactories[FieldAlgorithmName] = asString;
      fieldFactories[FieldAlgorithmStatus] = asInt;
      fieldFactories[FieldMdExchangeName] = asString;
      fieldFactories[FieldTradeExchangeName] = asString;
      fieldFactories[FieldAlgorithmTop] = asInt;
      fieldFactories[FieldInterestChange] = asDouble;
      fieldFactories[FieldBehavior] = asInt;
      fieldFactories[FieldAbsoluteChange] = asDouble;
      fieldFactories[FieldHighLowEvent] = asInt;
      fieldFactories[FieldBrokerName] = asString;
      fieldFactories[FieldCurrencyId] = asInt;
      fieldFactories[FieldExtName] = asString;
      fieldFactories[FieldStatus] = asInt;
      fieldFactories[FieldRestriction] = asInt;
      fieldFactories[FieldIsOverridden] = asBool;
      fieldFactories[FieldRawBytesAttachment] = asBytes;
      fieldFactories[FieldAttachmentMetadata] = asString;
      fieldFactories[FieldTradingSignalAttachmentAddress] = asString;
      fieldFactories[FieldIsTradingSignalNotSeen] = asBool;
      fieldFactories[FieldPositionCloseOnly] = asBool;
      fieldFactories[FieldBrandingId] = asInt;
      fieldFactories[FieldWaivedMargin] = asDouble;
      fieldFactories[FieldIsTechnicalReport] = asBool;
      fieldFactories[FieldIsAllowListedMessage] = asBool;
      fieldFactories[FieldValueInstrumentIndustry] = asString;
      fieldFactories[FieldValueInstrumentSector] = asString;
      fieldFactories[FieldExecutionVenue] = asString;
      fieldFactories[FieldTradingExchange] = asString;
      fieldFactories[FieldMarketDataExchange] = asString;
      fieldFactories[FieldCountryId] = asInt;
      fieldFactories[FieldBrokerMessageResponseCases] = asStringList;
      fieldFactories[FieldPortfolioSystemId] = asInt;
      fieldFactories[FieldPortfolioModelId] = asInt;
      fieldFactories[FieldPercent] = asDouble;
      fieldFactories[FieldReportId] = asInt;
      fieldFactories[FieldWarningMargin] = asDouble;
      fieldFactories[FieldMarginBeforeWarning] = asDouble;
      fieldFactories[FieldWarnMarginSize] = asDouble;
      fieldFactories[FieldWarnMarginSizeShort] = asDouble;
      fieldFactories[FieldWarnMarginSizeOvernight] = asDouble;
      fieldFactories[FieldWarnMarginSizeOvernightShort] = asDouble;
      fieldFactories[FieldInitialMarginWithoutWaived] = asDouble;
      fieldFactories[SlLimitPrice] = asDouble;
      fieldFactories[FieldMobileDeviceId] = asString;
      fieldFactories[FieldSortedMd] = asBool;
      fieldFactories[FieldMdOrderId] = asInt;
      fieldFactories[FieldSubId] = asShort;
      fieldFactories[FieldSubIdDate] = asLong;
      fieldFactories[FieldPrevMdOrderId] = asInt;
      fieldFactories[FieldInstrumentLogoAddress] = asString;
      fieldFactories[FieldTimeOffset] = asInt;
      fieldFactories[FieldCustodialPlanId] = asLong;
      fieldFactories[FieldCustodialFee] = asDouble;
      fieldFactories[FieldCustodialMeasure] = asInt;
      fieldFactories[FieldOptionExerciseStatus] = asByte;
      fieldFactories[FieldShortPositionInterest] = asDouble;
      fieldFactories[FieldDailyAvailableForShort] = asDouble;
      fieldFactories[FieldTotalReturn] = asDouble;
      fieldFactories[FieldPushNotificationToken] = asString;
      fieldFactories[FieldFingerprint] = asString;
      fieldFactories[FieldAttributes] = asString;
      fieldFactories[FieldAllowWithdrawUnrealizedProfit] = asBool;
      fieldFactories[FieldAlertType] = asByte;
      fieldFactories[FieldAlertCondition] = asByte;
      fieldFactories[FieldAlertValue] = asDouble;
      fieldFactories[FieldAlertImportance] = asByte;
      fieldFactories[FieldAlertAfterExecute] = asByte;
      fieldFactories[FieldAlertAction] = asByte;
      fieldFactories[FieldAlertNotification] = asInt;
      fieldFactories[FieldAlertId] = asLong;
      fieldFactories[FieldAlertEvent] = asByte;
      fieldFactories[FieldAlertStatus] = asByte;
      fieldFactories[FieldAlertCommand] = asByte;
      fieldFactories[FieldDayTraderPattern] = asBool;
      fieldFactories[FieldDayTraderPatternProtection] = asBool;
      fieldFactories[FieldAvailableDayTrades] = asInt;
      fieldFactories[FieldUseSettledCashForStocksForOpenedPositionsInMa] = asBool;
      fieldFactories[FieldUseSettledCollateralForOpenedPositionInMa] = asBool;
      fieldFactories[FieldUnusedSettledCashForStocks] = asDouble;
      fieldFactories[FieldUnusedSettledCollateral] = asDouble;
      fieldFactories[FieldSaveQuotesHistory] = asBool;
      fieldFactories[FieldIsTokenExpired] = asBool;
      fieldFactories[FieldUseOvernightKoefficientForWaCalculation] = asBool;
      fieldFactories[FieldUnusedIntradayInitialMargin] = asDouble;
      fieldFactories[FieldUsedOvernightInitialMarginForIntraday] = asDouble;
      fieldFactories[FieldUseSessionPeriod] = asBool;
      fieldFactories[FieldIsSnapshot] = asBool;
      // This slot gets LongArrayField through asLongArray. FieldMessageIds (867) uses the same
      // factory.
      fieldFactories[FieldTradableInstrumentIds] = asLongArray;
      fieldFactories[FieldProductId] = asInt;
      fieldFactories[FieldProductProPrice] = asDouble;
      fieldFactories[FieldProductNonProPrice] = asDouble;
      fieldFactories[FieldProductHasDocuments] = asBool;
      fieldFactories[FieldProductRequestStatus] = asByte;
      fieldFactories[FieldDocumentId] = asInt;
      fieldFactories[FieldDocumentContent] = asString;
      fieldFactories[FieldProductRequestType] = asByte;
      fieldFactories[FieldProductRequestTime] = asLong;
      fieldFactories[FieldExternalAccount] = asString;
      fieldFactories[FieldProductCategory] = asString;
      fieldFactories[FieldProductBasisType] = asByte;
      fieldFactories[FieldInstrumentIds] = asIntArray;
      fieldFactories[FieldInstrumentGroupIds] = asIntArray;
      fieldFactories[FieldTradingExchanges] = asStringList;
      fieldFactories[FieldAccountStatusReason] = asString;
      fieldFactories[FieldMinimalProjectedBalance] = asDouble;
      fieldFactories[FieldPdtConfirmationMode] = asByte;
      fieldFactories[FieldPdtConfirmation] = asByte;
      fieldFactories[FieldOperationType2] = asShort;
      fieldFactories[FieldBidVenue] = asShort;
      fieldFactories[FieldAskVenue] = asShort;
      fieldFactories[FieldVenue] = asShort;
      fieldFactories[FieldIsDataSource] = asBool;
      fieldFactories[FieldDataSourceTrInstrId] = asLong;
      fieldFactories[FieldDataSourceRouteId] = asInt;
      fieldFactories[FieldTargetTrInstrId] = asLong;
      fieldFactories[FieldExternalLinkUrl] = asString;
      fieldFactories[FieldExternalLinkClientUseInternalBrowser] = asBool;
      fieldFactories[FieldExternalResource] = asInt;
      fieldFactories[FieldExternalLinkParameters] = asString;
      fieldFactories[FieldCorpActionType] = asByte;
      fieldFactories[FieldBeginProjectedBalance] = asDouble;
      fieldFactories[FieldUploadedAmount] = asDouble;
      fieldFactories[FieldCashOrderQty] = asDouble;
      fieldFactories[FieldMinPasswordLength] = asInt;
      fieldFactories[FieldFirstDayChange] = asDouble;
      fieldFactories[FieldRanking30Day] = asDouble;
      fieldFactories[FieldRanking60Day] = asDouble;
      fieldFactories[FieldRanking120Day] = asDouble;
      fieldFactories[FieldIsL1] = asBool;
      fieldFactories[FieldIsMd] = asBool;
      fieldFactories[FieldIsL3] = asBool;
      fieldFactories[FieldAccruedDividends] = asDouble;
      fieldFactories[FieldListType] = asInt;
      fieldFactories[FieldValueInstrumentSectorCustomListId] = asInt;
      fieldFactories[FieldValueInstrumentIndustryCustomListId] = asInt;
      fieldFactories[FieldCalculatedDrawdown] = asDouble;
      fieldFactories[FieldMarketCap] = asDouble;
      fieldFactories[FieldAnnouncementDate] = asDate;
      fieldFactories[FieldDeclarationDate] = asDate;
      fieldFactories[FieldRecordDate] = asDate;
      fieldFactories[FieldExDate] = asDate;
      fieldFactories[FieldPaymentDate] = asDate;
      fieldFactories[FieldUnit] = asString;
      fieldFactories[FieldTaxationDetailRate] = asDouble;
      fieldFactories[FieldIsIgnoreUnfixedList] = asBool;
      fieldFactories[FieldAllowFractionalTrading] = asBool;
      fieldFactories[FieldTradeRouteId] = asInt;
      fieldFactories[FieldInstrumentName] = asString;
      fieldFactories[FieldMarketConsensusPercentType] = asInt;
      fieldFactories[FieldAlgorithmTopLongTopShortExpertChoice] = asBool;
      fieldFactories[FieldWithdrawableOptionsPremium] = asDouble;
      fieldFactories[FieldFixgatewayId] = asInt;
      fieldFactories[FieldLossLimitPerTrade] = asDouble;
      fieldFactories[FieldProductIsDefault] = asBool;
      fieldFactories[FieldTimeRangeType] = asByte;
      fieldFactories[FieldTimeRangeNumber] = asInt;
      fieldFactories[FieldAlgorithmContainerType] = asByte;
      fieldFactories[FieldAlgorithmFilterName] = asString;
      fieldFactories[FieldUnsettledDeposit] = asDouble;
      fieldFactories[FieldLastChange] = asDouble;
      fieldFactories[FieldTitle] = asString;
      fieldFactories[FieldTooltip] = asString;
      fieldFactories[FieldUrl] = asString;
      fieldFactories[FieldBrokerMessageResponseType] = asByte;
      fieldFactories[FieldShowInSetting] = asBool;
      fieldFactories[FieldAllowCustomSlTpTriggerPrice] = asBool;
      fieldFactories[FieldSlTriggerPrice] = asByte;
      fieldFactories[FieldTpTriggerPrice] = asByte;
      fieldFactories[FieldSlTpTriggerPrice] = asByte;
      fieldFactories[FieldColorInFront] = asString;
      fieldFactories[FieldIsUnread] = asBool;
      fieldFactories[FieldMessageIds] = asLongArray;
      fieldFactories[FieldShowPopup] = asBool;
      // This is the highest slot assigned, 869. Everything from 870 to 899 stays null until the
      // Instance getter trims it away.
      fieldFactories[FieldInstrumentListId] = asInt;
   }

   /*----------------- TABLE OF FIELD NAMES -------------------*/
   private static Dictionary<int,string> fieldNames = CreateFieldNames();
   /// <summary>
   /// This is the upper limit for the number-only names the static constructor adds. It is
   /// initialized after fieldNames, but only the static constructor reads it, and by then its value
   /// is 1000.
   /// </summary>
   private static readonly int maxFieldNumber = 1000;
   /// <summary>
   /// This body runs after all static field initializers, including responseCodeNames and
   /// eventNames declared further down, so both dictionaries already exist. The catch discards any
   /// exception. A failure in one loop skips the loops after it, and those tables keep only what
   /// was added so far. Their lookups then return bare numbers.
   /// </summary>
   static ProtocolFields() {try{
      // This returns the object already built while fieldNames was being initialized; it does not
      // create a second one.
      var f = Instance;
      // field tag list from direct integer tags list
      foreach (var fieldInfo in typeof(ProtocolFields).GetFields(
         System.Reflection.BindingFlags.Public |
         System.Reflection.BindingFlags.DeclaredOnly |
         System.Reflection.BindingFlags.Instance |
         System.Reflection.BindingFlags.GetField)) {
         // The binding flags select public instance fields declared on ProtocolFields itself,
         // which are the tag fields and the aliases. Protected fieldFactories, private lastIndex,
         // static fields and constants are not returned. GetValue returns each int boxed.
         var value = fieldInfo.GetValue(f);
         // Only boxed int values pass this check. Every public instance field declared in this
         // class is an int, so each tag and alias reaches the check below.
         if (value!=null && value is int) {
            int tag = (int)value;
            // This adds a name only for numbers missing from fieldNames that are below 1000.
            // Suppose a new tag field set to 870 has no name entry. It would be named "870", and
            // GetFieldName(870) would return "870[870]". Numbers already present, including every
            // alias, are left alone.
            if (!fieldNames.ContainsKey(tag)  &&  tag<maxFieldNumber) {
               fieldNames.Add(tag, tag.ToString());
               // One console line is written for each tag added this way. It appears once, during
               // type initialization, and helps spot tags missing from CreateFieldNames.
               Console.WriteLine("FFieldNamesList dosen't contain the field number: " + tag.ToString());
            }
         }
      }
      // server response code names
      foreach (var fieldInfo in typeof(TalnoNor.Messages.TradeMessageBase).GetFields(
         System.Reflection.BindingFlags.NonPublic |
         System.Reflection.BindingFlags.Static |
         System.Reflection.BindingFlags.Public |
         System.Reflection.BindingFlags.FlattenHierarchy |
         System.Reflection.BindingFlags.GetField)) {
         // GetValue(null) reads static fields, including constants. FlattenHierarchy adds public
         // and protected static fields of base classes; private static fields of base classes are
         // not returned.
         var value = fieldInfo.GetValue(null);
         if (value!=null && value is int) {
            int code = (int)value;
            // Replace removes every occurrence, and "CODE_SELVIFEN_" is removed first. So a field
            // named CODE_SELVIFEN_X becomes "X". Removing "CODE_" first would leave "SELVIFEN_X".
            // The indexer overwrites on a repeated code, and GetFields returns fields in no fixed
            // order, so which name wins for a shared code is not fixed.
            responseCodeNames[code] = fieldInfo.Name.Replace("CODE_SELVIFEN_","").Replace("CODE_","");
         }
      }
      // event code names
      var events = new FieldSet();
      // This scan takes only public static fields declared on FieldSet itself. Unlike the
      // response-code scan, it leaves out inherited and non-public fields.
      foreach (var fieldInfo in typeof(FieldSet).GetFields(
         System.Reflection.BindingFlags.Static |
         System.Reflection.BindingFlags.Public |
         System.Reflection.BindingFlags.DeclaredOnly |
         System.Reflection.BindingFlags.GetField)) {
         var value = fieldInfo.GetValue(events);
         if (value!=null && value is int) {
            int code = (int)value;
            // The field name is stored unchanged, with no prefix removed. A repeated code keeps
            // whichever name is reflected last.
            eventNames[code] = fieldInfo.Name;
         }
      }
   } catch (Exception) {
   }}

   /// <summary>
   /// Each Create method wraps one constructor and passes the tag through unchanged, except
   /// CreateConstantField. The method names do not match the classes they build: CreateIntegerField
   /// yields a BoolField and CreateStringField a ByteField. The factory locals in the constructor
   /// are named after the class built.
   /// </summary>
   protected FieldBase CreateIntegerField(short id) {return new BoolField(id);}
   protected FieldBase CreateStringField(short id) {return new ByteField(id);}
   /// <summary>
   /// Yields a DateTimeField. This is the factory for every tag assigned asDate, such as Date,
   /// Timestamp and ExpireAt.
   /// </summary>
   protected FieldBase CreateDecimalField(short id) {return new DateTimeField(id);}
   /// <summary>
   /// Yields a DoubleField. This is the factory behind asDouble, the most common numeric factory in
   /// the table, used by Price, Amount and Balance.
   /// </summary>
   protected FieldBase CreateBooleanField(short id) {return new DoubleField(id);}
   protected FieldBase CreateDateField(short id) {return new FloatField(id);}
   protected FieldBase CreateTimeField(short id) {return new GroupField(id);}
   /// <summary>
   /// Yields an IntField. This is the factory for asInt tags such as InstrumentId, AccountId and
   /// RequestId.
   /// </summary>
   protected FieldBase CreateFloatField(short id) {return new IntField(id);}
   protected FieldBase CreateLongField(short id) {return new LongField(id);}
   protected FieldBase CreateShortField(short id) {return new Int16Field(id);}
   /// <summary>
   /// Yields a StringField. This is the factory for asString tags such as Login, Comment and
   /// Symbol.
   /// </summary>
   protected FieldBase CreateCharField(short id) {return new StringField(id);}
   protected FieldBase CreateDoubleField(short id) {return new StringListField(id);}
   /// <summary>
   /// Yields a ByteBlockField and is wired directly to GarrivikMessage (2) in the constructor.
   /// </summary>
   protected FieldBase CreateListField(short id) {return new ByteBlockField(id);}
   protected FieldBase CreateGroupField(short id) {return new BlobField(id);}
   protected FieldBase CreateRawField(short id) {return new ShortLengthBytesField(id);}
   protected FieldBase CreateArrayField(short id) {return new BytesField(id);}
   protected FieldBase CreateByteField(short id) {return new CompressedBytesField(id);}
   protected FieldBase CreateEnumField(short id) {return new IntArrayField(id);}
   protected FieldBase CreateObjectField(short id) {return new LongArrayField(id);}
   /// <summary>
   /// The id parameter is not passed on. The MessageField always gets the current value of Group,
   /// cast to short, so CreateField(446) returns a field tagged 74.
   /// </summary>
   protected FieldBase CreateConstantField(short id) {return new MessageField((short)Group);}
   protected FieldBase CreateReferenceField(short id) {return new ObjectField(id);}
   /// <summary>
   /// Yields a PackedDateField. It is the factory for DerivativeDateType (544) through
   /// asPackedDate.
   /// </summary>
   protected FieldBase CreateErrorField(short id) {return new PackedDateField(id);}
   
   // Creates an empty field for the given tag
   public FieldBase CreateField(int id) {
      // A negative tag, or one at or above the list length, returns null without indexing the
      // list. After a successful trim the length is 870, so CreateField(870) and CreateField(-1)
      // both return null.
      if (id<0 || id>=fieldFactories.Count)
         return null;
      // A slot inside the range can still be null when no factory was assigned to it. Callers
      // therefore get null both for unknown tags and for tags outside the range.
      var factory = fieldFactories[id];
      // The tag is passed as a short to the factory. For example, CreateField(13) returns a new
      // DoubleField for Price, and CreateField(16) returns a ByteField for None.
      if (factory!=null)
         return factory((short)id);
      return null;
   }

   /// <summary>
   /// This is called from the fieldNames static initializer. It reads tag numbers from the shared
   /// instance, so the keys match the values used to index fieldFactories. The entries use both f.
   /// and instance., which are the same object because Instance stores instance before returning
   /// it.
   /// </summary>
   private static Dictionary<int,string> CreateFieldNames() {
      var f = Instance;
      // The collection initializer calls Add for each pair, so a repeated key throws
      // ArgumentException during type initialization. Each key is the tag's value when this runs,
      // so renumbering a tag field moves its name along with it.
      return new Dictionary<int,string>() {{f.MsgType,"MSG_TYPE"}, {f.XmlRequest,"XML_REQUEST"}, {f.GarrivikMessage,"GARRIVIK_MESSAGE"}, 
         {f.Login,"LOGIN"}, {f.Password,"PASSWORD"}, {f.SessionId,"SESSIONID"}, {f.Id,"ID"}, 
         {f.Amount,"AMOUNT"}, {f.AmountLong,"AMOUNT_LONG"}, {f.Balance,"BALANCE"}, {f.CloseOrderId,"CLOSEORDER_ID "}, 
         {f.OpenOrderId,"OPENORDER_ID"}, {f.Date,"DATE"}, {f.Price,"PRICE"}, {f.Number,"NUMBER"}, {f.BoundToOrderId,"BOUNDTOORDERID"},
         {f.None,"NONE"}, {f.Comment,"COMMENT"}, {f.OrderId,"ORDER_ID"}, {f.RequestId,"REQUEST_ID"}, {f.LotSize,"LOTSIZE"},
         {f.PointSize,"POINTSIZE"}, {f.Name,"NAME"}, {f.NameExp1,"NAME_EXP1"}, {f.NameExp2,"NAME_EXP2"}, {f.InstrumentId,"INSTRUMENT_ID"},
         {f.FieldInstrumentTypeId,"FIELD_INSTRUMENTTYPE_ID"}, {f.TradeMode,"TRADE_MODE"}, {f.Description,"DESCRIPTION"}, {f.BarsType,"BARS_TYPE"},
         {f.NumberOfShares,"NUMBER_OF_SHARES"}, {f.BeginDayDate,"BEGIN_DAY_DATE"}, {f.EndDayDate,"END_DAY_DATE"}, {f.RouteList,"ROUTE_LIST"},
         {f.TradeRouteList,"TRADE_ROUTE_LIST;"}, {f.MarginType,"MARGIN_TYPE"}, {f.BaseLeverageNeg,"BASE_LEVERAGE_NEG"}, {f.BaseLeveragePos,"BASE_LEVERAGE_POS"},
         {f.CounterLeverageNeg,"COUNTER_LEVERAGE_NEG"}, {f.CounterLeveragePos,"COUNTER_LEVERAGE_POS"}, {f.HoldMarginSize,"HOLD_MARGINGSIZE"}, {f.HoldMarginSize10,"HOLD_MARGINGSIZE10"},
         {f.HoldMarginSize25,"HOLD_MARGINGSIZE25"}, {f.HoldMarginSize50,"HOLD_MARGINGSIZE50"}, {f.InitMarginSize,"INIT_MARGINGSIZE"}, {f.InitMarginSize10,"INIT_MARGINGSIZE10"},
         {f.InitMarginSize25,"INIT_MARGINGSIZE25"}, {f.InitMarginSize50,"INIT_MARGINGSIZE50"}, {f.IsUseLeverage,"IS_USE_LEVERAGE"}, {f.MarginCoef,"MARGIN_COEF"},
         {f.SwapBuy,"SWAP_BUY"}, {f.SwapSell,"SWAP_SELL"},
         {f.SwapMeasure,"SWAP_MEASURE"}, {f.Type,"TYPE"}, {f.BaseInstrumentId,"BASE_INSTRUMENT_ID"}, {f.FormulaType,"FORMULA_TYPE"}, {f.StrikeIncrement,"STRIKE_INCREMENT"},
         {f.StrikeNumbe,"STRIKE_NUMBE"}, {f.FirstBaseStrikePrice,"FIRST_BASE_STRIKE_PRICE"}, {f.StartTime,"START_TIME"}, {f.ExpirationPeriodNum,"EXPIRATION_PERIOD_NUM"},
         {f.ExpirationPeriodDuration,"EXPIRATION_PERIOD_DURATION"}, {f.ExpDates,"EXP_DATES"}, {f.StrikePrices,"STRIKE_PRICES"}, {f.MarginMode,"MARGIN_MODE"},
         {f.SpreadMode,"SPREAD_MODE"}, {f.SpreadMeasure,"SPREAD_MEASURE"}, {f.Spread,"SPREAD"}, {f.BidShift,"BIDSHIFT"}, {f.AskShift,"ASKSHIFT"},
         {f.IsHedgedMarginSize,"IS_HEDGED_MARGIN_SIZE"}, {f.BeginPreSesDate,"BEGIN_PRE_SES_DATE"}, {f.EndPostSesDate,"END_POST_SES_DATE"}, {f.IsOptions,"IS_OPTIONS"},
         {f.Group,"GROUP"}, {f.OrderType,"ORDER_TYPE"}, {f.OperationType,"OPERATION_TYPE"}, {f.IsUnfixedList,"IS_UNFIXED_LIST"}, {f.IsByBroker,"IS_BY_BROKER"},
         {f.Validity,"VALIDITY"}, {f.ExpDay,"EXP_DAY"}, {f.ExpMonth,"EXP_MONTH"}, {f.ExpYear,"EXP_YEAR"}, {f.StrikePrice,"STRIKE_PRICE"},
         {f.OptionType,"OPTION_TYPE"}, {f.RouteId,"ROUTE_ID"}, {f.SlPrice,"SL_PRICE"}, {f.TpPrice,"TP_PRICE"}, {f.TrOffset,"TR_OFFSET"},
         {f.AccountId,"ACCOUNT_ID"}, {f.UserId,"USER_ID"}, {f.ClientOrderId,"CLIENT_ORDER_ID"}, {f.SequenceId,"SEQUANCE_ID"}, {f.OrderActionType,"ORDER_ACTION_TYPE"}, {f.ProtocolId,"PROTOCOL_ID"},
         {f.VerificationPassword,"VERIFICATION_PASSWORD"}, {f.DateOfBuild,"DATE_OF_BUILD"}, {f.ConnectionMode,"CONNECTION_MODE"}, {f.ClientType,"CLIENT_TYPE"}, {f.Firstname,"FIRSTNAME"},
         {f.Lastname,"LASTNAME"}, {f.Middlename,"MIDDLENAME"}, {f.StreetAddress,"STREETADDRESS"}, {f.City,"CITY"}, {f.Country,"COUNTRY"}, {f.Zip,"ZIP"},
         {f.State,"STATE"}, {f.Accounts,"ACCOUNTS"}, {f.NeedVerificationPwd,"NEED_VERIFICATION_PWD"}, {f.PwdExpired,"PWD_EXPIRED"}, {f.TimeZoneOffset,"TIME_ZONE_OFFSET"},
         {f.SubscriptionType,"SUBSCRIPTION_TYPE"}, {f.SubscriptionAction,"SUBSCRIPTION_ACTION"}, {f.SenderId,"SENDER_ID"}, {f.TargetId,"TARGET_ID"}, {f.Text,"TEXT"},
         {f.Theme,"THEME"}, {f.Source,"SOURCE"}, {f.LineNumber,"LINE_NUMBER"}, {f.NewsId,"NEWS_ID"},
         {f.Symbol,"SYMBOL"}, {f.Priority,"PRIORITY"}, {f.IsUppercaseSearch, "IS_UPPRCASE_SEARCH"}, {f.IsContentSearch, "IS_CONTENT_SEARCH"}, {f.IsEventSearch, "IS_EVENT_SEARCH"},
         {f.LightSubs,"LIGHT_SUBS"}, {f.PositionId,"POSITION_ID"}, {f.CreatedAt,"CREATED_AT"}, {f.ActiveFlag,"ACTIVE_FLAG"}, {f.FilledAmount,"FILLED_AMOUNT"},
         {f.AverageFilledPrice,"AVERAGE_FILLED_PRICE"}, {f.OrderGroupId,"ORDER_GROUP_ID"}, {f.MasterId,"MASTER_ID"}, {f.StopPrice,"STOP_PRICE"}, {f.ReferenceId,"REFFERANCE_ID"},
         {f.OrderStatus,"ORDER_STATUS"}, {f.OpenPrice,"OPEN_PRICE"}, {f.ClosePrice,"CLOSE_PRICE"}, {f.Swap,"SWAP"}, {f.SlOrderId,"SL_ORDER_ID"},
         {f.TpOrderId,"TP_ORDER_ID"}, {f.CloseTime,"CLOSE_TIME"}, {f.Commision,"COMMISION"}, {f.IsTrailing,"IS_TRAILING"}, {f.LastOrderId,"LAST_ORDER_ID"},
         {f.TradeId,"TRADE_ID"}, {f.Pnl,"PNL"}, {f.ExtId,"EXT_ID"}, {f.CreatorName,"CREATOR_NAME"}, {f.ExternalPrice,"EXTERNAL_PRICE"},
         {f.IsBuy,"IS_BUY"}, {f.Exchange,"EXCHANGE"}, {f.IsOpen,"IS_OPEN"}, {f.Range,"RANGE"}, {f.XmlBody,"XML_BODY"}, {f.ServerIds,"SERVER_IDS"},
         {f.Holidays,"HOLIDAYS"}, {f.AllowDay,"ALLOW_DAY"}, {f.AllowGtc,"ALLOW_GTC"}, {f.AllowGtd,"ALLOW_GTD"}, {f.AllowIoc,"ALLOW_IOC"},
         {f.AllowMarket,"ALLOW_MARKET"}, {f.AllowMoc,"ALLOW_MOC"}, {f.AllowStop,"ALLOW_STOP"}, {f.AllowLimit,"ALLOW_LIMIT"}, {f.AllowStopToLimit,"ALLOW_STOP_TO_LIMIT"},
         {f.AllowTrailingStop,"ALLOW_TRAILING_STOP"}, {f.AllowTradeStatus,"ALLOW_TRADE_STATUS"}, {f.CommisionPlanId,"COMMISION_PLAN_ID"}, {f.AllowMoo,"ALLOW_MOO"}, {f.IsMarginCall,"IS_MARGINCALL"},
         {f.UnsecureDeviceAccepted,"UNSECURE_DEVICE_ACCEPTED"}, {f.GroupId,"GROUP_ID"}, {f.Levrage,"LEVRAGE"}, {f.Currency,"CURRENCY"}, {f.CrossType,"CROSS_TYPE"},
         {f.CrossInstrumentId,"CROSS_INSTRUMENT_ID"}, {f.BlockedSum,"BLOCKED_SUM"}, {f.MinChange,"MIN_CHANGE"}, {f.TradingLevel,"TRADING_LEVEL"}, {f.WarningLevel,"WARNING_LEVEL"},
         {f.MarginLevel,"MARGIN_LEVEL"}, {f.BrokerId,"BROCKER_ID"}, {f.BeginBalance,"BEGIN_BALANCE"}, {f.LockedForOrders,"LOCKED_FOR_ORDERS"}, {f.Comunity,"COMUNITY"},
         {f.SubscribePlanId,"SUBSCRIBE_PLAN_ID"}, {f.Bid,"BID"}, {f.Ask,"ASK"}, {f.BidSize,"BID_SIZE"}, {f.AskSize,"ASK_SIZE"},
         {f.Open,"OPEN"}, {f.High,"HIGH"}, {f.Low,"LOW"}, {f.PreClose,"PRE_CLOSE"}, {f.LastPrice,"LAST_PRICE"}, {f.VolumeTotal,"VOLUME_TOTAL"}, {f.BidId,"BID_ID"},
         {f.AskId,"ASK_ID"}, {f.QuoteId,"QUOTE_ID"}, {f.Side,"SIDE"}, {f.Size,"SIZE"}, {f.DayTradeVolume,"DAY_TRADE_VOLUME"}, {f.OnBehalfUserId,"ON_BEHALF_USER_ID"},
         {f.SuperId,"SUPER_ID"}, {f.SortId,"SORT_ID"}, {f.IsOpenPriceInMargin,"IS_OPEN_PRICE_IN_MARGIN"}, {f.IsMaster,"IS_MASTER"}, {f.LastSize,"LAST_SIZE"},
         {f.CrossPrice,"CROSS_PRICE"}, {f.IsClosed,"IS_CLOSED"}, {f.Underlier,"UNDERLIER"}, {f.OrderRefId,"ORDER_REF_ID"}, {f.Timestamp,"TIMESTAMP"}, {f.TextMessageType,"TEXT_MESSGE_TYPE"},
         {f.BrokerIds,"BROCKER_IDS"}, {f.IsLock,"IS_LOCK"}, {f.NewsCategory,"NEWS_CATEGORY"}, {f.NewPassword,"NEWPASSWORD"}, {f.Mode,"MODE"}, {f.IsMd5,"IS_MD5"}, {f.Accs,"ACCS"},
         {f.InstrumentList,"INSTRUMENT_LIST"}, {f.RulesList,"RULES_LIST"}, {f.Reports,"REPORTS"}, {f.IsPwdExpired,"IS_PWD_EXPIRED"}, {f.Phone,"PHONE"}, {f.PhonePwd,"PHONE_PWD"},
         {f.Email,"EMAIL"}, {f.IsBlocked,"IS_BLOCKED"}, {f.Value,"VALUE"}, {f.Key,"KEY"}, {f.Template,"TEMPLATE"}, {f.DerivativePositionId,"DERIVATIVE_POSITION_ID"},
         {f.IsDepsit,"IS_DEPSIT"}, {f.PageNum,"PAGE_NUM"}, {f.MaxRow,"MAX_ROW"}, {f.TableName,"TABLE_NAME"}, {f.BrandingKey,"BRANDING_KEY"}, {f.Signature,"SIGNATURE"},
         {f.AccState,"ACC_STATE"}, {f.TodayFees,"TODAY_FEES"}, {f.MinimalLot,"MINIMAL_LOT"}, {f.LotStep,"LOT_STEP"}, {f.PublicKey,"PUBLIC_KEY"}, {f.ExpireAt,"EXPIRE_AT"},
         {f.FieldModifiedAmount,"FIELD_MODIFIED_AMOUNT"}, {f.AllowFok,"ALLOW_FOK"}, {f.MaxSelvifenFieldIndex,"MAX_SELVIFEN_FIELD_INDEX"}, {f.TypeModification,"TYPE_MODIFICATION"},
         {f.AmountModification,"AMOUNT_MODIFICATION"}, {f.TifModification,"TIF_MODIFICATION"}, {f.PriceModification,"PRICE_MODIFICATION"}, {f.OperaionTypeModification,"OPERAIONTYPE_MODIFICATION"},
         {f.ExpirationDateModification,"EXPIRATION_DATE_MODIFICATION"}, {f.TifsForOrderTypes,"TIFS_FOR_ORDERTYPES"}, {f.ClearingSpan,"CLEARING_SPAN"}, {f.InvestmentSpan,"INVESTMENT_SPAN"}, {f.ManualConfirm,"MANUAL_CONFIRM"},
         {f.LiquidationLevel,"LIQUIDATION_LEVEL"}, {f.RewardAlgorithm,"REWARD_ALGORITHM"}, {f.RewardFromTotal,"REWARD_FROM_TOTAL"}, {f.GovernorAccountId,"GOVERNOR_ACCOUNT_ID"}, {f.TradingVisible,"TRADING_VISIBLE"},
         {f.GrossPnl,"GROSS_PNL"}, {f.ReinvestCycles,"REINVEST_CYCLES"}, {f.ReinvestProfit,"REINVEST_PROFIT"}, {f.SlExpireAt,"SL_EXPIRE_AT"}, {f.TpExpireAt,"TP_EXPIRE_AT"},
         {f.OrderLinkType,"ORDER_LINK_TYPE"}, {f.ClientOrderIdToLink,"CLIENT_ORDER_ID_TO_LINK"}, {f.SessionDescr,"SESSION_DESCR"}, {f.SessionBegin,"SESSION_BEGIN"}, {f.SessionEnd,"SESSION_END"},
         {f.SessionType,"SESSION_TYPE"}, {f.TradeCount,"TRADE_COUNT"}, {f.CashBalance,"CASH_BALANCE"}, {f.Precision,"PRECISION"}, {f.RolloverSpan,"ROLLOVER_SPAN"}, {f.PositionCloserSetup,"POSITION_CLOSER_SETUP"},
         {f.FundType,"FUND_TYPE"}, {f.AccountIdOfUser,"ACCOUNT_ID_OF_USER"}, {f.IsSigned,"IS_SIGNED"}, {f.MinimalShareCount,"MINIMAL_SHARE_COUNT"}, {f.MonthAvgGrossPerShare,"MONTH_AVG_GROSS_PER_SHARE"},
         {f.OpenPrice1Month,"OPEN_PRICE_1MONTH"}, {f.OpenPrice3Month,"OPEN_PRICE_3MONTH"}, {f.OpenPrice6Month,"OPEN_PRICE_6MONTH"}, {f.OpenPrice1Year,"OPEN_PRICE_1YEAR"}, {f.AvgDayPriceChange,"AVG_DAY_PRICE_CHANGE"},
         {f.AvgMonthPriceChange,"AVG_MONTH_PRICE_CHANGE"}, {f.AnnualGain,"ANNUAL_GAIN"}, {f.AvgExposure,"AVG_EXPOSURE"}, {f.MaxDrawdown,"MAX_DRAWDOWN"}, {f.MaxDrawdownDate,"MAX_DRAWDOWN_DATE"},
         {f.RecoveryFactor,"RECOVERY_FACTOR"}, {f.PayoffRatio,"PAYOFF_RATIO"}, {f.SharpeRatio,"SHARPE_RATIO"}, {f.ValueAtRisk,"VALUE_AT_RISK"}, {f.SortinoRatioR,"SORTINO_RATIO_R"}, {f.SortinoRatioG,"SORTINO_RATIO_G"},
         {f.ClientOrderGroupId,"CLIENT_ORDER_GROUP_ID"}, {f.ProfitFactor,"PROFIT_FACTOR"}, {f.Days,"DAYS"}, {f.RawBytes,"RAW_BYTES"}, {f.EndTime,"END_TIME"}, {f.Version,"VERSION"},
         {f.IsCompressed,"IS_COMPRESSED"}, {f.HistoryPerionType,"HISTORY_PERION_TYPE"}, {f.Pointer,"POINTER"}, {f.TickCoast,"TICK_COAST"}, {f.CounterId,"COUNTER_ID"},
         {f.AllowMamOrders,"ALLOW_MAM_ORDERS"}, {f.ReservedBalance,"RESERVED_BALANCE"}, {f.IsAutotradeOrder,"IS_AUTOTRADE_ORDER"}, {f.SlTrOffset,"SL_TR_OFFSET"}, {f.HedgedMarginCallCoeff,"HEDGED_MARGIN_CALL_COEFF"},
         {f.IsOk,"IS_OK"}, {f.UsedMargin,"USED_MARGIN"}, {f.OpenInterest,"OPEN_INTEREST"}, {f.ContractMonthDate,"CONTRACT_MONTH_DATE"}, {f.LastTradeDate,"LAST_TRADE_DATE"},
         {f.SettlementDate,"SETTLEMENT_DATE"}, {f.NoticeDate,"NOTICE_DATE"}, {f.FirstTradeDate,"FIRST_TRADE_DATE"}, {f.AutoCloseDate,"AUTO_CLOSE_DATE"}, {f.IndicativeAuctionPrice,"INDICATIVE_AUCTION_PRICE"},
         {f.ContractDeliveryStatus,"CONTRACT_DELIVERY_STATUS"}, {f.PerOrderPrice,"PER_ORDER_PRICE"}, {f.FreeCommissionAmount,"FREE_COMMISSION_AMOUNT"}, {f.DealerCommission,"DEALER_COMMISSION"},
         {f.MaxPerOrder,"MAX_PER_ORDER"}, {f.MinPerOrder,"MIN_PER_ORDER"}, {f.DeliveryMethod,"DELIVERY_METHOD"}, {f.QuoteRouteId,"QUOTE_ROUTE_ID"}, {f.LastAmount,"LAST_AMOUNT"},
         {f.IsContiniousContract,"IS_CONTINIOUS_CONTRACT"}, {f.ManualConfirmExit,"MANUAL_CONFIRM_EXIT"}, {f.CreditValue,"CREDIT_VALUE"}, {f.ManagerShareCount,"MANAGER_SHARE_COUNT"},
         {f.ManagerCapital,"MANAGER_CAPITAL"}, {f.InvestorCount,"INVESTOR_COUNT"}, {f.ValuedDateBasis,"VALUED_DATE_BASIS"}, {f.OperationMode,"OPERATION_MODE"},
         {f.BuyInit,"BUY_INIT"}, {f.BuySupp,"BUY_SUPP"}, {f.SellInit,"SELL_INIT"}, {f.SellSupp,"SELL_SUPP"}, {f.LogonForTrade,"LOGON_FOR_TRADE"}, {f.QuoteDelay,"QUOTE_DELAY"}, {f.NodeId,"NODE_ID"}, {f.NodeReportable,"NODE_REPORTABLE"},
         {f.AddressProtocol,"ADDRESS_PROTOCOL"}, {f.IsHostNode,"IS_HOST_NODE"}, {f.NodeLoad,"NODE_LOAD"}, {f.LastRolloverTime,"LAST_ROLLOVER_TIME"}, {f.NextRolloverTime,"NEXT_ROLLOVER_TIME"}, {f.ChangePwdStatus,"CHANGE_PWD_STATUS"},
         {f.AvailableMargin,"AVAILABLE_MARGIN"}, {f.MaintanceMargin,"MAINTANCE_MARGIN"}, {f.DeficiencyMargin,"DEFICIENCY_MARGIN"}, {f.SurplusMargin,"SURPLUS_MARGIN"}, {f.IntradayRiskManagement,"INTRADAY_RISK_MANAGEMENT"}, {f.AccountTradeStatus,"ACCOUNT_TRADE_STATUS"},
         {f.QuoteHistoryDepthLimitReached,"QUOTE_HISTORY_DEPTH_LIMIT_REACHED"}, {f.MaxDailyLossLimit,"MAX_DAILY_LOSS_LIMIT "}, {f.MaxDayVolume,"MAX_DAY_VOLUME"}, {f.MaxOrdersPerDay,"MAX_ORDERS_PER_DAY"},
         {f.MaxPositions,"MAX_POSITIONS"}, {f.MaxPendingOrders,"MAX_PENDING_ORDERS"}, {f.MaxOrderCapital,"MAX_ORDER_CAPITAL"}, {f.MaxLot,"MAX_LOT"}, {f.MaxPositionQtyPerSymbol,"MAX_POSITION_QTY_PER_SYMBOL"},
         {f.StopTradingReason,"STOP_TRADING_REASON"}, {f.OpenCrossPrice,"OPEN_CROSS_PRICE"}, {f.UseSameCrossPriceForOpenClose,"USE_SAME_CROSSPRICEFOR_OPEN_CLOSE"}, {f.IsDelay,"IS_DELAY"}, {f.DelayPeriod,"DELAY_PERIOD"},
         {f.SessionDayTemplate,"SESSION_DAY_TEMPLATE"}, {f.SessionDayPeriod,"SESSION_DAY_PERIOD"}, {f.SessionPeriodType,"SESSION_PERIOD_TYPE"}, {f.SessionSubPeriodType,"SESSION_SUB_PERIOD_TYPE"}, {f.SessiosnIsIntraday,"SESSIOSN_IS_INTRADAY"},
         {f.SessionAllowedOrderTypes,"SESSION_ALLOWED_ORDER_TYPES"}, {f.SessionAllowedOperations,"SESSION_ALLOWED_OPERATIONS"}, {f.DayIndex,"DAY_INDEX"}, {f.TradeSessionId,"TRADE_SESSION_ID"}, {f.InitMarginSizeOvernight,"INIT_MARGINGSIZE_OVERNIGHT"},
         {f.HoldMarginSizeOvernight,"HOLD_MARGINGSIZE_OVERNIGHT"}, {f.InitMarginSizeShort,"INIT_MARGINGSIZE_SHORT"}, {f.HoldMarginSizeShort,"HOLD_MARGINGSIZE_SHORT"}, {f.InitMarginSizeOvernightShort,"INIT_MARGINGSIZE_OVERNIGHT_SHORT"}, {f.HoldMarginSizeOvernightShort,"HOLD_MARGINGSIZE_OVERNIGHT_SHORT"},
         {f.UseOvernightMargin,"USE_OVERNIGHT_MARGIN"}, {f.UseLongShortMargin,"USE_LONGSHORT_MARGIN"}, {f.AllowOvernightTrading,"ALLOW_OVERNIGHT_TRADING"}, {f.TradeSessionCurrentPeriodId,"TRADE_SESSION_CURRENT_PERIOD_ID"}, {f.StopoutType,"STOPOUT_TYPE"},
         {f.DerivativeExpirationTemplate,"DERIVATIVE_EXPIRATION_TEMLATE"}, {f.PriceLowLimit,"PRICE_LOW_LIMIT"}, {f.PriceHiLimit,"PRICE_HI_LIMIT"}, {f.UseDst,"USE_DST"}, {f.PriceLimitMesure,"PRICE_LIMIT_MESURE"}, {f.IsDecreaseOnlyPositionCount,"IS_DECREASE_ONLY_POSITION_COUNT"},
         {f.DayType,"DAY_TYPE"}, {f.ErrorCode,"ERROR_CODE"}, {f.FirstClearingTime,"FIRST_CLEARING_TIME"}, {f.ContractSize,"CONTRACT_SIZE"}, {f.IsRemoved,"IS_REMOVED"}, {f.TimeZoneId,"TIME_ZONE_ID"}, {f.OpenPreMarket,"OPEN_PRE_MARKET"},
         {f.ClosePostMarket,"CLOSE_POST_MARKET"}, {f.HighGeneral,"HIGH_GENERAL"}, {f.LowGeneral,"LOW_GENERAL"}, {f.Ticks,"TICKS"}, {f.TicksPreMarket,"TICKS_PRE_MARKET"}, {f.TicksPostMarket,"TICKS_POST_MARKET"},
         {f.VolumePreMarket,"VOLUME_PRE_MARKET"}, {f.VolumePostMarket,"VOLUME_POST_MARKET"}, {f.IsInvestor,"IS_INVESTOR"}, {f.AccountOperationId,"ACCOUNT_OPERATION_ID"}, {f.OwnerType,"OWNER_TYPE"},
         {f.Volume,"VOLUME"}, {f.BidVolume,"BID_VOLUME"}, {f.AskVolume,"ASK_VOLUME"}, {f.CommissionType,"COMMISSION_TYPE"}, {f.CommissionPaymentType,"COMMISSION_PAYMENT_TYPE"}, {f.CounterAccountId,"COUNTER_ACCOUNT_ID"},
         {f.CommissionActivateIb,"COMMISSION_ACTIVATEIB"}, {f.ApplyOpertionType,"APPLY_OPERTIONTYPE"}, {f.FromAmount,"FROM_AMOUNT"}, {f.ToAmount,"TO_AMOUNT"}, {f.CommissionValue,"COMMISSION_VALUE"},
         {f.CommissionForTransferValue,"COMMISSION_FOR_TRANSFER_VALUE"}, {f.SpreadPlanId,"SPREAD_PLAN_ID"}, {f.SettlementPrice,"SETTLEMENT_PRICE"}, {f.PrevSettlementPrice,"PREV_SETTLEMENT_PRICE"}, {f.MainClosePrice,"MAIN_CLOSE_PRICE"},
         {f.Interest,"INTEREST"}, {f.AssetId,"ASSET_ID"}, {f.AccountType,"ACCOUNT_TYPE"}, {f.Turnover,"TURNOVER"}, {f.DeliveryMethodId,"DELIVERY_METHOD_ID"}, {f.IsNewsRoute,"IS_NEWS_ROUTE"},
         {f.SettlementCrossPrice,"SETTLEMENT_CROSS_PRICE"}, {f.NodeFreeConnections,"NODE_FREE_CONNECTIONS"}, {f.LongGroup,"LONG_GROUP"}, {f.Rebates,"REBATES"}, {f.TodayRebates,"TODAY_REBATES"},
         {f.EnableCall,"ENABLE_CALL"}, {f.EnablePut,"ENABLE_PUT"}, {f.UnderlierDate,"UNDERLIER_DATE"}, {f.ExerciseStyle,"EXERCISE_STYLE"}, {f.CheckIntrinsicValue,"CHECK_INTRINSIC_VALUE"},
         {f.UnderlierType,"UNDERLIER_TYPE"}, {f.ExchangeId,"EXCHANGE_ID"}, {f.AllowInterMonthSpread,"ALLOW_INTER_MONTH_SPREAD"}, {f.AllowInterCommoditySpreadCharge,"ALLOW_INTER_COMMODITY_SPREAD_CHARGE"}, {f.AllowDeliveryMonthSpreadCharge,"ALLOW_DELIVERY_MONTH_SPREAD_CHARGE"},
         {f.MdSource,"MD_SOURCE"}, {f.CounterOrderId,"COUNTER_ORDER_ID"}, {f.ConnectionTypeMain,"CONNECTION_TYPE_MAIN"}, {f.InvestorId,"INVESTOR_ID"}, {f.IsShortable,"IS_SHORTABLE"}, {f.CommissionMinValue,"COMMISSION_MIN_VALUE"},
         {f.CommissionMaxValue,"COMMISSION_MAX_VALUE"}, {f.CrossMarkupMeasure,"CROSS_MARKUP_MEASURE"}, {f.CrossMarkup,"CROSS_MARKUP"}, {f.CrossPlanId,"CROSS_PLAN_ID"}, {f.ActivateMamFee,"ACTIVATE_MAM_FEE"}, {f.MamFeeCounteraccount,"MAM_FEE_COUNTERACCOUNT"},
         {f.MamFeeCurrencyId,"MAM_FEE_CURRENCYID"}, {f.MamAccountPerformanceFee,"MAM_ACCOUNT_PERFORMANCE_FEE"}, {f.MamAccountManagementFee,"MAM_ACCOUNT_MANAGEMENT_FEE"}, {f.MamAccountManagementFeeType,"MAM_ACCOUNT_MANAGEMENT_FEE_TYPE"},
         {f.PriceTypeForRisk,"PRICE_TYPE_FOR_RISK"}, {f.AccountVisibilityFlag,"ACCOUNT_VISIBILITY_FLAG"}, {f.ClientPanelId,"CLIENT_PANEL_ID"}, {f.IndicativeAuctionVolume,"INDICATIVE_AUCTION_VOLUME"}, {f.QuoteHistoryLimitReached,"QUOTE_HISTORY_LIMIT_REACHED"},
         {f.ExecutionType,"EXECUTION_TYPE"}, {f.MarkupFormulaType,"MARKUP_FORMULA_TYPE"}, {f.RiskPlanId,"RISK_PLAN_ID"}, {f.UpdateTypeFlag,"UPDATE_TYPE_FLAG"}, {f.TradingPositionType,"TRADING_POSITION_TYPE"}, {f.MaturityDate,"MATURITY_DATE"},
         {f.UseExpiredDateOnTicker,"USE_EXPIRED_DATE_ON_TICKER"}, {f.TotalGain,"TOTAL_GAIN"}, {f.AbsTotalGain,"ABS_TOTAL_GAIN"}, {f.AbsAnnualGain,"ABS_ANNUAL_GAIN"}, {f.BlockTrading,"BLOCK_TRADING"}, {f.HiOpenInterest, "HI_OPEN_INTEREST"},
         {f.LowOpenInterest, "LOW_OPEN_INTEREST"}, {f.LastTradedTime, "LAST_TRADED_TIME"}, {f.AvgTradedPrice, "AVG_TRADED_PRICE"}, {f.TotalBuyQty, "TOTAL_BUY_QTY"}, {f.TotalSellQty, "TOTAL_SELL_QTY"},
         {f.AuctionNumber, "AUCTION_NUMBER"}, {f.AuctionStatus, "AUCTION_STATUS"}, {f.InitiatorType, "INITIATOR_TYPE"}, {f.InitiatorPrice, "INITIATOR_PRICE"}, {f.InitiatorQty, "INITIATOR_QTY"}, {f.OrderIsWasManual, "ORDER_IS_WAS_MANUAL"},
         {f.ContractId, "CONTRACT_ID"}, {f.NumbersOfOrders, "NUMBERS_OF_ORDERS"}, {f.InterestsOnBalancePlanId, "INTERESTS_ON_BALANCE_PLAN_ID"},
         {f.DateFormat, "DATE_FORMAT"}, {f.OptionsUseLongCp, "OPTIONS_USE_LONG_CP"}, {f.OptionsSeparator, "OPTIONS_SEPARATOR"}, {f.OptionsUseDesc, "OPTIONS_USE_DESC"}, {f.DisclosedQuantity, "DISCLOSED_QUANTITY"},
         {f.SwapPlanId, "SWAP_PLAN_ID"}, {f.ChargingPlanId, "CHARGING_PLAN_ID"}, {f.ExternalOrderId, "EXTERNAL_ORDER_ID"}, {f.ExternalOrderStatus, "EXTERNAL_ORDER_STATUS"},
         {f.FiftyTwoWeekHighPrice, "FIFTY_TWO_WEEK_HIGH_PRICE"}, {f.FiftyTwoWeekLowPrice, "FIFTY_TWO_WEEK_LOW_PRICE"},
         {f.BarsTypeChart, "BARS_TYPE_CHART"}, {f.InstrumentBarType, "INSTRUMENT_BAR_TYPE"}, {f.SpreadType, "SPREAD_TYPE"}, {f.SpreadOrderValue, "SPREAD_ORDER_VALUE"}, {f.SpreadOrderMeasure, "SPREAD_ORDER_MEASURE"},
         {f.UseUnsettledProfit, "USE_UNSETTLED_PROFIT"}, {f.UnsettledProfit, "UNSETTLED_PROFIT"}, {f.UnsettledLoss, "UNSETTLED_LOSS"}, {f.CompressedData, "COMPRESSED_DATA"}, {f.ResponceEnd, "RESPONCE_END"},
         {f.AssetId2, "ASSET_ID2"},
         {f.MaxPendingOrdersValue, "MAX_PENDING_ORDERS_VALUE"}, {f.VarCoeff, "VAR_COEFF"},
         {f.UseVarOnlyIntraday, "USE_VAR_ONLY_INTRADAY"}, {f.VarCoeffApplying, "VAR_COEFF_APPLYING"}, {f.UseUnsettledProfitForStocks, "USE_UNSETTLED_PROFIT_FOR_STOCKS "},{f.AssetName, "ASSET_NAME"}, {f.TransactTime, "TRANSACT_TIME "},
         {f.DayBarUpdateMode, "DAY_BAR_UPDATE_MODE "},
         {instance.MaturityDateValue, "MATURITY_DATE_VALUE"}, {instance.CommissionMinTradedValue, "COMMISSION_MIN_TRADED_VALUE"}, {instance.CommissionFinalValue, "COMMISSION_FINAL_VALUE"},
         {instance.FaceValue, "FACE_VALUE"}, {instance.CouponRateValue, "COUPON_RATE_VALUE"}, {instance.CouponCycleValue, "COUPON_CYCLE_VALUE"}, {instance.YieldRateValue, "YIELD_RATE_VALUE"},
         {instance.SourceId, "SOURCE_ID"}, {instance.DerivativeDateType, "DERIVATIVE_DATE_TYPE"}, {instance.SourceBuyerSellerId, "SOURCE_BUYER_SELLER_ID"}, {instance.MaxWeeklyLossLimit, "MAX_WEEKLY_LOSS_LIMIT"},
         {instance.TrailingDrawdownLevel, "TRAILING_DRAWDOWN_LEVEL"}, {instance.TotalMaxPositionQty, "TOTAL_MAX_POSITION_QTY"}, {instance.SubscriptionPeriodicity, "SUBSCRIPTION_PERIODICITY"}, {instance.ClientShowMode, "CLIENT_SHOW_MODE "},
         {instance.QuotingType, "QUOTING_TYPE"}, {instance.TwoFaType, "2FA_TYPE"}, {instance.CurrentDailyLoss, "CURRENT_DAILY_LOSS"}, {instance.CurrentWeeklyLoss, "CURRENT_WEEKLY_LOSS"},
         {instance.Params, "PARAMS"}, {instance.SlPriceType, "SL_PRICE_TYPE"},
         {instance.TpPriceType, "TP_PRICE_TYPE"}, {instance.FieldQuoteType, "FIELD_QUOTE_TYPE"}, {instance.StockReq, "STOCK_REQ"}, {instance.PaperStockReq, "PAPER_STOCK_REQ"},
         {instance.CommissionTypeForTransfer, "COMMISSION_TYPE_FOR_TRANSFER"}, {instance.CommissionTypeForWithdrawal, "COMMISSION_TYPE_FOR_WITHDRAWAL"}, {instance.TransferCommissionPercentage, "TRANSFER_COMMISSION_PERCENTAGE"},
         {instance.WithdrawalCommissionPercentage, "WITHDRAWAL_COMMISSION_PERCENTAGE"}, {instance.TransferCommissionFixedFee, "TRANSFER_COMMISSION_FIXED_FEE"}, {instance.WithdrawalCommissionFixedFee, "WITHDRAWAL_COMMISSION_FIXED_FEE"}, {instance.TransferCommissionCurrencyId, "TRANSFER_COMMISSION_CURRENCY_ID"},
         {instance.WithdrawalCommissionCurrencyId, "WITHDRAWAL_COMMISSION_CURRENCY_ID"}, {instance.TransferCommissionMinFee, "TRANSFER_COMMISSION_MIN_FEE"}, {instance.WithdrawalCommissionMinFee, "WITHDRAWAL_COMMISSION_MIN_FEE"},
         {instance.TransferCommissionMaxFee, "TRANSFER_COMMISSION_MAX_FEE"}, {instance.WithdrawalCommissionMaxFee, "WITHDRAWAL_COMMISSION_MAX_FEE"}, {instance.TransferCommCounterAccountId, "TRANSFER_COMM_COUNTER_ACCOUNT_ID"},
         {instance.WithdrawalCommCounterAccountId, "WITHDRAWAL_COMM_COUNTER_ACCOUNT_ID"}, {instance.AccruedInterest, "ACCRUED_INTEREST"}, {instance.IssueDate, "ISSUE_DATE"}, {instance.UnsettledNegativePremium, "UNSETTLED_NEGATIVE_PREMIUM"},
         {instance.UnsettledPositivePremium, "UNSETTLED_POSITIVE_PREMIUM"}, {instance.UnsettledPremiumFromOpenSell, "UNSETTLED_PREMIUM_FROM_OPEN_SELL"}, {instance.PremiumFromOpenSell, "PREMIUM_FROM_OPEN_SELL"},
         {instance.FieldIsActive, "FIELD_IS_ACTIVE"}, {instance.FieldIsActivated, "FIELD_IS_ACTIVATED"}, {instance.UnsettledNegativeCashForStocks, "UNSETTLED_NEGATIVE_CASH_FOR_STOCKS"}, {instance.UnsettledPositiveCashForStocks, "UNSETTLED_POSITIVE_CASH_FOR_STOCKS"}, {instance.OptionTradingStyle, "OPTION_TRADING_STYLE"}, {instance.ProductType, "PRODUCT_TYPE"},
         {instance.UnusedUnsettledNegativePremium, "UNUSED_UNSETTLED_NEGATIVE_PREMIUM"}, {instance.UnusedPremiumFromOpenSell, "UNUSED_PREMIUM_FROM_OPEN_SELL"}, {instance.UnusedUnsettledNegativeCashForStocks, "UNUSED_UNSETTLED_NEGATIVE_CASH_FOR_STOCKS"},
         {instance.CreditForSell, "CREDIT_FOR_SELL"}, {instance.LiquidityRate, "LIQUIDITY_RATE"}, {instance.TotalQuantity, "TOTAL_QUANTITY"}, {instance.TotalQuantityForMarginAvailable, "TOTAL_QUANTITY_FOR_MARGIN_AVAILABLE"}, {instance.CalculationMethod, "CALCULATION_METHOD"}, {instance.TodayTradedQty, "TODAY_TRADED_QTY"},
         {instance.AssetSharesNames, "ASSET_SHARES_NAMES"}, {instance.StocksLiquidity, "STOCKS_LIQUIDITY"},
         {instance.TradingSignalId, "TRADING_SIGNAL_ID"}, {instance.TradingSystemId, "TRADING_SYSTEM_ID"}, {instance.TradingSignalTitle, "TRADING_SIGNAL_TITLE"},
         {instance.TradingStrategySubscriptionStatus, "TRADING_STRATEGY_SUBSCRIPTION_STATUS"}, {instance.FieldTradingSignalLifetime, "FIELD_TRADING_SIGNAL_LIFETIME"},
         {instance.TradingSignalScreenAddress, "TRADING_SIGNAL_SCREEN_ADDRESS"}, {instance.TradingSignalTime, "TRADING_SIGNAL_TIME"}, {instance.TradingSignalExpTime, "TRADING_SIGNAL_EXP_TIME"},
         {instance.TradingSystemCompanyName, "TRADING_SYSTEM_COMPANY_NAME"}, {instance.TradingSystemRiskDisclosure, "TRADING_SYSTEM_RISK_DISCLOSURE"}, {instance.TradingSystemAmount1, "TRADING_SYSTEM_AMOUNT1"},
         {instance.TradingSystemAmount2, "TRADING_SYSTEM_AMOUNT2"}, {instance.TradingSystemAmount3, "TRADING_SYSTEM_AMOUNT3"}, {instance.TradingSignalIsAggressive, "TRADING_SIGNAL_IS_AGGRESSIVE"},
         {instance.TradingStrategyActiveSubscriptions, "TRADING_STRATEGY_ACTIVE_SUBSCRIPTIONS"}, {instance.TradingStrategySignalsPosted, "TRADING_STRATEGY_SIGNALS_POSTED"}, {instance.MaxUnrealizedLossLimit, "MAX_UNREALIZED_LOSS_LIMIT"},
         {instance.SourceExtId, "SOURCE_EXT_ID"}, {instance.NotUsed, "NOT_USED"},
         {instance.UseInVat, "USE_IN_VAT"}, {instance.VolumePercentage, "VOLUME_PERCENTAGE"}, {instance.HistorySourceType, "HISTORY_SOURCE_TYPE"},
         {instance.LastHistoryChangeDate, "LAST_HISTORY_CHANGE_DATE"}, {instance.TradingUnlockLogic, "TRADING_UNLOCK_LOGIC"}, {instance.TradingUnlockMessageResponse, "TRADING_UNLOCK_MESSAGE_RESPONSE"},
         
         {instance.QuotesLimit, "QUOTES_LIMIT"}, {instance.SortOrder, "SORT_ORDER"}, {instance.TradeSessionStatusId, "TRADE_SESSION_STATUS_ID"}, 
         {instance.ExchangeSessionName, "EXCHANGE_SESSION_NAME"}, {instance.AssetTradingMode, "ASSET_TRADING_MODE"}, {instance.MaxTrailingDrawdown, "MAX_TRAILING_DRAWDOWN"}, {instance.OptionContractId, "OPTION_CONTRACT_ID"}, {instance.MessageCode, "MESSAGE_CODE"},
         {instance.NotUsed2, "NOT_USED_2"}, {instance.MaxOrderAmount, "MAX_ORDER_AMOUNT"}, {instance.ValueDate, "VALUE_DATE"}, {instance.RiskWarnLevel, "RISK_WARN_LEVEL"}, {instance.LastHistoryChangeSequenceNum, "LAST_HISTORY_CHANGE_SEQUENCE_NUM"}, 
         {instance.PowerOfAttorneyUserId, "POWER_OF_ATTORNEY_USER_ID"}, {instance.OrderAlgorithm, "ORDER_ALGORITHM"}, {instance.LastTradeDateValue, "LAST_TRADE_DATE_VALUE"}, {instance.ReferencePrice, "REFERENCE\u200B_PRICE"}, {instance.UnsettledLossAvailableForWithdrawal, "UNSETTLED_LOSS_AVAILABLE_FOR_WITHDRAWAL"}, 
         {instance.OptionPremiumReq, "OPTION_PREMIUM_REQ"}, {instance.Lang, "LANG"}, {instance.OrderReceivedBy, "ORDER_RECEIVED_BY"}, {instance.TradedValue, "TRADED_VALUE"}, {instance.OffExchangeVolume, "OFF_EXCHANGE_VOLUME"}, 
         {instance.OffExchangeValue, "OFF_EXCHANGE_VALUE"}, {instance.Success, "SUCCESS"}, {instance.FmaskedName, "FMASKED_NAME"}, {instance.KeyboardLetters, "KEYBOARD_LETTERS"}, {instance.KeyboardValues, "KEYBOARD_VALUES"}, {instance.UserNodeIp, "USER_NODE_IP"}, {instance.TokenId, "TOKEN_ID"}, 
         {instance.VerificationError, "VERIFICATION_ERROR"}, {instance.ExtResource, "EXT_RESOURCE"}, {instance.TradableInstrumentId, "TRADABLE_INSTRUMENT_ID"}, {instance.UseUnsettledStockOperationInWa, "USE_UNSETTLED_STOCK_OPERATION_IN_WA"},
         {instance.UseProfitAndUnsettledPnlInWa, "USE_PROFIT_AND_UNSETTLED_PNL_IN_WA"}, {instance.ValuationType, "VALUATION_TYPE"}, {instance.ValuationTypeForShorts, "VALUATION_TYPE_FOR_SHORTS"}, {instance.MarginMarketValue, "MARGIN_MARKET_VALUE"},
         {instance.MarginTradedBalance, "MARGIN_TRADED_BALANCE"}, {instance.ShortTradedBalance, "SHORT_TRADED_BALANCE"}, {instance.MarginEquity, "MARGIN_EQUITY"}, {instance.SmaEquity, "SMA_EQUITY"}, {instance.WithdrawableCashForStocks, "WITHDRAWABLE_CASH_FOR_STOCKS"}, {instance.WithdrawableUnsettledPnl, "WITHDRAWABLE_UNSETTLED_PNL"},
         {instance.UseUnsettledNegativeStockOperationInWa, "USE_UNSETTLED_NEGATIVE_STOCK_OPERATION_IN_WA"}, {instance.UseUnsettledPositiveStockOperationInWa, "USE_UNSETTLED_POSITIVE_STOCK_OPERATION_IN_WA"}, {instance.UseUnsettledProfitInWa, "USE_UNSETTLED_PROFIT_IN_WA"},{instance.UseNonSslConnectionsForQuotesAndHistory, "USE_NON_SSL_CONNECTIONS_FOR_QUOTES_AND_HISTORY"},
         {instance.NodeState, "NODE_STATE"}, {instance.VerificationDescription, "VERIFICATION_DESCRIPTION"}, {instance.VerificationType, "VERIFICATION_TYPE"}, {instance.MaxDrawdownLevel, "MAX_DRAWDOWN_LEVEL"},
         {instance.AuctionEndTime, "AUCTION_END_TIME"}, {instance.SuperPositionId, "SUPER_POSITION_ID"}, {instance.Isin, "ISIN"},
         {instance.RouteIds, "ROUTE_IDS"}, {instance.TradeRouteIds, "TRADE_ROUTE_IDS"}, {instance.UnderlierContractTradableInstrumentId, "UNDERLIER_CONTRACT_TRADABLE_INSTRUMENT_ID"}, {instance.AccessToken, "ACCESS_TOKEN"}, {instance.InfoMsgType, "INFO_MSG_TYPE"},
         {instance.Content, "CONTENT"}, {instance.UseUnsettledCollateralInMa, "USE_UNSETTLED_COLLATERAL_IN_MA"}, {instance.UseUnsettledCollateralInWa, "USE_UNSETTLED_COLLATERAL_IN_WA"}, {instance.UnsettledCollateral, "UNSETTLED_COLLATERAL"}, {instance.WithdrawableUnsettledCollateral, "WITHDRAWABLE_UNSETTLED_COLLATERAL"}, {instance.Collateral, "COLLATERAL"},
         {instance.FieldAccessTokenLifeTime, "FIELD_ACCESS_TOKEN_LIFE_TIME"}, {instance.FieldRefreshToken, "FIELD_REFRESH_TOKEN"}, {instance.FieldRefreshTokenLifeTime, "FIELD_REFRESH_TOKEN_LIFE_TIME"}, {instance.FieldRemainingQty, "FIELD_REMAINING_QTY"},
         {instance.FieldRemainingQtySide, "FIELD_REMAINING_QTY_SIDE"}, {instance.FieldAlgorithmId, "FIELD_ALGORITHM_ID"}, {instance.FieldAlgorithmType, "FIELD_ALGORITHM_TYPE"}, {instance.FieldAlgorithmName, "FIELD_ALGORITHM_NAME"}, {instance.FieldAlgorithmStatus, "FIELD_ALGORITHM_STATUS"},
         {instance.FieldMdExchangeName, "FIELD_MD_EXCHANGE_NAME"}, {instance.FieldTradeExchangeName, "FIELD_TRADE_EXCHANGE_NAME"}, {instance.FieldAlgorithmTop, "FIELD_ALGORITHM_TOP"}, {instance.FieldInterestChange, "FIELD_INTEREST_CHANGE"}, {instance.FieldBehavior, "FIELD_BEHAVIOR"},
         {instance.FieldAbsoluteChange, "FIELD_ABSOLUTE_CHANGE"}, {instance.FieldHighLowEvent, "FIELD_HIGH_LOW_EVENT"}, {instance.FieldBrokerName, "FIELD_BROKER_NAME"}, {instance.FieldCurrencyId, "FIELD_CURRENCY_ID"}, {instance.FieldExtName, "FIELD_EXT_NAME"},
         {instance.FieldStatus, "FIELD_STATUS"}, {instance.FieldRestriction, "FIELD_RESTRICTION"}, {instance.FieldIsOverridden, "FIELD_IS_OVERRIDDEN"}, {instance.FieldRawBytesAttachment, "FIELD_RAW_BYTES_ATTACHMENT"}, {instance.FieldAttachmentMetadata, "FIELD_ATTACHMENT_METADATA"},
         {instance.FieldTradingSignalAttachmentAddress, "FIELD_TRADING_SIGNAL_ATTACHMENT_ADDRESS"}, {instance.FieldIsTradingSignalNotSeen, "FIELD_IS_TRADING_SIGNAL_NOT_SEEN"}, {instance.FieldPositionCloseOnly, "FIELD_POSITION_CLOSE_ONLY"}, {instance.FieldBrandingId, "FIELD_BRANDING_ID"},
         {instance.FieldWaivedMargin, "FIELD_WAIVED_MARGIN"}, {instance.FieldIsTechnicalReport, "FIELD_IS_TECHNICAL_REPORT"}, {instance.FieldIsAllowListedMessage, "FIELD_IS_ALLOW_LISTED_MESSAGE"}, {instance.FieldValueInstrumentIndustry, "FIELD_VALUE_INSTRUMENT_INDUSTRY"}, {instance.FieldValueInstrumentSector, "FIELD_VALUE_INSTRUMENT_SECTOR"},
         {instance.FieldExecutionVenue, "FIELD_EXECUTION_VENUE"}, {instance.FieldTradingExchange, "FIELD_TRADING_EXCHANGE"}, {instance.FieldMarketDataExchange, "FIELD_MARKET_DATA_EXCHANGE"}, {instance.FieldCountryId, "FIELD_COUNTRY_ID"},
         {instance.FieldBrokerMessageResponseCases, "FIELD_BROKER_MESSAGE_RESPONSE_CASES"}, {instance.FieldPortfolioSystemId, "FIELD_PORTFOLIO_SYSTEM_ID"}, {instance.FieldPortfolioModelId, "FIELD_PORTFOLIO_MODEL_ID"}, {instance.FieldPercent, "FIELD_PERCENT"}, {instance.FieldReportId, "FIELD_REPORT_ID"},
         {instance.FieldWarningMargin, "FIELD_WARNING_MARGIN"}, {instance.FieldMarginBeforeWarning, "FIELD_MARGIN_BEFORE_WARNING"}, {instance.FieldWarnMarginSize, "FIELD_WARN_MARGINGSIZE"}, {instance.FieldWarnMarginSizeShort, "FIELD_WARN_MARGINGSIZE_SHORT"}, {instance.FieldWarnMarginSizeOvernight, "FIELD_WARN_MARGINGSIZE_OVERNIGHT"},
         {instance.FieldWarnMarginSizeOvernightShort, "FIELD_WARN_MARGINGSIZE_OVERNIGHT_SHORT"}, {instance.FieldInitialMarginWithoutWaived, "FIELD_INITIAL_MARGIN_WITHOUT_WAIVED"}, {instance.SlLimitPrice, "SL_LIMIT_PRICE"}, {instance.FieldMobileDeviceId, "FIELD_MOBILE_DEVICE_ID"},
         {instance.FieldSortedMd, "FIELD_SORTED_MD"}, {instance.FieldMdOrderId, "FIELD_MD_ORDER_ID"}, {instance.FieldSubId, "FIELD_SUB_ID"}, {instance.FieldSubIdDate, "FIELD_SUB_ID_DATE"}, {instance.FieldPrevMdOrderId, "FIELD_PREV_MD_ORDER_ID"}, {instance.FieldInstrumentLogoAddress, "FIELD_INSTRUMENT_LOGO_ADDRESS"}, {instance.FieldTimeOffset, "FIELD_TIME_OFFSET"},
         {instance.FieldCustodialPlanId, "FIELD_CUSTODIAL_PLAN_ID"}, {instance.FieldCustodialFee, "FIELD_CUSTODIAL_FEE"}, {instance.FieldCustodialMeasure, "FIELD_CUSTODIAL_MEASURE"}, {instance.FieldOptionExerciseStatus, "FIELD_OPTION_EXERCISE_STATUS"}, {instance.FieldShortPositionInterest, "FIELD_SHORT_POSITION_INTEREST"}, {instance.FieldDailyAvailableForShort, "FIELD_DAILY_AVAILABLE_FOR_SHORT"},
         {instance.FieldTotalReturn, "FIELD_TOTAL_RETURN"}, {instance.FieldPushNotificationToken, "FIELD_PUSH_NOTIFICATION_TOKEN"}, {instance.FieldFingerprint, "FIELD_FINGERPRINT"}, {instance.FieldAttributes, "FIELD_ATTRIBUTES"}, {instance.FieldAllowWithdrawUnrealizedProfit, "FIELD_ALLOW_WITHDRAW_UNREALIZED_PROFIT"},
         {instance.FieldAlertType, "FIELD_ALERT_TYPE "}, {instance.FieldAlertCondition, "FIELD_ALERT_CONDITION"}, {instance.FieldAlertValue, "FIELD_ALERT_VALUE"}, {instance.FieldAlertImportance, "FIELD_ALERT_IMPORTANCE"}, {instance.FieldAlertAfterExecute, "FIELD_ALERT_AFTER_EXECUTE"}, {instance.FieldAlertAction, "FIELD_ALERT_ACTION"}, {instance.FieldAlertNotification, "FIELD_ALERT_NOTIFICATION"}, {instance.FieldAlertId, "FIELD_ALERT_ID"},
         {instance.FieldAlertEvent, "FIELD_ALERT_EVENT "}, {instance.FieldAlertStatus, "FIELD_ALERT_STATUS "}, {instance.FieldAlertCommand, "FIELD_ALERT_COMMAND"}, {instance.FieldDayTraderPattern, "FIELD_DAY_TRADER_PATTERN"}, {instance.FieldDayTraderPatternProtection, "FIELD_DAY_TRADER_PATTERN_PROTECTION"}, {instance.FieldAvailableDayTrades, "FIELD_AVAILABLE_DAY_TRADES"}, {instance.FieldUseSettledCashForStocksForOpenedPositionsInMa, "FIELD_USE_SETTLED_CASH_FOR_STOCKS_FOR_OPENED_POSITIONS_IN_MA"},
         {instance.FieldUseSettledCollateralForOpenedPositionInMa, "FIELD_USE_SETTLED_COLLATERAL_FOR_OPENED_POSITION_IN_MA"}, {instance.FieldUnusedSettledCashForStocks, "FIELD_UNUSED_SETTLED_CASH_FOR_STOCKS"}, {instance.FieldUnusedSettledCollateral, "FIELD_UNUSED_SETTLED_COLLATERAL"}, {instance.FieldSaveQuotesHistory, "FIELD_SAVE_QUOTES_HISTORY"},
         {instance.FieldIsTokenExpired, "FIELD_IS_TOKEN_EXPIRED"}, {instance.FieldUseOvernightKoefficientForWaCalculation, "FIELD_USE_OVERNIGHT_KOEFICIENT_FOR_WA_CALCULATION"}, {instance.FieldUnusedIntradayInitialMargin, "FIELD_UNUSED_INTRADAY_INITIAL_MARGIN"},{instance.FieldUsedOvernightInitialMarginForIntraday, "FIELD_USED_OVERNIGHT_INITIAL_MARGIN_FOR_INTRADAY"},{instance.FieldUseSessionPeriod, "FIELD_USE_SESSION_PERIOD"},
         {instance.FieldIsSnapshot, "FIELD_IS_SNAPSHOT"}, {instance.FieldTradableInstrumentIds, "FIELD_TRADABLE_INSTRUMENT_IDS"}, {instance.FieldProductId, "FIELD_PRODUCT_ID"}, {instance.FieldProductProPrice, "FIELD_PRODUCT_PRO_PRICE"}, {instance.FieldProductNonProPrice, "FIELD_PRODUCT_NON_PRO_PRICE"}, {instance.FieldProductHasDocuments, "FIELD_PRODUCT_HAS_DOCUMENTS"}, {instance.FieldProductRequestStatus, "FIELD_PRODUCT_REQUEST_STATUS"},
         {instance.FieldDocumentId, "FIELD_DOCUMENT_ID"}, {instance.FieldDocumentContent, "FIELD_DOCUMENT_CONTENT"}, {instance.FieldProductRequestType, "FIELD_PRODUCT_REQUEST_TYPE"}, {instance.FieldProductRequestTime, "FIELD_PRODUCT_REQUEST_TIME"}, {instance.FieldExternalAccount, "FIELD_EXTERNAL_ACCOUNT"}, {instance.FieldProductCategory, "FIELD_PRODUCT_CATEGORY"},
         {instance.FieldProductBasisType, "FIELD_PRODUCT_BASIS_TYPE"}, {instance.FieldInstrumentIds, "FIELD_INSTRUMENT_IDS"}, {instance.FieldInstrumentGroupIds, "FIELD_INSTRUMENT_GROUP_IDS"}, {instance.FieldTradingExchanges, "FIELD_TRADING_EXCHANGES"}, {instance.FieldAccountStatusReason, "FIELD_ACCOUNT_STATUS_REASON"},
         {instance.FieldMinimalProjectedBalance, "FIELD_MINIMAL_PROJECTED_BALANCE"}, {instance.FieldPdtConfirmationMode, "FIELD_PDT_CONFIRMATION_MODE"}, {instance.FieldPdtConfirmation, "FIELD_PDT_CONFIRMATION"}, {instance.FieldOperationType2, "FIELD_OPERATION_TYPE2"}, {instance.FieldBidVenue, "FIELD_BID_VENUE"},
         {instance.FieldAskVenue, "FIELD_ASK_VENUE"}, {instance.FieldVenue, "FIELD_VENUE"}, {instance.FieldIsDataSource, "FIELD_IS_DATA_SOURCE"}, {instance.FieldDataSourceTrInstrId, "FIELD_DATA_SOURCE_TR_INSTR_ID"}, {instance.FieldDataSourceRouteId, "FIELD_DATA_SOURCE_ROUTE_ID"},
         {instance.FieldTargetTrInstrId, "FIELD_TARGET_TR_INSTR_ID"}, {instance.FieldExternalLinkUrl, "FIELD_EXTERNAL_LINK_URL "}, {instance.FieldExternalLinkClientUseInternalBrowser, "FIELD_EXTERNAL_LINK_CLIENT_USE_INTERNAL_BROWSER"}, {instance.FieldExternalResource, "FIELD_EXTERNAL_RESOURCE"},
         {instance.FieldExternalLinkParameters, "FIELD_EXTERNAL_LINK_PARAMETERS"}, {instance.FieldCorpActionType, "FIELD_CORP_ACTION_TYPE"}, {instance.FieldBeginProjectedBalance, "FIELD_BEGIN_PROJECTED_BALANCE"}, {instance.FieldUploadedAmount, "FIELD_UPLOADED_AMOUNT"}, {instance.FieldCashOrderQty, "FIELD_CASH_ORDER_QTY"},
         {instance.FieldMinPasswordLength, "FIELD_MIN_PASSWORD_LENGTH"}, {instance.FieldFirstDayChange, "FIELD_FIRST_DAY_CHANGE"}, {instance.FieldRanking30Day, "FIELD_RANKING_30_DAY"}, {instance.FieldRanking60Day,"FIELD_RANKING_60_DAY"}, {instance.FieldRanking120Day, "FIELD_RANKING_120_DAY"}, {instance.FieldIsL1, "FIELD_IS_L1"},
         {instance.FieldIsMd, "FIELD_IS_MD"}, {instance.FieldIsL3, "FIELD_IS_L3"}, {instance.FieldAccruedDividends, "FIELD_ACCRUED_DIVIDENDS"}, {instance.FieldListType, "FIELD_LIST_TYPE"}, {instance.FieldValueInstrumentSectorCustomListId, "FIELD_VALUE_INSTRUMENT_SECTOR_СUSTOM_LIST_ID"},
         {instance.FieldValueInstrumentIndustryCustomListId, "FIELD_VALUE_INSTRUMENT_INDUSTRY_СUSTOM_LIST_ID"}, {instance.FieldCalculatedDrawdown, "FIELD_CALCULATED_DRAWDOWN"}, {instance.FieldMarketCap, "FIELD_MARKET_CAP"}, {instance.FieldAnnouncementDate, "FIELD_ANNOUNCEMENT_DATE"}, {instance.FieldDeclarationDate, "FIELD_DECLARATION_DATE"},
         {instance.FieldRecordDate, "FIELD_RECORD_DATE"}, {instance.FieldExDate, "FIELD_EX_DATE"}, {instance.FieldPaymentDate, "FIELD_PAYMENT_DATE"}, {instance.FieldUnit, "FIELD_UNIT"}, {instance.FieldTaxationDetailRate, "FIELD_TAXATIONDETAIL_RATE"},
         {instance.FieldIsIgnoreUnfixedList, "FIELD_IS_IGNORE_UNFIXED_LIST"}, {instance.FieldAllowFractionalTrading, "FIELD_ALLOW_FRACTIONAL_TRADING"}, {instance.FieldTradeRouteId, "FIELD_TRADE_ROUTE_ID"}, {instance.FieldInstrumentName, "FIELD_INSTRUMENT_NAME"}, {instance.FieldMarketConsensusPercentType, "FIELD_MARKET_CONSENSUS_PERCENT_TYPE"},
         {instance.FieldAlgorithmTopLongTopShortExpertChoice, "FIELD_ALGORITHM_TOP_LONG_TOP_SHORT_EXPERT_CHOICE"}, {instance.FieldWithdrawableOptionsPremium, "FIELD_WITHDRAWABLE_OPTIONS_PREMIUM"}, {instance.FieldFixgatewayId, "FIELD_FIXGATEWAY_ID"}, {instance.FieldLossLimitPerTrade, "FIELD_LOSS_LIMIT_PER_TRADE"},
         {instance.FieldProductIsDefault, "FIELD_PRODUCT_IS_DEFAULT"}, {instance.FieldTimeRangeType, "FIELD_TIME_RANGE_TYPE"}, {instance.FieldTimeRangeNumber, "FIELD_TIME_RANGE_NUMBER"}, {instance.FieldAlgorithmContainerType, "FIELD_ALGORITHM_CONTAINER_TYPE"}, {instance.FieldAlgorithmFilterName, "FIELD_ALGORITHM_FILTER_NAME"}, {instance.FieldUnsettledDeposit, "FIELD_UNSETTLED_DEPOSIT"}, 
         {instance.FieldLastChange, "FIELD_LAST_CHANGE"}, {instance.FieldTitle, "FIELD_TITLE"}, {instance.FieldTooltip, "FIELD_TOOLTIP"}, {instance.FieldUrl, "FIELD_URL"}, {instance.FieldBrokerMessageResponseType, "FIELD_BROKER_MESSAGE_RESPONSE_TYPE"}, 
         {instance.FieldShowInSetting, "FIELD_SHOW_IN_SETTING"}, {instance.FieldAllowCustomSlTpTriggerPrice, "FIELD_ALLOW_CUSTOM_SL_TP_TRIGGER_PRICE"}, {instance.FieldSlTriggerPrice, "FIELD_SL_TRIGGER_PRICE"}, {instance.FieldTpTriggerPrice, "FIELD_TP_TRIGGER_PRICE"}, {instance.FieldSlTpTriggerPrice, "FIELD_SL_TP_TRIGGER_PRICE"}, 
         {instance.FieldColorInFront,"FIELD_COLOR_IN_FRONT"}, {instance.FieldIsUnread,"FIELD_IS_UNREAD"}, {instance.FieldMessageIds,"FIELD_MESSAGE_IDS"}, {instance.FieldShowPopup,"FIELD_SHOW_POPUP"}, {instance.FieldInstrumentListId,"FIELD_INSTRUMENT_LIST_ID"}};
   }

   /// <summary>
   /// Returns the name followed by the number in brackets. GetFieldName(13) returns "PRICE[13]". A
   /// number with no entry returns the number twice, so GetFieldName(5000) returns "5000[5000]".
   /// Names the static constructor added for unnamed tags also print in that doubled form.
   /// </summary>
   internal static string GetFieldName(int id) {
      string res;
      if (!fieldNames.TryGetValue(id, out res))
         res = id.ToString();
      // The bracketed number is always appended, so the output shows the numeric tag even when a
      // name was found.
      return res + "[" + id.ToString() + "]";
   }

   /*----------------- TABLE OF RESPONSE CODE NAMES -------------------*/
   private static Dictionary<int,string> responseCodeNames = new Dictionary<int,string>();
   /// <summary>
   /// Returns only the name from the response-code table built by reflection, with no bracketed
   /// suffix. An unknown code returns the bare number, for example "3". Every code comes back as a
   /// number if the static constructor failed before reaching that scan.
   /// </summary>
   internal static string GetResponseCodeName(int id) {
      string res;
      if (!responseCodeNames.TryGetValue(id, out res))
         res = id.ToString();
      return res;
   }

   /*----------------- TABLE OF EVENT NAMES -------------------*/
   private static Dictionary<int,string> eventNames = new Dictionary<int,string>();
   /// <summary>
   /// Looks the number up in the event-name table built from FieldSet's public static fields. It
   /// uses the same name-plus-bracketed-number format as GetFieldName, and falls back to the number
   /// when no name is found.
   /// </summary>
   internal static string GetTableFieldName(int id) {
      string res;
      if (!eventNames.TryGetValue(id, out res))
         res = id.ToString();
      return res + "[" + id.ToString() + "]";
   }
}
}//ns
