using System.Collections.Generic;
using System.Linq;

namespace OrderEntry2
{
	/// <summary>
	/// The user's instrument word groups as the portfolio list offers them: the named instrument lists the user keeps
	/// (the client settings' favorites lists), with their change event (the settings' AddChangedHandler /
	/// RemoveChangedHandler over FavoritesChanged).
	/// </summary>
	internal static class HotWordsExtensions
	{
		/// <summary>The store of the user's word groups: his client settings (their favorites lists).</summary>
		public static TradeHistory.ClientSettings HotWords(this Charting.AppContext context) => context?.GetSettings()?.Client;

		/// <summary>Each favorites list as a word group: its name and its instruments.</summary>
		public static List<App.Panels.HotWordsGroup> GetHotWordsGroups(this TradeHistory.ClientSettings settings)
		{
			var groups = new List<App.Panels.HotWordsGroup>();
			if (settings?.Favorites == null)
				return groups;
			foreach (LorbeVik.Cache.Instruments.Favorite favorite in settings.Favorites)
			{
				var instruments = favorite.Instruments == null
					? new List<LorbeVik.Cache.Instruments.InstrumentDescription>()
					: favorite.Instruments.Where(i => i != null && i.InstrumentDescription != null).Select(i => i.InstrumentDescription).ToList();
				groups.Add(new App.Panels.HotWordsGroup(favorite.Name, instruments));
			}
			return groups;
		}
	}
}
