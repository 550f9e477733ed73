using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

using FieldModel;

using TalnoNor.Messages;

namespace App.Decoders
{

    /// <summary>
    /// Converts an interest-on-balance plan, with its per-asset entries, into one NestedListData
    /// message.
    /// </summary>
    internal class NestedListDecoder: IMessageConverter
    {

        /// <exception cref="System.Exception"/>
		public Message[] ConvertFields(FieldSet fieldSet)
		{
			Messages2.NestedListData nestedList = new Messages2.NestedListData();
			ProtocolFields fieldName = ProtocolFields.Instance;
			nestedList.InterestsOnBalancePlanId = fieldSet.GetLong(fieldName.InterestsOnBalancePlanId);
			nestedList.CounterAccountId = fieldSet.GetInt(fieldName.CounterAccountId);
			nestedList.Description = fieldSet.GetString(fieldName.Description);
			nestedList.Name = fieldSet.GetString(fieldName.Name);
			FillEntries(nestedList, fieldSet);
			return new Message[]
			{
				nestedList
			};
		}

		/// <summary>
		/// Appends one entry per group 48 element, giving its asset id and interest rate.
		/// </summary>
		private void FillEntries(Messages2.NestedListData message, FieldSet fieldSet)
		{
			try
			{
				// Entries are only added if the message already has a list; no list is created
				// here.
				if (message != null && message.Entries != null)
				{
					ProtocolFields fieldName = ProtocolFields.Instance;
					List<Messages2.NestedEntryData> entries = message.Entries;
					List<FieldSet> groups = fieldSet.GetGroups(48);
					for (int i = 0; i < groups.Count; i++)
					{
						FieldSet group = groups[i];
						Messages2.NestedEntryData entry = new Messages2.NestedEntryData();
						entries.Add(entry);
						entry.AssetId = group.GetInt(fieldName.AssetId);
						entry.Interest = group.GetDouble(fieldName.Interest);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}
	
    }
}
