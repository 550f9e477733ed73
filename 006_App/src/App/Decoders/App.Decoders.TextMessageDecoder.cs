/*
 * Turns each group 115 entry of the field set into a text message inside one UserMessage. Scalar
 * properties of each entry are copied across, and each of its nested entries becomes a
 * LocalizedText button record. That record takes its name, localized name, summary and priority
 * from the entry, and its translations from the entry's nodes. The UserMessage, holding one
 * TextMessageEntry per group entry in input order, is returned alone.
 */
namespace App.Decoders
{
	using com.TalnoNor.Trading.xmlmessage;
	using System.Collections.Generic;
	using com.TalnoNor.Trading.message ;
	using FieldModel ;
	using TalnoNor.Messages ;
	using Messages2 ;
	using InstrumentModels ;
	
	
	internal class TextMessageDecoder : IMessageConverter
	{
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			UserMessage message = new UserMessage();
			foreach (InstrumentDefinition item in fieldSet.GetGroups<InstrumentDefinition>(115))
			{
				com.TalnoNor.Trading.xmlmessage.TextMessage textMessage = new com.TalnoNor.Trading.xmlmessage.TextMessage();
				textMessage.Num = item.Sequence.ToString();
				textMessage.Time = item.Timestamp;
				textMessage.ProductID = item.MaxQuantity;
				textMessage.TitleText = item.Title;
				textMessage.Text = item.Code;
				textMessage.IsUnread = item.IsActive;
				textMessage.ResponceCase = item.Aliases;
				foreach (ServerGroupMessage group in item.Entries)
				{
					// A fresh list for each nested entry keeps one button's translations out of
					// the next.
					List<global::Trading.Orders.Translation> list = new List<global::Trading.Orders.Translation>();
					foreach (SymbolNames names in group.Nodes)
					{
						global::Trading.Orders.Translation caption = new global::Trading.Orders.Translation();
						caption.LanguageCode = names.Prefix;
						caption.Text = names.Name;
						caption.ShortText = names.Code;
						list.Add(caption);
					}
					global::Trading.Orders.LocalizedText buttonsData = new global::Trading.Orders.LocalizedText();
					buttonsData.Name = group.Host;
					buttonsData.LocalizedName = group.Address;
					buttonsData.Summary = group.Region;
					buttonsData.Priority = group.Order;
					buttonsData.Translations = list;
					textMessage.BrokerMessageCustomButtonsData.Add(buttonsData);
				}
				message.Messages.Add(new TextMessageEntry(textMessage));
			}
			Message[] array = new Message[1];
			array[0] = message;
			return array;
		}
	}
}
