/*
 * Turns raw binary messages into trading message objects. ParseMessages reads the bytes into a
 * field set and, when a Validator is set, checks a trailing signature. It then pulls out the
 * message type, client order id and request id, and hands the field set to the decoder that the
 * constructor registered for that type. The client order id and request id are then stamped on the
 * first decoded message. The class also holds several name and route lookup tables, which it
 * exposes directly and Reset partly clears, plus session settings and an optional gateway (Parser)
 * that decoders and GetOrderNumber call back into.
 */
namespace App.Decoders
{
    internal partial class ClientContext : Gateway.IRouteDirectory
    {
        /// <summary>
        /// Field tags looked up in each incoming field set; REQID_LONG is read only when REQID is
        /// absent.
        /// </summary>
        private const int MSGTYPE = 0;
        private const int SIGNATURE = 239;
        private const int CLORDID = 91;
        private const int REQID = 19;
        private const int REQID_LONG = 6;
        /// <summary>
        /// Maps boxed int message codes to IMessageConverter instances; the Hashtable indexer
        /// returns null for a missing code, which ParseMessages treats as an unknown message.
        /// </summary>
        protected System.Collections.Hashtable decoders = new System.Collections.Hashtable();
        private System.Collections.Hashtable codec_name = new System.Collections.Hashtable();
        private System.Collections.Generic.Dictionary<int, string> code_name = new System.Collections.Generic.Dictionary<int, string>();
        private readonly System.Collections.Concurrent.ConcurrentDictionary<int, string> code_name_cache = new System.Collections.Concurrent.ConcurrentDictionary<int, string>();
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, int> cipher_name_cache = new System.Collections.Concurrent.ConcurrentDictionary<string, int>();
        private readonly System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, string>> groups = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, string>>();
        /// <summary>
        /// Set through Validator; while it is null no signature is checked.
        /// </summary>
        private App.Messaging.CertificateVerifier validator;
        private int instrum_limit;
        /// <summary>
        /// Assigned only by the constructor and left null otherwise; it must be set before the
        /// decoders are built, because some decoder constructors receive it directly.
        /// </summary>
        internal App.Trading.Gateway.ZaltalixGateway Parser { get; private set; }
        private string instrum_curr;

        /// <summary>
        /// Decodes the whole byte array into tagged fields through a BinaryBuffer; any exception
        /// from Read propagates to ParseMessages.
        /// </summary>
        private FieldModel.FieldSet ReadFieldSet(byte[] msg)
        {
            FieldModel.FieldSet fields = new FieldModel.FieldSet();
            App.Messaging.BinaryBuffer buffer = new App.Messaging.BinaryBuffer(msg);
            fields.Read(buffer);
            return fields;
        }

        public com.TalnoNor.Trading.message.Message[] ParseMessages(byte[] msg)
        {
            FieldModel.FieldSet fieldSet = null;
            try
            {
                fieldSet = ReadFieldSet(msg);
            }
            catch
            {
                // Any read failure ends parsing here with an empty array, logging the length and,
                // when there are at least four bytes, the first four byte values.
                if (msg.Length >= 4)
                {
                    com.TalnoNor.Trading.util.Utils.Log("Critical error during message parsing. Length is {0}. Head is {1} {2} {3} {4}",
                       msg.Length, msg[0], msg[1], msg[2], msg[3]);
                } else
                {
                    com.TalnoNor.Trading.util.Utils.Log("Critical error during message parsing. Length is {0}.", msg.Length);
                }
                return new com.TalnoNor.Trading.message.Message[0];
            }

            short msgtype = 0;
            string ClOrdID = null;
            long? ReqID = null;

            FieldModel.FieldBase aValue;
            if (fieldSet.Fields.TryGetValue(MSGTYPE, out aValue))
            {
                // Without tag 0 the type stays 0, which the constructor never registers, so such a
                // message ends in the unknown-message branch.
                msgtype = (short)aValue.Value;
            }
            if (fieldSet.Fields.TryGetValue(SIGNATURE, out aValue))
            {
                byte[] signature = aValue.Value as byte[];
                // The signature check runs before the ids are read or anything is logged; on
                // failure the message is replaced by a single KeepAliveRequest and no decoder
                // runs.
                if (!VerifySignature(msg, signature))
                {
                    var _message = new TalnoNor.Messages.KeepAliveRequest();
                    return new com.TalnoNor.Trading.message.Message[1] { _message };
                }
            }
            if (fieldSet.Fields.TryGetValue(CLORDID, out aValue)) {
                ClOrdID = (string)aValue.Value;
            }
            if (fieldSet.Fields.TryGetValue(REQID, out aValue)) {
                // The int-valued tag takes priority; the long-valued tag 6 is read only when tag
                // 19 is missing.
                ReqID = (int)aValue.Value;
            }
            if (ReqID == null && fieldSet.Fields.TryGetValue(REQID_LONG, out aValue)) {
                ReqID = (long)aValue.Value;
            }

            if (com.TalnoNor.Trading.util.Utils.IsDebug)
            {
                if (com.TalnoNor.Trading.util.Utils.IsLoggedMessageType(msgtype))
                    com.TalnoNor.Trading.util.Utils.Log(" in: " + fieldSet.ToString());
            }

            // Gateway logging happens only when both a created content registry and a gateway
            // exist.
            if (App.Content2.ContentRegistry.ContentCreated != null)
            {
                if (Parser != null)
                    Parser.LogMessage(fieldSet, msgtype, false, msg.Length);
            }

            // The short type is widened to int before lookup because boxed keys compare by type as
            // well as value, so a boxed short would not match the int keys the constructor stores.
            var decoder = (IMessageConverter)decoders[(int)msgtype];
            if (decoder == null)
            {
                com.TalnoNor.Trading.util.Utils.Log("Unknown message: " + msgtype);
                // Unlike the parse-failure path, which returns an empty array, an unregistered
                // type returns null.
                return null;
            }

            com.TalnoNor.Trading.message.Message[] messages = decoder.ConvertFields(fieldSet);

            // 432 is the code the constructor binds to CompressedMessageDecoder; after decoding,
            // that message is logged a second time with type -1 and length 0.
            if (msgtype == 432 && Parser != null && App.Content2.ContentRegistry.ContentCreated != null)
            {
                Parser.LogMessage(fieldSet, -1, false, 0);
            }

            // add client order id and request id
            if (messages.Length > 0)
            {
                // Only the first decoded message receives the ids. ClientOrderId is always
                // assigned, so it becomes null when tag 91 was absent, while ReqerenceId keeps its
                // earlier value when no request id was found.
                var message = messages[0];
                if (message != null)
                {
                    message.ClientOrderId = ClOrdID;
                    if (ReqID.HasValue)
                    {
                        message.ReqerenceId = ReqID.Value;
                    }
                }
            }

            return messages;
        }

        internal int[] GetCodes()
        {
            // Copies the registered codes in Hashtable enumeration order, which is not sorted;
            // codes that share a decoder, such as 72 and 3, each appear separately.
            int[] codes = new int[decoders.Count];
            decoders.Keys.CopyTo(codes, 0);
            return codes;
        }

        /// <summary>
        /// Returns the live table rather than a copy, so callers that add or clear entries change
        /// what LookupName sees.
        /// </summary>
        public System.Collections.Hashtable LegacyTable {
            get {
                return codec_name;
            }
        }

        public System.Collections.Generic.Dictionary<int, string> NameById {
            get {
                return code_name;
            }
        }

        public string LookupName(int id)
        {
            // A missing id yields an empty string rather than null.
            if (!codec_name.ContainsKey(id))
            {
                return "";
            }
            return (string)codec_name[id];
        }

        public ClientContext(App.Trading.Gateway.ZaltalixGateway parser = null)
        {
            // Parser is assigned first because Quote1Decoder and InstrumentParser below take it as
            // a constructor argument; without a gateway they receive null.
            if (parser != null)
            {
                Parser = parser;
            }
            // Decoders constructed with this hold a reference back to the context and can use its
            // tables and callbacks.
            decoders[42] = new TimeZoneParser(this);
            decoders[56] = new PassthroughParser();
            decoders[40] = new EmptyDecoder(this);
            decoders[49] = new StatusDecoder();
            decoders[57] = new TradeStatusDecoder();
            decoders[1] = new Quote1Decoder(this, Parser);
            decoders[102] = new Quote2Decoder(this);
            decoders[103] = new Quote3Decoder(this);
            decoders[31] = new InstrumentTypeParser();
            decoders[2] = new InstrumentParser(this, Parser);
            decoders[113] = new InstrumentPricesParser(this);
            // Codes 72 and 3, and later 409 and 413, each share one decoder instance.
            decoders[72] = decoders[3] = new ContractDecoder();
            decoders[27] = new OpenOrderDecoder(this);
            decoders[17] = new PositionDecoder(this);
            decoders[18] = new ClosePositionDecoder(this);
            decoders[14] = new AccountSnapshotBuilder();
            decoders[78] = new OperationUpdateDecoder(this);
            decoders[105] = new OrderTypeTifDecoder(this);
            decoders[41] = new UserInfoDecoder(this);
            decoders[50] = new TradeMessageDecoder(this);
            decoders[13] = new StopOutDecoder();
            decoders[111] = new Level2Decoder(this);
            decoders[47] = new DialogRegisteringDecoder(this);
            decoders[51] = new TextMessageDecoder2();
            decoders[52] = new GenericMessageDecoder();
            decoders[68] = new SymbolDecoder();
            decoders[64] = new ProfileDecoder();
            decoders[67] = new ListingDecoder();
            decoders[75] = new PassthroughDecoder();
            decoders[402] = new HrMessageDecoder();
            decoders[404] = new HoldingMessageDecoder();
            decoders[408] = new BalanceMessageDecoder();
            decoders[406] = new ExecutionMessageDecoder();
            decoders[80] = new QuoteMessageDecoder();
            decoders[550] = new WrapperMessageDecoder();
            decoders[409] = decoders[413] = new CommissionDecoder(this);
            decoders[411] = new SimpleMessageDecoder();
            decoders[45] = new ParameterListDecoder(this);
            decoders[84] = new MultiItemDecoder(this);
            decoders[85] = new TradingCalendarDecoder();
            decoders[86] = new AccountInfoDecoder();
            decoders[87] = new RepeatingGroupDecoder(this);
            decoders[414] = new AlgorithmDataDecoder();
            decoders[90] = new EmptyMessageDecoder2();
            decoders[81] = new ObjectWrapperDecoderC();
            decoders[55] = new ObjectWrapperDecoderB();
            decoders[88] = new AccountOperationDecoder(this);
            decoders[415] = new OrderEventDecoder();
            decoders[416] = new ManagementFeeDecoder();
            decoders[417] = new RiskPlanDecoder();
            decoders[423] = new NestedListDecoder();
            decoders[477] = new OrderUpdateDecoder(this);
            decoders[419] = new InstrumentsDecoder(this);
            decoders[421] = new MinimumPriceDecoder(this);
            decoders[425] = new InstrumentListDecoder(this);
            decoders[427] = new HpMessageDecoder();
            decoders[114] = new InstrumentDayBarDecoder(this);
            decoders[430] = new SimpleStatusDecoder2();
            decoders[431] = new ReferenceDecoder();
            decoders[432] = new CompressedMessageDecoder(this);
            decoders[91] = new ItemDictionaryDecoder(this);
            decoders[435] = new PriceLevelDecoder();
            decoders[92] = new ReportParamsDecoder();
            decoders[96] = new ExecutionReportDecoder(this);
            decoders[99] = new AccountUpdateDecoder();
            decoders[97] = new SimpleStatusDecoder3();
            decoders[100] = new TradableIdDecoder();
            decoders[95] = new SingleIdDecoder();
            decoders[101] = new OrderSnapshots.OrderSnapshotProvider();
            decoders[437] = new ReferenceDecoder2(this);
            decoders[439] = new FlagDecoder2(this);
            decoders[119] = new SessionDecoder();
            decoders[441] = new ContractSessionParser();
            decoders[442] = new GenericSetDecoder(this);
            decoders[443] = new TradingParamDecoder(this);
            decoders[440] = new FlagDecoder();
            decoders[445] = new SnapshotDecoder();
            decoders[446] = new InstrumentSearchDecoder();
            decoders[449] = new PriceLevelsDecoder();
            decoders[448] = new HeartbeatDecoder();
            decoders[121] = new ProductTypeDecoder();
            decoders[451] = new ObjectWrapperDecoderA();
            decoders[454] = new AlgorithmRangesDecoder();
            decoders[453] = new AlgorithmSubscribeDecoder();
            decoders[455] = new GainersLosersMessageBuilder();
            decoders[456] = new HighLowDecoder();
            decoders[501] = new LevelListDecoder();
            decoders[505] = new GainersLosersDecoder();
            decoders[510] = new HeatmapDecoder();
            decoders[123] = new StringMapDecoder();
            decoders[471] = new EmptyMessageDecoder();
            decoders[473] = new NestedListDecoder2();
            decoders[463] = new AccountDecoder();
            decoders[464] = new SimpleOrderDecoder();
            decoders[467] = new ItemListDecoder2();
            decoders[469] = new OrderEventDecoder2();
            decoders[475] = new TriggerListDecoder();
            decoders[468] = new ValueDecoder();
            decoders[480] = new ConfigMessageDecoder();
            decoders[481] = new PortfolioStatisticsDecoder();
            decoders[482] = new OrderSettingsDecoder();
            decoders[483] = new AlertMessageBuilder();
            decoders[124] = new AccountLoginDecoder();
            decoders[490] = new QuoteSnapshotDecoder();
            decoders[127] = new ItemListDecoder();
            decoders[125] = new AccountDetailsDecoder();
            decoders[129] = new RequestResponseDecoder();
            decoders[492] = new ExternalLinkDecoder();
            decoders[493] = new SimpleStatusDecoder();
            decoders[496] = new OptionChainParser();
            decoders[498] = new RecordListDecoder();
            decoders[462] = new StatusDecoder2();
            decoders[494] = new TradeReportDecoder();
            decoders[508] = new TextMessageDecoder();
            decoders[509] = new IdListDecoder();
            decoders[511] = new TalnoNor.Messages.CloseAccountDecoder();
        }
 
        public void Reset()
        {
            // Clears only the id-to-name tables; NameToId and RouteTable keep their contents.
            codec_name.Clear();
            code_name_cache.Clear();
            code_name.Clear();
        }

        public System.Collections.Concurrent.ConcurrentDictionary<int, string> IdToName {
            get {
                return code_name_cache;
            }
        }

        public System.Collections.Concurrent.ConcurrentDictionary<string, int> NameToId {
            get {
                return cipher_name_cache;
            }
        }

        internal App.Messaging.CertificateVerifier Validator {
            get {
                return validator;
            }
            set {
                validator = value;
            }
        }

        private bool VerifySignature(byte[] msg, byte[] signature)
        {
            // With no signature field or no validator the check passes.
            if (signature != null && validator != null)
            {
                // The signed region is everything before the last signature.Length + 4 bytes: a
                // 100-byte message with a 64-byte signature has its first 32 bytes verified.
                byte[] msgWoSig = new byte[(msg.Length - signature.Length - 4)];
                System.Array.Copy(msg, msgWoSig, msgWoSig.Length);
                if (!validator.Verify(msgWoSig, signature)) {
                    return false;
                }
            }
            return true;
        }

        internal long GetOrderNumber(com.TalnoNor.Trading.message.OpenOrderMessage msg)
        {
            // Without a gateway there is nothing to match against, and 0 is returned.
            if (Parser != null)
            {
                return Parser.MatchPendingOrder(msg);
            }
            return 0;
        }

        /// <summary>
        /// Plain accessors over instrum_limit and instrum_curr.
        /// </summary>
        public int MaxRetries { get { return instrum_limit; } set { instrum_limit = value; } }
        public string SessionId { get { return instrum_curr; } set { instrum_curr = value; } }

        internal IMessageConverter GetFallbackDecoder(int code)
        {
            // The code argument is not consulted: whatever code is asked for, the decoder
            // registered under 1 (Quote1Decoder from the constructor) is returned, or null when
            // nothing is registered under 1.
            if (decoders.ContainsKey(1)) {
                return (IMessageConverter)decoders[1];
            }
            return null;
        }

        /// <summary>
        /// The outer key is the route id and the inner key the source id, the order in which
        /// GetRouteName reads them.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, string>> RouteTable { get { return groups; } }

        // Поиск имени сообщения по Id
        public string GetRouteName(int routeId, int sourceId)
        {
            System.Collections.Generic.Dictionary<int, string> container;
            // A miss at either level gives an empty string.
            if (!groups.TryGetValue(routeId, out container))
            {
                return string.Empty;
            }
            string fieldSetId;
            if (!container.TryGetValue(sourceId, out fieldSetId))
            {
                return string.Empty;
            }
            return fieldSetId;
        }
    }
}
