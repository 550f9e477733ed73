using App.Trading.Gateway;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons.connection;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using LorbeVik.Connection;
using TradingGateway;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ConnectionHandler = Connections.ConnectionHandler;
using ConnectionOptions = App.Messaging.VerificationSettings;
using QuoteSubscription = App.Messages.SubscriptionList;
using QuoteSubscriptionItem = App.Messages.SubscribeItem;
using HistoryParams = Charting3.HistoryRequest;
using PlaceOrderRequest = App.Messages.OrderRequestMessage;
using ReportParams = App.Messages.ReportDefinition;
using OrderReport = Trading.Orders.QuickTableSet;
using SubscriptionEntry = TalnoNor.Messages.ClusterNodeGroup;
using ClusterConnectParams = Connections.ConnectionParams;
using ClusterConnectResult = App.Trading.Gateway.LoginResponse;
using ClusterTokenInfo = App.Messaging.AccessTokens;
using IClusterPositionReport = App.Messages2.OrderTypeTifMessage;
using Strings = Localization.Localizer;

namespace TradeCluster
{
	/// <summary>
	/// The cluster processor's requests: routing the terminal's requests to the streams, the
	/// password change and the token refresh at the login server, the lookup of an order's account.
	/// </summary>
	public partial class ClusterMsgProcessor
	{
		partial void RouteRequest(VendorMessageBase message)
		{
			string accountId = message.GetAccountId();
			if (!string.IsNullOrEmpty(accountId))
			{
				Account account = MainCache.Instance().Cache.GetAccounts().GetAccount(accountId);
				IVendorObject sendingStream;
				// An account unknown to the cache goes to the default trade stream. A known
				// account whose node key matches no current stream falls through to the type
				// switch below.
				if (account == null)
				{
					sendingStream = this._firstConnectionProcessor;
				}
				else
				{
					sendingStream = this.FindStreamByKey(account.ClusterNode);
				}
				if (sendingStream != null)
				{
					((IVendorStream)sendingStream).SendMessageToVendor(message);
					return;
				}
			}
			else if (!string.IsNullOrEmpty(message.GetClusterNode()))
			{
				IVendorObject nodeStream = this.FindStreamByKey(message.GetClusterNode()) ?? this._firstConnectionProcessor;
				if (nodeStream != null)
				{
					((IVendorStream)nodeStream).SendMessageToVendor(message);
					return;
				}
			}
			switch (message.GetMessageType())
			{
				// Logon messages are not sent anywhere: the cluster token is written onto them and
				// they are handed back to the caller.
				case MessageType.Logon:
					ClusterLogonMessage logonMessage = message as ClusterLogonMessage;
					if (logonMessage != null)
					{
						logonMessage.SetToken(this.m_addressAndAuthorizationData?.m_authAndAddresses?.AccessToken);
						return;
					}
					break;
				case MessageType.HistoryRequest:
				case MessageType.ReportRequest:
					HistoryRequestMessage historyRequestMessage = message as HistoryRequestMessage;
					if (historyRequestMessage != null)
					{
						historyRequestMessage.GetOptions().SetClusterToken(this.m_addressAndAuthorizationData?.m_authAndAddresses?.AccessToken);
					}
					else
					{
						ReportRequestMessage reportRequestMessage = message as ReportRequestMessage;
						if (reportRequestMessage != null)
						{
							reportRequestMessage.GetOptions().SetClusterToken(this.m_addressAndAuthorizationData?.m_authAndAddresses?.AccessToken);
						}
					}
					// A throwaway history stream is opened per request and disposed after the
					// send; when no history node is known, the message is dropped silently.
					using (ZaltalixGateway historyStream = this.CreateHistoryStream())
					{
						if (historyStream != null)
						{
							historyStream.SendMessageToVendor(message);
						}
					}
					break;
				case MessageType.ChangePassword:
					this.ChangePassword((ChangePasswordRequest)message);
					return;
				case MessageType.InstrumentRequest:
					// Instrument requests go to the stream serving the instrument's quote route;
					// they are dropped when there is no route id or no stream for it.
					int? quoteRouteId = ((VendorMessageEnvelope)message).GetOptions()?.GetInstrument()?.QuoteRouteId;
					if (quoteRouteId.HasValue)
					{
						((IVendorStream)this.GetStreamSubscribedForQuoteRouteId(quoteRouteId.Value))?.SendMessageToVendor(message);
						return;
					}
					break;
				default:
					this._firstConnectionProcessor?.SendMessageToVendor(message);
					return;
			}
		}

		partial void RefreshToken()
		{
			if (!this.m_bInited)
			{
				return;
			}
			ClusterAuthData addressAndAuthorizationData = this.m_addressAndAuthorizationData;
			if (this.m_addressAndAuthorizationData == null)
			{
				return;
			}
			ClusterTokenInfo authAndAddresses = addressAndAuthorizationData.m_authAndAddresses;
			if (authAndAddresses == null)
			{
				return;
			}
			// Locks the auth data object captured above. A Connect that swaps
			// m_addressAndAuthorizationData in the meantime is not serialized with this refresh.
			lock (addressAndAuthorizationData)
			{
				try
				{
					// The timer fires every 10 s, so refreshing when 15 s or less remain leaves at
					// least one more tick before expiry; for example, 14 s left triggers a refresh
					// now.
					long refreshThreshold = 15L;
					if (authAndAddresses.SecondsUntilExpiry > refreshThreshold)
					{
						return;
					}
					ClusterTokenRefreshMessage cbReq = new ClusterTokenRefreshMessage();
					cbReq.SetToken(authAndAddresses.RefreshToken);
					ClusterTokenRefreshMessage refreshReply = FixProcessor.Connect(cbReq, addressAndAuthorizationData.m_address, addressAndAuthorizationData.m_useSsl) as ClusterTokenRefreshMessage;
					if (refreshReply != null)
					{
						// Writes through the field rather than the captured local, so if Connect
						// replaced the auth data, the new token lands on the new object.
						this.m_addressAndAuthorizationData.m_authAndAddresses = refreshReply.GetTokenInfo();
					}
				}
				catch
				{
					// Any failure of the refresh request ends the session rather than retrying
					// with a token that is about to expire.
					this.Disconnect(DisconnectReason.ByRefreshTokenMesage);
				}
			}
		}

		private void ChangePassword(ChangePasswordRequest changePasswordMsg)
		{
			// Password changes go straight to the login address with the login session id, so they
			// need a completed FirstConnect.
			if (this.m_connectReconnectInfo == null || !this.m_connectReconnectInfo.SessionId.HasValue)
			{
				changePasswordMsg.FailReason = "Error. Password was not changed.";
				return;
			}
			ChangePasswordMessage changePasswordMessage = new ChangePasswordMessage();
			changePasswordMessage.SetOldPassword(changePasswordMsg.GetOldPassword());
			changePasswordMessage.SetNewPassword(changePasswordMsg.GetNewPassword());
			// The login session id is sent in the verification-type field, and the format field
			// repeats the same number.
			changePasswordMessage.SetAdditionalVerificationType(this.m_connectReconnectInfo.SessionId.Value);
			changePasswordMessage.SetAdditionalVerificationFormat((int)changePasswordMessage.GetAdditionalVerificationType());
			string token = this.m_addressAndAuthorizationData?.m_authAndAddresses?.AccessToken;
			if (!string.IsNullOrEmpty(token))
			{
				changePasswordMessage.ClusterToken = token;
			}
			if (!string.IsNullOrEmpty(changePasswordMsg.GetAdditionalVerificationPassword()))
			{
				changePasswordMessage.SetField(FixDictionary.Fields.AdditionalPassword, changePasswordMsg.GetAdditionalVerificationPassword());
			}
			Message message = FixProcessor.Connect(changePasswordMessage, this.m_connectReconnectInfo.Address, this.m_connectReconnectInfo.UseSsl);
			ChangePasswordMessage changePasswordReply = message as ChangePasswordMessage;
			if (changePasswordReply != null)
			{
				int reason = changePasswordReply.GetReason();
				// Reply reason 0 means accepted, 1 means more verification is needed and 2 means
				// the verification was wrong; any other value is reported as a failure.
				if (reason == 0)
				{
					changePasswordMsg.FailReason = "accepted";
					return;
				}
				if (reason == 1)
				{
					changePasswordMsg.FailReason = "needVerification";
					return;
				}
				if (reason == 2)
				{
					changePasswordMsg.FailReason = "wrongVerification";
					return;
				}
				changePasswordMsg.FailReason = "Error. Password was not changed.";
				return;
			}
			BusinessRejectMessage reasonMessage = message as BusinessRejectMessage;
			if (reasonMessage != null)
			{
				int businessRejectCode = reasonMessage.GetBusinessRejectCode();
				if (businessRejectCode == 28 || businessRejectCode == 31 || businessRejectCode == 201 || businessRejectCode == 202 || businessRejectCode == 203 || businessRejectCode == 221 || businessRejectCode == 222 || businessRejectCode == 223)
				{
					changePasswordMsg.FailReason = "BusinessRejectMessage." + businessRejectCode.ToString();
					// The reason text is taken from the localized strings when a key exists, and
					// from the server text otherwise.
					changePasswordMsg.SetReasonText(Charting.Localization2.HasKey(changePasswordMsg.GetReasonCode()) ? Strings.GetString(changePasswordMsg.GetReasonCode()) : reasonMessage.GetText());
					return;
				}
				string businessRejectReason = reasonMessage.GetText();
				if (!string.IsNullOrEmpty(businessRejectReason))
				{
					changePasswordMsg.FailReason = businessRejectReason;
					return;
				}
			}
			changePasswordMsg.FailReason = "Error. Password was not changed.";
		}

		partial void SendSessionExpired()
		{
			SessionExpiredMessage message = new SessionExpiredMessage();
			this.ForwardToListener(message);
		}

		partial void FindOrderAccount(CancelOrderRequest cancelOrderMessage, ref Account account)
		{
			if (cancelOrderMessage.GetOrderId() != null)
			{
				DataCacheStore dataCache = MainCache.Instance().Cache;
				string orderId = cancelOrderMessage.GetOrderId();
				Order order = dataCache.GetOrderStore().GetOrder(orderId);
				if (order != null)
				{
					account = order.GetAccount();
				}
				if (account == null)
				{
					OrderHistoryEntry historyOrder = dataCache.GetOrderStore().GetHistoryOrder(orderId);
					if (historyOrder != null)
					{
						account = ((Order)historyOrder).GetAccount();
					}
				}
				if (account == null && dataCache.DCache != null)
				{
					OrderHistoryEntry archivedOrder = dataCache.DCache.GetOrderStore().GetArchivedOrder(orderId);
					if (archivedOrder != null)
					{
						account = ((Order)archivedOrder).GetAccount();
					}
				}
				if (account == null && dataCache.DCache != null && long.TryParse(orderId, out long order_intId))
				{
					// A non-numeric order id skips this step, and the cancel goes to the default stream.
					List<Order> list = MainCache.Instance().Cache.GetOrderStore().GetOrders(order_intId, false);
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
		}
	}
}
