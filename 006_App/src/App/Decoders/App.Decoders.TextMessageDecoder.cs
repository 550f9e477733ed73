namespace App.Decoders
{
	using com.TalnoNor.Trading.xmlmessage;
	using System.Collections.Generic;
	using com.TalnoNor.Trading.message ;
	using FieldModel ;
	using TalnoNor.Messages ;
	using Messages2 ;
	using InstrumentModels ;
	
	
	/// <summary>
	/// Decodes broker text messages, each with its rows of custom buttons.
	/// </summary>
	internal class TextMessageDecoder : IMessageConverter
	{
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			UserMessage message = new UserMessage();
			foreach (InstrumentDefinition item in fieldSet.GetGroups<InstrumentDefinition>(115))
			{
				TextMessage textMessage = new TextMessage();
				textMessage.Num = item.Sequence.ToString();
				textMessage.Time = item.Timestamp;
				textMessage.ProductID = item.MaxQuantity;
				textMessage.TitleText = item.Title;
				textMessage.Text = item.Code;
				textMessage.IsUnread = item.IsActive;
				// The fields are copied under the names the group model gives them; the order of
				// the button rows and captions follows the wire.
				textMessage.ResponceCase = item.Aliases;
				foreach (ServerGroupMessage group in item.Entries)
				{
					// Every entry gets its own caption list, so the button rows never share one.
					List<ButtonCaption> list = new List<ButtonCaption>();
					foreach (SymbolNames names in group.Nodes)
					{
						ButtonCaption caption = new ButtonCaption();
						caption.SetPrefix(names.Prefix);
						caption.SetName(names.Name);
						caption.SetCode(names.Code);
						list.Add(caption);
					}
					BrokerMessageButtonsData buttonsData = new BrokerMessageButtonsData();
					buttonsData.SetHost(group.Host);
					buttonsData.SetAddress(group.Address);
					buttonsData.SetRegion(group.Region);
					buttonsData.SetOrder(group.Order);
					buttonsData.SetNodes(list);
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
