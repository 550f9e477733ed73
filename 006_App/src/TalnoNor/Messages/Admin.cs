/*
 * Defines the typed messages for the session and administrative side of the trading protocol:
 * login, password and trading-password changes, user profiles, business rejects, client version
 * and code lists, time windows, entitlements, and session notices. Each class wraps a FieldSet
 * held by its base class. The constructor stamps a numeric Code, and the getters and setters move
 * values to and from field ids. Most classes chain a parameterless constructor, which builds an
 * empty FieldSet for an outgoing request, to one that takes a received FieldSet for reading a
 * reply. A few static helpers build a request from a screen or connection message and hand it to
 * the gateway, either through OrderCache.SendAndGetSingle or through SendRequest. Getters that
 * unbox GetField's result straight to a value type need the field present with exactly that boxed
 * type; getters guarded by HasField return a fallback instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using App.Messaging;
using com.TalnoNor.Trading.util;
using FieldModel;
using LorbeVik.Connection;

namespace TalnoNor.Messages
{
    internal partial class SessionResetRequest : AlertMessageBase
    {
        public SessionResetRequest()
        {
            this.Code = 484;
        }

        /// <summary>
        /// Writes the constant 105 into ClientPanelId; the explicit byte cast makes the stored
        /// value a boxed byte, so anything that reads it back must unbox it as a byte, not as an
        /// int.
        /// </summary>
        private void SetResetMarker()
        {
             this.SetField(fieldIds.ClientPanelId, (byte)105);
        }

    }

    internal partial class AlertAcknowledgement : AlertMessageBase
    {
        /// <summary>
        /// The getter unboxes as long, which matches what the setter stores; a value stored under
        /// this id as an int would make the getter throw InvalidCastException.
        /// </summary>
        public long AlertId
        {
            get { return (long)this.GetField(fieldIds.FieldAlertId); }
            set { this.SetField(fieldIds.FieldAlertId, value); }
        }

        public AlertAcknowledgement()
        {
            this.Code = 485;
        }


    }

    internal partial class AlgorithmSubscribeRequest : TradeMessageBase
	{
		/// <summary>
		/// The setter stores the enum as a byte. The getter unboxes to byte first and then converts
		/// to the enum, so it works whatever the enum's underlying type is; unboxing the object
		/// straight to the enum would fail unless that type were byte.
		/// </summary>
		public com.TalnoNor.Trading.commons.cache.Algorithm.AlgorithmSubscribeType SubscribeType
		{
			get
			{
                return (com.TalnoNor.Trading.commons.cache.Algorithm.AlgorithmSubscribeType)(byte) GetField(fieldIds.SubscriptionAction);
			}
			set
			{
				SetField(fieldIds.SubscriptionAction, (byte) value);
			}
		}

		/// <summary>
		/// The subscription id shares the FieldAlgorithmId slot and is kept as a long in both
		/// directions.
		/// </summary>
		public long SubscriptionId
		{
			get
			{
				return (long) GetField(fieldIds.FieldAlgorithmId);
			}
			set
			{
				SetField(fieldIds.FieldAlgorithmId, value);
			}
		}

		public AlgorithmSubscribeRequest()
        {
            // Unlike the other classes here, the code comes from a named constant rather than a
            // numeric literal.
            Code = CODE_SELVIFEN_ALGORITHM_SUBSCRIBE_MESSAGE;
		}

	}

    internal class BrandingRequest : TradeMessageBase
    {

        /// <summary>
        /// Chains to the FieldSet constructor with a fresh empty set, so Code and the defaults are
        /// assigned in one place for both outgoing and received messages.
        /// </summary>
        public BrandingRequest()
            : this(new FieldSet())
        {
        }

        public BrandingRequest(FieldSet fieldSet) :
            base(fieldSet)
        {
            Code = 122;
            // SetDefaults runs only after Code is assigned; BrandingRequest and PasswordChange are
            // the only classes in this file that call it from their constructors.
            SetDefaults();
        }

        public void SetBrandingKey(string brandingKey)
        {
            this.SetField(fieldIds.Key, brandingKey);
        }

        public void SetMode(byte mode)
        {
            // The mode is stored as a byte under the generic Type field, so readers must unbox it
            // as a byte.
            this.SetField(fieldIds.Type, mode);
        }
    }

    internal partial class BusinessReject : TradeMessageBase
    {
        public BusinessReject()
            : this(new FieldSet())
        { }

        public BusinessReject(FieldSet fieldSet)
            : base(fieldSet)
        {
            Code = 49;
        }

        /// <summary>
        /// Unboxes the Id field as long; this needs the field to have been set, for example through
        /// SetMessageId, which stores a long.
        /// </summary>
        public long GetMessageId()
        {
            return (long)GetField(fieldIds.Id);
        }

        public void SetMessageId(long id)
        {
            SetField(fieldIds.Id, id);
        }

        public string GetComment()
        {
            return (string)GetField(fieldIds.Comment);
        }

        /// <summary>
        /// Uses a type pattern instead of a cast, so a missing field or a value of any other boxed
        /// type gives -1, which is RejectReason.Undefined, instead of an exception. For example, a
        /// boxed short 433 yields RefusedByRule, but a boxed int 433 yields Undefined because the
        /// pattern does not convert between numeric types.
        /// </summary>
        public RejectReason GetRejectReason()
        {
            object test = this.GetField(fieldIds.ErrorCode);

            if (test is short value)
                return (RejectReason)value;
            else
                return (RejectReason)((-1));
        }

        public void SetComment(string comment)
        {
            SetField(fieldIds.Comment, comment);
        }

        #region RejectReason enum
        /// <summary>
        /// The underlying type is short to match the short that GetRejectReason reads. Members with
        /// a Description carry a key made of "BusinessRejectMessage." and their own number;
        /// Undefined, the alias MaxHistoryDepth and the members from ServerBusy through
        /// AccountSuspended have none, so code that reads the attribute must cope with its absence.
        /// </summary>
        public enum RejectReason : short
        {
            Undefined = -1,
            [Description("BusinessRejectMessage.0")]
            None = 0,
            [Description("BusinessRejectMessage.28")]
            InvalidField = 28,
            [Description("BusinessRejectMessage.31")]
            InvalidValue = 31,
            [Description("BusinessRejectMessage.201")]
            RequestLimit = 201,
            // The history loader's name of the request limit (the server's history queue is full).
            MaxHistoryDepth = RequestLimit,
            [Description("BusinessRejectMessage.202")]
            RequestDenied = 202,
            [Description("BusinessRejectMessage.203")]
            Unauthorized = 203,
            [Description("BusinessRejectMessage.220")]
            Disabled = 220,
            [Description("BusinessRejectMessage.221")]
            Suspended = 221,
            [Description("BusinessRejectMessage.222")]
            Expired = 222,
            [Description("BusinessRejectMessage.223")]
            Locked = 223,
            [Description("BusinessRejectMessage.224")]
            Throttled = 224,
            [Description("BusinessRejectMessage.225")]
            Duplicate = 225,
            /// <summary>
            /// Placed out of numeric order; enum values are explicit, so the order of members
            /// changes nothing.
            /// </summary>
            ServerBusy = 191,
            [Description("BusinessRejectMessage.338")]
            PasswordExpired = 338,
            [Description("BusinessRejectMessage.339")]
            PasswordInvalid = 339,
            ExchangeClosed = 385,
            MarketHalted = 386,
            ExchangeUnavailable = 387,
            OrderBlocked = 388,
            QuoteUnavailable = 389,
            SymbolUnknown = 390,
            AccountSuspended = 414,
            [Description("BusinessRejectMessage.433")]
            RefusedByRule = 433,
            [Description("BusinessRejectMessage.434")]
            RefusedByLimit = 434,
            [Description("BusinessRejectMessage.435")]
            RefusedByPolicy = 435,
            [Description("BusinessRejectMessage.445")]
            SessionRefused = 445
        }
        #endregion

        /// <summary>
        /// Holds the three refused-by reasons plus None. List.Contains checks it with a linear
        /// scan, which is cheap for four entries.
        /// </summary>
        private static readonly List<RejectReason> refusedReasons = new List<RejectReason>
        {
            RejectReason.RefusedByRule,
            RejectReason.RefusedByLimit,
            RejectReason.RefusedByPolicy,

            RejectReason.None
        };




    }

    internal class OrderReference : TradeMessageBase
    {

        public OrderReference()
            : this(new FieldSet())
        {
        }

        public OrderReference(FieldSet fieldSet) :
            base(fieldSet)
        {
            Code = 46;
        }

        /// <summary>
        /// The order id is an unboxed long, while the on-behalf, account and target ids below are
        /// unboxed ints; each getter must match the type its setter stored.
        /// </summary>
        public long GetOrderId()
        {
            return (long)GetField(fieldIds.OrderId);
        }

        public void SetOrderId(long orderId)
        {
            SetField(fieldIds.OrderId, orderId);
        }

        public int GetOnBehalfId()
        {
            return (int)GetField(fieldIds.OnBehalfUserId);
        }

        public void SetOnBehalfId(int onBehalfId)
        {
            SetField(fieldIds.OnBehalfUserId, onBehalfId);
        }

        public int GetAccountId()
        {
            return (int)GetField(fieldIds.AccountId);
        }

        public void SetAccountId(int id)
        {
            SetField(fieldIds.AccountId, id);
        }

        /// <summary>
        /// The target id is stored under the InstrumentId field, so a change to that field's
        /// meaning affects this pair of methods.
        /// </summary>
        public int GetTargetId()
        {
            return (int)GetField(fieldIds.InstrumentId);
        }

        public void SetTargetId(int id)
        {
            SetField(fieldIds.InstrumentId, id);
        }
    }

    internal class StatusRequest : TradeMessageBase
    {
        public StatusRequest()
        {
            Code = 448;
        }

        /// <summary>
        /// Builds a new request on every call and passes it to SendRequest, whereas the other
        /// static helpers in this file go through OrderCache.SendAndGetSingle.
        /// </summary>
        public static void Send(App.Trading.Gateway.ZaltalixGateway processor)
        {
            processor.SendRequest(new StatusRequest());
        }
    }

    internal class PasswordChange : TradeMessageBase
    {

        public PasswordChange()
            : this(new FieldSet())
        {
        }

        public PasswordChange(FieldSet fieldSet) :
            base(fieldSet)
        {
            Code = 64;
            SetDefaults();
        }

        public void SetUserId(int userId)
        {
            SetField(fieldIds.UserId, userId);
        }

        public string GetPassword()
        {
            return (string)GetField(fieldIds.Password);
        }

        public void SetPassword(string password)
        {
            SetField(fieldIds.Password, password);
        }

        public string GetNewPassword()
        {
            return (string)GetField(fieldIds.NewPassword);
        }

        public void SetNewPassword(string password)
        {
            SetField(fieldIds.NewPassword, password);
        }

        public void SetVerificationPassword(string verificationPassword)
        {
            SetField(fieldIds.VerificationPassword, verificationPassword);
        }

        public void SetRequestId(int requestId)
        {
            SetField(fieldIds.RequestId, requestId);
        }

        /// <summary>
        /// Unboxes ChangePwdStatus as a byte and widens it to int, so the field must hold a boxed
        /// byte; LoginRequest.GetStatus reads the same field but returns the byte itself.
        /// </summary>
        public int GetStatus()
        {
            return (byte)GetField(fieldIds.ChangePwdStatus);
        }

        /// <summary>
        /// Returns 0 when FieldMinPasswordLength is absent; otherwise the field must hold a boxed
        /// int.
        /// </summary>
        public int GetSessionIndex()
        {
            if (!HasField(fieldIds.FieldMinPasswordLength))
                return 0;

            return (int)GetField(fieldIds.FieldMinPasswordLength);
        }

        /// <summary>
        /// The getter's as-cast yields null instead of throwing when the stored value is not a
        /// string.
        /// </summary>
        public string Token
        {
            get { return GetField(fieldIds.AccessToken) as string; }
            set { SetField(fieldIds.AccessToken, value); }
        }

        /// <summary>
        /// The change of the user's password (the change-password dialog's request): the old and the new password, and
        /// the confirmation code when the user typed one. Waits for the server's answer: its status (the change's status
        /// as Connections.RequestRoute numbers it) becomes the request's reply, a reject's text its error.
        /// </summary>
        internal static void ChangePassword(App.Trading.Gateway.ZaltalixGateway processor, global::Screens.PasswordChangeRequest message)
        {
            PasswordChange request = new PasswordChange();
            request.SetPassword(message.OldPassword);
            request.SetNewPassword(message.NewPassword);
            // The verification field is written only for a non-empty code, so a blank code leaves
            // the field out of the message instead of sending an empty value.
            if (!string.IsNullOrEmpty(message.ConfirmCode))
                request.SetVerificationPassword(message.ConfirmCode);
            // The reply type is PasswordChange itself; after the call the answer is read back from
            // message.SourceMessage.
            processor.OrderCache.SendAndGetSingle<PasswordChange>(request, message);
            PasswordChange answer = message.SourceMessage as PasswordChange;
            // When SourceMessage is null or not a PasswordChange (a reject, for example), the
            // as-cast gives null and azpf keeps whatever value it had.
            if (answer != null)
                message.azpf = (global::Connections.RequestRoute)answer.GetStatus();
        }
    }

    internal partial class LoginRequest : TradeMessageBase
    {

        public LoginRequest()
            : this(new FieldSet())
        {
        }

        public LoginRequest(FieldSet fieldSet) :
            base(fieldSet)
        {
            // Code 440 carries the old and new password pair under the same field ids that
            // PasswordChange uses.
            Code = 440;
        }

        public string GetPassword()
        {
            return (string)GetField(fieldIds.Password);
        }

        public void SetPassword(string password)
        {
            SetField(fieldIds.Password, password);
        }

        public string GetNewPassword()
        {
            return (string)GetField(fieldIds.NewPassword);
        }

        public void SetNewPassword(string password)
        {
            SetField(fieldIds.NewPassword, password);
        }

        public byte GetStatus()
        {
            return (byte)GetField(fieldIds.ChangePwdStatus);
        }

        /// <summary>
        /// The change of the user's trading password (the trading-password screen's request): the old and the new
        /// password. Waits for the server's answer; a reject's text becomes the request's error.
        /// </summary>
        internal static void ChangeTradingPassword(App.Trading.Gateway.ZaltalixGateway processor, global::Screens.TradingPasswordChangeRequest message)
        {
            LoginRequest request = new LoginRequest();
            request.SetPassword(message.OldPassword);
            request.SetNewPassword(message.NewPassword);
            // Unlike ChangePassword, no status is read back from the answer after the call
            // returns.
            processor.OrderCache.SendAndGetSingle<LoginRequest>(request, message);
        }

    }

    internal class UserProfile : TradeMessageBase
    {

        public UserProfile()
            : this(new FieldSet())
        {
        }

        public UserProfile(FieldSet fieldSet) :
            base(fieldSet)
        {
            Code = 67;
        }

        /// <summary>
        /// The list fields in this class (accounts, allowed accounts, routes, instruments, rules
        /// and reports) are passed through as raw strings; nothing here parses them.
        /// </summary>
        public string GetAccounts()
        {
            return (string)GetField(fieldIds.Accounts);
        }

        public void SetAccounts(string accounts)
        {
            SetField(fieldIds.Accounts, accounts);
        }

        public string GetAllowedAccounts()
        {
            return (string)GetField(fieldIds.Accs);
        }

        public void SetAllowedAccounts(string accs)
        {
            SetField(fieldIds.Accs, accs);
        }

        public string GetRoutes()
        {
            return (string)GetField(fieldIds.RouteList);
        }

        public void SetRoutes(string routes)
        {
            SetField(fieldIds.RouteList, routes);
        }

        public string GetInstruments()
        {
            return (string)GetField(fieldIds.InstrumentList);
        }

        public void SetInstruments(string instruments)
        {
            SetField(fieldIds.InstrumentList, instruments);
        }

        public string GetRules()
        {
            return (string)GetField(fieldIds.RulesList);
        }

        public void SetRules(string rules)
        {
            SetField(fieldIds.RulesList, rules);
        }

        public string GetReports()
        {
            return (string)GetField(fieldIds.Reports);
        }

        public void SetReports(string reports)
        {
            SetField(fieldIds.Reports, reports);
        }

        /// <summary>
        /// Unboxes a bool with no HasField check, so a profile without IsPwdExpired throws here;
        /// IsBlocked and NeedsVerification below behave the same way, unlike the guarded getters of
        /// LoginSession.
        /// </summary>
        public bool IsPasswordExpired()
        {
            return (bool)GetField(fieldIds.IsPwdExpired);
        }

        public void SetPasswordExpired(bool isPwdExpired)
        {
            SetField(fieldIds.IsPwdExpired, isPwdExpired);
        }

        public string GetFirstName()
        {
            return (string)GetField(fieldIds.Firstname);
        }

        public void SetFirstName(string firstName)
        {
            SetField(fieldIds.Firstname, firstName);
        }

        public string GetLastName()
        {
            return (string)GetField(fieldIds.Lastname);
        }

        public void SetLastName(string lastName)
        {
            SetField(fieldIds.Lastname, lastName);
        }

        public string GetMiddleName()
        {
            return (string)GetField(fieldIds.Middlename);
        }

        public void SetMiddleName(string middleName)
        {
            SetField(fieldIds.Middlename, middleName);
        }

        public string GetAddress()
        {
            return (string)GetField(fieldIds.StreetAddress);
        }

        public void SetAddress(string address)
        {
            SetField(fieldIds.StreetAddress, address);
        }

        public string GetCity()
        {
            return (string)GetField(fieldIds.City);
        }

        public void SetCity(string city)
        {
            SetField(fieldIds.City, city);
        }

        public string GetCountry()
        {
            return (string)GetField(fieldIds.Country);
        }

        public void SetCountry(string conntry)
        {
            SetField(fieldIds.Country, conntry);
        }

        public string GetZip()
        {
            return (string)GetField(fieldIds.Zip);
        }

        public void SetZip(string zip)
        {
            SetField(fieldIds.Zip, zip);
        }

        public string GetState()
        {
            return (string)GetField(fieldIds.State);
        }

        public void SetState(string state)
        {
            SetField(fieldIds.State, state);
        }

        public string GetPhone()
        {
            return (string)GetField(fieldIds.Phone);
        }

        public void SetPhone(string phone)
        {
            SetField(fieldIds.Phone, phone);
        }

        public string GetPhonePassword()
        {
            return (string)GetField(fieldIds.PhonePwd);
        }

        public void SetPhonePassword(string phonePwd)
        {
            SetField(fieldIds.PhonePwd, phonePwd);
        }

        public string GetEmail()
        {
            return (string)GetField(fieldIds.Email);
        }

        public void SetEmail(string email)
        {
            SetField(fieldIds.Email, email);
        }

        public bool IsBlocked()
        {
            return (bool)GetField(fieldIds.IsBlocked);
        }

        public void SetBlocked(bool blocked)
        {
            SetField(fieldIds.IsBlocked, blocked);
        }

        public bool NeedsVerification()
        {
            return (bool)GetField(fieldIds.NeedVerificationPwd);
        }

        public void SetNeedsVerification(bool needVerification)
        {
            SetField(fieldIds.NeedVerificationPwd, needVerification);
        }
    }

    internal class EntitlementStatus : TradeMessageBase
    {

        public EntitlementStatus()
            : this(new FieldSet())
        {
        }

        public EntitlementStatus(FieldSet fieldSet) :
            base(fieldSet)
        {
            Code = 445;
        }

        public TradeDirection Status
        {
            // Read-only. The byte in NodeId is converted to TradeDirection in two steps, which
            // works whatever the enum's underlying type is.
            get { return (TradeDirection)(byte)GetField(fieldIds.NodeId); }
        }

        public byte Flags
        {
            get
            {
                // Flags come raw from NodeState as a byte; no bits are interpreted here.
                return (byte)GetField(fieldIds.NodeState);
            }
        }
    }

    internal class SerializableMessage : TradeMessageBase
    {
        public SerializableMessage(FieldSet fieldsSet)
            : base(fieldsSet)
        {
            Code = 550;
        }

        /// <summary>
        /// Static, so one value is shared by every SerializableMessage in the process rather than
        /// held per instance.
        /// </summary>
        public static bool UseLegacyFormat;

        /// <summary>
        /// Frames the message as a 4-byte length prefix followed by the field bytes. The fields are
        /// first written to a scratch BinaryBuffer, with Int32.MaxValue as the second argument, so
        /// the body length is known before the output array is sized.
        /// </summary>
        public override byte[] Serialize()
        {
            BinaryBuffer res = new BinaryBuffer();
            Fields.Write(res, Int32.MaxValue);

            int mlen = res.Length;
            // Four extra bytes make room for the prefix; the prefix counts only the body, not
            // itself.
            byte[] buf = new byte[mlen + 4];

            // BitConverter returns the bytes in the machine's order, and the loop reverses them
            // into buf[0..3]. On a little-endian machine, mlen 300 (0x12C) comes back as 2C 01 00
            // 00 and is written as 00 00 01 2C, most significant byte first.
            byte[] mlenbuf = BitConverter.GetBytes(mlen);
            for (int i = 0; i < 4; i++)
            {
                buf[3 - i] = mlenbuf[i];
            }

            // The destination offset of 4 places the body directly after the prefix.
            res.ReadBytes(mlen, buf, 4);

            return buf;
        }

        /// <summary>
        /// Returns -1 when RequestId is absent. The id is kept as an int, so the setter's unchecked
        /// cast drops the high bits: 4294967297 (2^32 + 1) is stored as 1.
        /// </summary>
        public override long ReqerenceId
        {
            get
            {
                var isAnyId = Fields.HasField(fieldIds.RequestId);
                if (!isAnyId)
                    return -1;
                return (int)GetField(fieldIds.RequestId);
            }
            set { SetField(fieldIds.RequestId, (int)value); }
        }
    }

    internal partial class TimeWindowRequest : TradeMessageBase
    {
        /// <summary>
        /// Returns 0 when UserId is absent, so an unset user and user 0 cannot be told apart.
        /// </summary>
        public int UserId
        {
            get
            {
                if (!HasField(fieldIds.UserId))
                    return 0;
                else
                    return (int)GetField(fieldIds.UserId);
            }
            set { SetField(fieldIds.UserId, value); }
        }

        /// <summary>
        /// Stored under TradableInstrumentId. The setter ignores null, so assigning null leaves any
        /// earlier value in place rather than removing the field.
        /// </summary>
        public long? Quantity
        {
            get { return this.fields.GetValueAs<long?>(fieldIds.TradableInstrumentId); }
            set
            {
                if (value.HasValue)
                    fields.SetValue(fieldIds.TradableInstrumentId, value.Value);
            }
        }

        /// <summary>
        /// Same rule as Quantity: a null assignment is skipped, and the byte goes under the generic
        /// Type field.
        /// </summary>
        public byte? Mode
        {
            get { return this.fields.GetValueAs<byte?>(fieldIds.Type); }
            set
            {
                if (value.HasValue)
                    fields.SetValue(fieldIds.Type, value.Value);
            }
        }

        /// <summary>
        /// Unboxes a DateTime directly, so BeginDayDate must hold a boxed DateTime; EndTime has the
        /// same requirement for EndDayDate.
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return (DateTime)GetField(fieldIds.BeginDayDate);
            }
            set { SetField(fieldIds.BeginDayDate, value); }
        }

        public DateTime EndTime
        {
            get
            {
                return (DateTime)GetField(fieldIds.EndDayDate);
            }
            set { SetField(fieldIds.EndDayDate, value); }
        }
        /// <summary>
        /// Both constructors are private, so only code inside TimeWindowRequest, such as Process,
        /// can create one.
        /// </summary>
        private TimeWindowRequest()
            : this(new FieldSet())
        { }
        private TimeWindowRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            Code = 497;
        }

    }

    internal partial class TimeWindowRequest
    {
        /// <summary>
        /// The object initializer runs after the constructor, so Code is already 497 when the
        /// setters run. Int32.Parse throws for a null, non-numeric or out-of-range AccountId before
        /// anything is sent, and a null RecordId or Level leaves that field absent.
        /// </summary>
        internal static void Process(App.Trading.Gateway.ZaltalixGateway selviFenMsgProcessor, global::Connections.HistoryRangeRequest message)
        {
            TimeWindowRequest cenMsg = new TimeWindowRequest
            {
                UserId = Int32.Parse(message.AccountId),
                Quantity = message.RecordId,
                Mode = message.Level,
                StartTime = message.StartTime,
                EndTime = message.EndTime
            };

            // The reply is expected as App.Alerts.DividendResponseMessage, not as a
            // TimeWindowRequest.
            selviFenMsgProcessor.OrderCache.SendAndGetSingle<App.Alerts.DividendResponseMessage>(cenMsg, message);
        }
    }

    internal partial class SequenceUpdate : TradeMessageBase
    {
        /// <summary>
        /// The sequence number shares the FieldProductId slot and is read and written as an int;
        /// EntitlementRequest keeps its sequence number in the same field id.
        /// </summary>
        private int SequenceNumber
        {
            get
            {
                return (int)GetField(fieldIds.FieldProductId);
            }
            set { SetField(fieldIds.FieldProductId, value); }
        }

        public SequenceUpdate()
            : this(new FieldSet())
        { }

        public SequenceUpdate(FieldSet fieldSet)
            : base(fieldSet)
        {
            Code = 126;
        }

    }

    internal partial class DateRangeUpdate : TradeMessageBase
    {
        public DateRangeUpdate()
            : this(new FieldSet())
        { }

        public DateRangeUpdate(FieldSet fieldSet)
            : base(fieldSet)
        {
            Code = 130;
        }

        private DateTime FromDate
        {
            // The getter expects StartTime to hold a tick count as a long and builds the DateTime
            // from it; ToDate reads EndTime the same way.
            get { return new DateTime((long)GetField(fieldIds.StartTime)); }
            set { SetField(fieldIds.StartTime, value); }
        }

        private DateTime ToDate
        {
            get { return new DateTime((long)GetField(fieldIds.EndTime)); }
            set { SetField(fieldIds.EndTime, value); }
        }

    }

    internal partial class EntitlementRequest : TradeMessageBase
    {
        private int SequenceNumber
        {
            get
            {
                return (int)GetField(fieldIds.FieldProductId);
            }
            set { SetField(fieldIds.FieldProductId, value); }
        }

        /// <summary>
        /// Round-trips the enum through a byte in FieldProductRequestType, using the same two-step
        /// cast as AlgorithmSubscribeRequest.SubscribeType.
        /// </summary>
        private com.TalnoNor.Trading.commons.cache.EntitlementSystem.EntitlementProductRequestType ProductRequestType
        {
            get
            {
                return (com.TalnoNor.Trading.commons.cache.EntitlementSystem.EntitlementProductRequestType)(byte)GetField(fieldIds.FieldProductRequestType);
            }
            set
            {
                SetField(fieldIds.FieldProductRequestType, (byte)value);
            }
        }

        public EntitlementRequest()
            : this(new FieldSet())
        { }

        public EntitlementRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            Code = 128;
        }

        /// <summary>
        /// Each call passes the document group to Fields.AddGroup; nothing here checks for a group
        /// added twice.
        /// </summary>
        public void AddDocumentGroup(DocumentMessage documentGroup)
        {
            Fields.AddGroup(documentGroup);
        }

    }

    internal class ClientVersion : TradeMessageBase
    {

        public ClientVersion()
            : this(new FieldSet())
        {
        }

        public ClientVersion(FieldSet fieldSet) :
            base(fieldSet)
        {
            Code = 75;
        }

        /// <summary>
        /// Writes a fixed string literal into Password instead of a value supplied by a caller.
        /// </summary>
        public void SetPlaceholderPassword()
        {
            SetField(fieldIds.Password, "hello");
        }

        public string GetPassword()
        {
            return (string)GetField(fieldIds.Password);
        }

        public string GetVersion()
        {
            return (string)GetField(fieldIds.ProtocolId);
        }

        public void SetVersion(string version)
        {
            SetField(fieldIds.ProtocolId, version);
        }

        /// <summary>
        /// Returns Int32.MaxValue when the field is absent, so a message without a build number
        /// compares greater than or equal to any real number, such as 12000.
        /// </summary>
        public int GetBuildNumber()
        {
            if (!Fields.HasField(fieldIds.MaxSelvifenFieldIndex))
                return Int32.MaxValue;

            return (int)GetField(fieldIds.MaxSelvifenFieldIndex);
        }

        public void SetBuildNumber(int number)
        {
            SetField(fieldIds.MaxSelvifenFieldIndex, number);
        }

        /// <summary>
        /// Yields 0 (default(long)) when Id is absent; this uses Fields.GetLong instead of unboxing
        /// GetField's result.
        /// </summary>
        public long MessageId { get { return Fields.HasField(fieldIds.Id) ? Fields.GetLong(fieldIds.Id) : default(long); } }
    }

    internal class CodeListRequest : TradeMessageBase
    {
        public CodeListRequest()
            : this(new FieldSet())
        {
        }

        public CodeListRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            Code = 428;
        }

        /// <summary>
        /// Shares both its field id and its Int32.MaxValue fallback with
        /// ClientVersion.GetBuildNumber.
        /// </summary>
        public int GetNumber()
        {
            if (!Fields.HasField(fieldIds.MaxSelvifenFieldIndex))
                return Int32.MaxValue;

            return (int)GetField(fieldIds.MaxSelvifenFieldIndex);
        }

        public void SetNumber(int number)
        {
            SetField(fieldIds.MaxSelvifenFieldIndex, number);
        }

        public void SetCodes(int[] codes)
        {
            // The whole int array is stored as one value under MessageCode.
            SetField(fieldIds.MessageCode, codes);
        }
    }

    internal partial class TimeWindowNotice : TradeMessageBase
    {
        /// <summary>
        /// Returns 0 when UserId is absent, the same rule as TimeWindowRequest.UserId.
        /// </summary>
        public int UserId
        {
            get
            {
                if (!HasField(fieldIds.UserId))
                    return 0;
                else
                    return (int)GetField(fieldIds.UserId);
            }
            set { SetField(fieldIds.UserId, value); }
        }


        public DateTime StartTime
        {
            get
            {
                return (DateTime)GetField(fieldIds.BeginDayDate);
            }
            set { SetField(fieldIds.BeginDayDate, value); }
        }

        public DateTime EndTime
        {
            get          {
                return (DateTime) GetField(fieldIds.EndDayDate);
            }
            set { SetField(fieldIds.EndDayDate, value); }
        }

        /// <summary>
        /// Private constructors, as in TimeWindowRequest, so no code outside this class can create
        /// a notice.
        /// </summary>
        private TimeWindowNotice()
            : this(new FieldSet())
        { }

        private TimeWindowNotice(FieldSet fieldSet)
            : base(fieldSet)
        {
            Code = 495;
        }

    }

    internal class LoginSession : TradeMessageBase
    {

        public LoginSession()
            : this(new FieldSet())
        {
        }

        public LoginSession(FieldSet fieldSet) :
            base(fieldSet)
        {
            Code = 42;
        }

        public string GetVerificationPassword()
        {
            return (string)GetField(fieldIds.VerificationPassword);
        }

        public void SetVerificationPassword(string verificationPassword)
        {
            SetField(fieldIds.VerificationPassword, verificationPassword);
        }

        public void SetTokenId(string tokenID)
        {
            SetField(fieldIds.TokenId, tokenID);
        }

        /// <summary>
        /// Returns null when TokenId is absent, whereas GetIdentifier returns an empty string in
        /// the same case.
        /// </summary>
        public string GetTokenId()
        {
            if (!Fields.HasField(fieldIds.TokenId))
                return null;

            return (string)GetField(fieldIds.TokenId);
        }

        public void SetBuildDate(string dateOfBuild)
        {
            SetField(fieldIds.DateOfBuild, dateOfBuild);
        }

        public void SetConnectionMode(ServerConnectionMode mode)
        {
            // The enum is widened to int before storing, so readers must unbox it as an int.
            SetField(fieldIds.ConnectionMode, (int)mode);
        }

        public void SetToken(string token)
        {
            SetField(fieldIds.AccessToken, token);
        }

        public void SetClientType(int ctype)
        {
            SetField(fieldIds.ClientType, ctype);
        }

        public string GetLogin()
        {
            return (string)GetField(fieldIds.Login);
        }

        public void SetLogin(string login)
        {
            SetField(fieldIds.Login, login);
        }

        public void SetPassword(string password)
        {
            SetField(fieldIds.Password, password);
        }

        public string GetSessionId()
        {
            return (string)GetField(fieldIds.SessionId);
        }

        public void SetSessionId(string sessionId)
        {
            SetField(fieldIds.SessionId, sessionId);
        }

        /// <summary>
        /// Casting the object to int? gives null for a null value and the number for a boxed int;
        /// any other boxed type throws InvalidCastException.
        /// </summary>
        public int? GetUserId()
        {
            return (int?)GetField(fieldIds.UserId);
        }

        public void SetUserId(int id)
        {
            SetField(fieldIds.UserId, id);
        }

        public string GetFirstName()
        {
            return (string)GetField(fieldIds.Firstname);
        }

        /// <summary>
        /// Convert.ToByte accepts any convertible numeric value and returns 0 for null, but throws
        /// OverflowException for values outside 0 to 255, such as 300.
        /// </summary>
        public byte GetAccessLevel()
        {
            return Convert.ToByte(GetField(fieldIds.TradingUnlockLogic));
        }

        public string GetLastName()
        {
            return (string)GetField(fieldIds.Lastname);
        }

        public string GetMiddleName()
        {
            return (string)GetField(fieldIds.Middlename);
        }

        public string GetAddress()
        {
            return (string)GetField(fieldIds.StreetAddress);
        }

        public string GetCity()
        {
            return (string)GetField(fieldIds.City);
        }

        public string GetCountry()
        {
            return (string)GetField(fieldIds.Country);
        }

        public string GetZip()
        {
            return (string)GetField(fieldIds.Zip);
        }

        public string GetState()
        {
            return (string)GetField(fieldIds.State);
        }

        public string GetAccounts()
        {
            return (string)GetField(fieldIds.Accounts);
        }

        public void SetAccounts(string accounts)
        {
            SetField(fieldIds.Accounts, accounts);
        }

        /// <summary>
        /// Guarded by HasField, so a message without NeedVerificationPwd counts as needing no
        /// verification.
        /// </summary>
        public bool NeedsVerification()
        {
            if (!Fields.HasField(fieldIds.NeedVerificationPwd))
                return false;

            return (bool)GetField(fieldIds.NeedVerificationPwd);
        }

        public VerificationMode GetVerificationMode()
        {
            // The verification mode is read only when verification is needed. If the mode field is
            // missing, a code by e-mail (VerificationMode.Email) is asked for. When no verification
            // is needed the result is always 0.
            if (NeedsVerification())
                if (Fields.HasField(fieldIds.TwoFaType))
                    return (VerificationMode)((byte)GetField(fieldIds.TwoFaType));
                else
                    return VerificationMode.Email;

            return (VerificationMode)0;
        }

        /// <summary>
        /// Reads PwdExpired, not the IsBlocked field that UserProfile uses, and returns false when
        /// that field is absent.
        /// </summary>
        public bool IsBlocked()
        {
            if (!Fields.HasField(fieldIds.PwdExpired))
                return false;

            return (bool)GetField(fieldIds.PwdExpired);
        }

        /// <summary>
        /// Returns 0 when TimeZoneOffset is absent; the offset's unit is not interpreted here.
        /// </summary>
        public int GetOffset()
        {
            if (!Fields.HasField(fieldIds.TimeZoneOffset))
                return 0;

            return (int)GetField(fieldIds.TimeZoneOffset);
        }

        public void SetOffset(int offset)
        {
            SetField(fieldIds.TimeZoneOffset, offset);
        }

        public string GetIdentifier()
        {
            if (!Fields.HasField(fieldIds.TimeZoneId))
                return "";

            return (string)GetField(fieldIds.TimeZoneId);
        }

        public void SetIdentifier(string id)
        {
            SetField(fieldIds.TimeZoneId, id);
        }

        public void SetBrandingKey(string brandingKey)
        {
            SetField(fieldIds.BrandingKey, brandingKey);
        }

        /// <summary>
        /// Sets client IP.
        /// </summary>
        public void SetIpAddress(string IP)
        {
            // The address goes under Source, the same field id that SessionNotice.GetSource reads
            // from its own messages.
            SetField(fieldIds.Source, IP);
        }

        public void SetRememberMe(bool value)
        {
            // The flag is written as a byte of 1 or 0 under the field id None, not as a bool.
            fields.SetByte(fieldIds.None, value ? (byte)1 : (byte)0);
        }

        public bool? GetKeepAlive()
        {
            // Returns null when the flag was never sent, so callers must handle three states;
            // SetKeepAlive writes a plain bool under the same IsUnfixedList id.
            return fields.GetNullableBool(fieldIds.IsUnfixedList);
        }

        public void SetKeepAlive(bool value)
        {
            fields.SetBool(fieldIds.IsUnfixedList, value );
        }

        public void SetExternalResourceId(byte extResId)
        {
            fields.SetByte(fieldIds.ExtResource, extResId);
        }

        public string GetNote()
        {
            if (!Fields.HasField(fieldIds.VerificationDescription))
                return null;

            // Returns null when VerificationDescription is absent; GetKind below reads
            // VerificationType without such a guard.
            return fields.GetString(fieldIds.VerificationDescription);
        }

        public void SetNote(string text)
        {
            SetField(fieldIds.VerificationDescription, text);
        }

        public string GetKind()
        {
            return fields.GetString(fieldIds.VerificationType);
        }

        public void SetKind(string type)
        {
            SetField(fieldIds.VerificationType, type);
        }

        public void SetCustomerNumber(string customerNo)
        {
            SetField(fieldIds.FieldExternalAccount, customerNo);
        }

        public override string ToString()
        {
            // The text is whatever fields.Describe produces for every field currently in the set.
            return fields.Describe();
        }
    }

    internal class SessionNotice : TradeMessageBase
    {

        public SessionNotice()
            : this(new FieldSet())
        {
        }

        public SessionNotice(FieldSet fieldSet) :
            base(fieldSet)
        {
            Code = 56;
        }

        public string GetText()
        {
            return (string)GetField(fieldIds.Text);
        }

        public void SetText(string text)
        {
            SetField(fieldIds.Text, text);
        }

        public string GetSessionId()
        {
            return (string)GetField(fieldIds.SessionId);
        }

        public void SetSessionId(string sessionId)
        {
            SetField(fieldIds.SessionId, sessionId);
        }

        public void SetUserId(int userId)
        {
            SetField(fieldIds.UserId, userId);
        }

        public short? GetCode()
        {
            // A null value returns null (the default of short?), and a boxed short returns its
            // value; any other boxed type makes the cast to short? throw InvalidCastException.
            object test = this.GetField(fieldIds.ErrorCode);

            if (test == null)
                return default;

            return (short?)test;
        }

        /// <summary>
        /// Who ended the session: empty or absent when it is this session itself.
        /// </summary>
        public string GetSource()
        {
            return (string)GetField(fieldIds.Source);
        }

        public byte? GetStatusCode()
        {
            // Casting to byte? gives null for a null value and the number for a boxed byte; a
            // boxed int here would throw InvalidCastException.
            return (byte?)this.GetField(fieldIds.Type);
        }
    }
}
