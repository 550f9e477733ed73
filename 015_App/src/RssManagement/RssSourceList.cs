using System.Collections.Generic;
using AdvancedControls;

namespace RssManagement
{
	/// <summary>
	/// The user's RSS sources (the settings' "rss_sources", which the RSS manager panel writes as the serialized
	/// list of FeedSourceInfo): the RSS panels list the active ones in their source selector and read them again
	/// when the list changes (Changed).
	/// </summary>
	public class RssSourceList
	{
		private static readonly RssSourceList current = new RssSourceList();

		private List<FeedSourceInfo> sources = new List<FeedSourceInfo>();

		/// <summary>The sources of the session.</summary>
		public static RssSourceList Current
		{
			get { return current; }
		}

		/// <summary>The sources changed: the panels read them again.</summary>
		public event RefreshHandler Changed;

		/// <summary>The sources, active or not.</summary>
		public List<FeedSourceInfo> igcB()
		{
			return sources;
		}

		/// <summary>Takes the sources from the saved settings' value (the serialized list); an empty value leaves none.</summary>
		public void Load(string serialized)
		{
			List<FeedSourceInfo> loaded = string.IsNullOrEmpty(serialized) ? null : Serialization.SettingsSerializer.Deserialize<List<FeedSourceInfo>>(serialized);
			sources = loaded ?? new List<FeedSourceInfo>();
			RaiseChanged();
		}

		internal void RaiseChanged()
		{
			Changed?.Invoke();
		}
	}
}
