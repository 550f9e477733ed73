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
			App.Alerts.InterestsOnBalanceMessage nestedList = new App.Alerts.InterestsOnBalanceMessage();
			ProtocolFields fieldName = ProtocolFields.Instance;
			nestedList.PlanId = fieldSet.GetLong(fieldName.InterestsOnBalancePlanId);
			nestedList.Version = fieldSet.GetInt(fieldName.CounterAccountId);
			nestedList.Description = fieldSet.GetString(fieldName.Description);
			nestedList.PlanName = fieldSet.GetString(fieldName.Name);
			if (!FillEntries(nestedList, fieldSet))
			{
				return new Message[0];
			}
			return new Message[]
			{
				nestedList
			};
		}

		/// <summary>
		/// Appends one entry per group 48 element, giving its asset id and interest rate. Returns
		/// false when an entry fails to read, so the plan is not passed on with a cut list.
		/// </summary>
		private bool FillEntries(App.Alerts.InterestsOnBalanceMessage message, FieldSet fieldSet)
		{
			try
			{
				// Entries are only added if the message already has a list; no list is created
				// here.
				if (message != null && message.Tiers != null)
				{
					ProtocolFields fieldName = ProtocolFields.Instance;
					List<App.Alerts.InterestTier> entries = message.Tiers;
					List<FieldSet> groups = fieldSet.GetGroups(48);
					for (int i = 0; i < groups.Count; i++)
					{
						FieldSet group = groups[i];
						App.Alerts.InterestTier entry = new App.Alerts.InterestTier();
						entries.Add(entry);
						entry.Level = group.GetInt(fieldName.AssetId);
						entry.Rate = group.GetDouble(fieldName.Interest);
					}
				}
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
				return false;
			}
			return true;
		}
	
    }
}
