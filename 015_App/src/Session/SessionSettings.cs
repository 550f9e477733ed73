using System.Collections.Generic;
using com.TalnoNor.Trading.cache.instruments;
using LorbeVik.Cache.Instruments;

namespace TradeHistory
{
	public partial class SessionSettings
	{
		/// <summary>
		/// The defaults of the instrument types (SL/TP offsets, quantities: the settings' AlertSettings manager), as the
		/// order entry panels look up an instrument's defaults.
		/// </summary>
		public global::InstrumentDefaults.SettingsManager GetInstrumentDefaults()
		{
			return this.Client?.AlertSettings;
		}


		/// <summary>
		/// Stores a favourites list (the basket and symbol lists) of the given kind under its name, with the names
		/// of the list in the user's languages, and with refresh raises the store's change so the list controls
		/// show it. A list of that name already there takes the new instruments.
		/// </summary>
		public void SaveFavoritesList(string name, List<InstrumentItem> instruments, ugsB.FavoriteListType listType, object languageAliases, bool refresh)
		{
			TradeHistory.ClientSettings client = this.Client;
			if (client == null)
			{
				return;
			}
			client.Favorites.AddList(name, instruments);
			Favorite favorite = client.Favorites[name];
			if (favorite != null)
			{
				favorite.ListType = listType;
				favorite.LanguageAliases = languageAliases;
			}
			if (refresh)
			{
				client.AppendFavoritesList(name, instruments);
			}
		}

		/// <summary>Stores the instruments as the favourites list of that name (a list there takes them) and shows it in the list controls.</summary>
		public void SaveFavorite(string name, List<InstrumentItem> instruments)
		{
			this.Client?.AppendFavoritesList(name, instruments);
		}

		private readonly global::FastTrading.FastTradingAmountSettings fastTradingAmounts = new global::FastTrading.FastTradingAmountSettings();

		/// <summary>The client settings' fast-trading amounts, as the amount boxes read their start amount from them.</summary>
		public global::FastTrading.FastTradingAmountSettings getClientSettingsInstrumentFastTradingAmount()
		{
			return fastTradingAmounts;
		}
	}
}
