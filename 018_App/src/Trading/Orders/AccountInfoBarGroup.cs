/*
 * Holds the account group of an info bar: a chosen account list, an asset, and one item per
 * account header key. It turns them into hidden settings properties and reads them back.
 * Properties writes Accounts and the current item order as JSON string lists, plus one sort-index
 * entry per item. callBack reads them back and rebuilds Items from the saved key order. Both sides
 * must compose the same key strings, because callBack finds each item's sort index by that name.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using com.TalnoNor.Trading.cache;
using bq;
using fm;
using Newtonsoft.Json;

namespace Trading.Orders
{
	public class AccountInfoBarGroup : InfoBarGroup
	{
		private List<string> accounts;
		private string asset;

		public override InfoBarDataType Type { get { return InfoBarDataType.Account; } }
		public override string Text { get { return Charting.Localization2.Translate("InfoBar.SettingsScreen.Group.Account"); } }
		protected override InfoBarGroup Clone
		{
			get
			{
				// The copy gets the same Accounts list instance, not a new list, and no items;
				// InfoBarGroup.GetCopy adds copied items afterwards.
				return new AccountInfoBarGroup(SortIndex)
				{
					Accounts = Accounts,
					Asset = Asset,
					Visible = Visible
				};
			}
		}

		public List<string> Accounts
		{
			get { return accounts; }
			set { accounts = value; }
		}

		public string Asset
		{
			get { return asset; }
			set { asset = value; }
		}

		public AccountInfoBarGroup(int sortIndex) : base(sortIndex)
		{
			Accounts = null;
			Asset = null;
		}

		public override ArrayList Properties
		{
			get
			{
				var properties = base.Properties;

				var propertyCurrencies = new DynProperty("InfoBarSettings.AccountSettings.Accounts", JsonConvert.SerializeObject(Accounts), 3, "property.hidden");
				properties.Add(propertyCurrencies);

				var propertyAssets = new DynProperty("InfoBarSettings.AccountSettings.Asset", Asset, 3, "property.hidden");
				properties.Add(propertyAssets);

				// Collects header keys in Items order, so the SelectedIndexes value is the item
				// order as key strings, for example ["A","B"], rather than numbers.
				var accountsInCurrentOrder = new List<string>();
				
				foreach (var item in Items.OfType<AccountInfoBarItem>())
				{
					accountsInCurrentOrder.Add(item.HeaderKey);
					var infoBarSettingsProperty = new DynProperty($"InfoBarSettings.AccountItem.{item.HeaderKey}.SortIndex", item.SortIndex, 0, "property.hidden");
					properties.Add(infoBarSettingsProperty);
				}

				var propertyAccountItems = new DynProperty("InfoBarSettings.AccountSettings.SelectedIndexes", Newtonsoft.Json.JsonConvert.SerializeObject(accountsInCurrentOrder), 3, "property.hidden");
				properties.Add(propertyAccountItems);

				return properties;
			}
		}

		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);

			var propertyAssets = DynProperty.FindProperty(properties, "InfoBarSettings.AccountSettings.Asset");
			if (propertyAssets != null)
			{
				Asset = propertyAssets.Value?.ToString();
			}

			var propertyAccounts = DynProperty.FindProperty(properties, "InfoBarSettings.AccountSettings.Accounts");
			var accountsString = propertyAccounts?.Value?.ToString();
			if (accountsString != null)
			{
				// Accounts is replaced only when the property exists with a value; otherwise the
				// current list stays.
				Accounts = JsonConvert.DeserializeObject<List<string>>(accountsString);
			}

			var propertyAccountItems = DynProperty.FindProperty(properties, "InfoBarSettings.AccountSettings.SelectedIndexes");
			if (propertyAccountItems != null)
			{
				var headerKeys = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(propertyAccountItems.Value.ToString());
				if (headerKeys != null)
				{
					// Items are rebuilt only when a key list was saved; an absent property or a
					// JSON null leaves the existing items untouched.
					Items.Clear();
					int index = 0;
					
					foreach (var headerKey in headerKeys)
					{
						var savedInfoBarSettingsProperty = DynProperty.FindProperty(properties, "InfoBarSettings.AccountItem." + headerKey.ToString() + ".SortIndex");
						// The fallback counter advances only for keys without a saved sort index:
						// if only A has a saved index, keys A, B, C get A's saved value, then 0
						// and 1.
						Items.Add(new AccountInfoBarItem(savedInfoBarSettingsProperty != null ? (int)savedInfoBarSettingsProperty.Value : index++, headerKey));
					}
				}
			}
		}
	}
}
