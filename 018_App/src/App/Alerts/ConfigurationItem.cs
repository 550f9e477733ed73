/*
 * Configuration entry: a ConfigurationSettings object, a public revision number and a
 * string-to-string property map. The map starts empty and uses the default comparer, so keys are
 * case-sensitive and adding a duplicate key throws.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using CommonLib;
using com.TalnoNor.Trading.message;
using HeatmapCaching;



namespace App.Alerts
{
	public class ConfigurationItem
	{
		private ConfigurationSettings settings;
		public ConfigurationSettings Settings
		{
			get => this.settings;
			set => this.settings = value;
		}
		public long revision;

		private Dictionary<string,string> properties = new Dictionary<string,string>();

		public Dictionary<string,string> Properties
		{
			get => this.properties;
			set => this.properties = value;
		}
	}
}
