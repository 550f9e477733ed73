/*
 * Builds and sends a code-89 news subscription change without waiting for a reply. A Subscribe
 * action maps to Switch.Subscribe and any other action to Switch.UnsubscribeAll. The quote route
 * id goes in its own group, -1 when the caller gives none. Exceptions are logged.
 */
using System;
using App.Messaging;
using com.TalnoNor.Trading.util;
using FieldModel;
using ReferenceModels;

namespace TalnoNor.Messages
{
	internal class NewsSubscription : TradeMessageBase
	{
		public NewsSubscription() : this(new FieldSet())
		{
		}

		public NewsSubscription(FieldSet fieldSet) : base(fieldSet)
		{
			Code = 89;
		}

		public Switch GetSubscriptionType()
		{
			// The field must hold a boxed byte, which is then converted to Switch.
			return (Switch)(byte)GetField(fieldIds.SubscriptionType);
		}

		public void SetSubscriptionType(Switch type)
		{
			SetField(fieldIds.SubscriptionType, (byte)type);
		}

		public static void ProcessSubscribeNews(MessageProcessor2 processor, Messages3.SubscribeNewsMessage subscribeNewsMessage)
		{
			try
			{
				NewsSubscription news = new NewsSubscription();
				news.SetSubscriptionType(subscribeNewsMessage.GetAction() == Messages3.SubscriptionAction.Subscribe
													      ? Switch.Subscribe
													      : Switch.UnsubscribeAll);
				var str = new QuoteRouteRequestFields();
				str.SetQuoteRouteId(subscribeNewsMessage.GetQuoteRouteId() ?? -1);
				news.Fields.AddGroup(str);

				processor.SendRequest(news);
			}
			catch (Exception ex)
			{
				Utils.Log(ex);
			}
		}
	}
}
