/*
 * Symbol group of the info bar: its items are instruments, and it also keeps a list of integer
 * parameters. The constructor copies the given defaults, and they are restored whenever the group
 * is cleared or its last item is removed. Properties stores the instruments through
 * CachedInstrument serialization and the parameters as JSON. callBack reads both back and rebuilds
 * Items from the stored instruments.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;
using bq;
using fm;

namespace Trading.Orders
{
	public class SymbolInfoBarGroup : InfoBarGroup
	{
		public override InfoBarDataType Type { get { return InfoBarDataType.Symbol; } }
		public override string Text { get { return Charting.Localization2.Translate("InfoBar.SettingsScreen.Group.Symbol"); } }
		protected override InfoBarGroup Clone
		{
			get
			{
				// The copy starts from the same defaults, then takes the current parameters; items
				// are added later by GetCopy.
				var symbolSettings = new SymbolInfoBarGroup(SortIndex, defaultParams) { Visible = Visible };
				symbolSettings.SetAdditionalParams(AdditionalParams);

				return symbolSettings;
			}
		}
		
		public List<int> AdditionalParams
		{
			// Returns a new list on each call, so callers cannot change the stored parameters
			// through it.
			get { return new List<int>(additionalParamList); }
		}
		
		public override void RemoveItem(InfoBarItem item)
		{
			base.RemoveItem(item);

			// Removing the last item also resets the parameters to the defaults.
			if(Items == null || Items.Count == 0)
				SetAdditionalParams(defaultParams);
		}

		public override void Clear()
		{
			base.Clear();
			SetAdditionalParams(defaultParams);
		}

		private readonly List<int> defaultParams;
		private readonly List<int> additionalParamList = new List<int>();

		public SymbolInfoBarGroup(int sortIndex, List<int> defaultSettings) : base(sortIndex)
		{
			// Copied, so later changes to the caller's list do not alter the defaults.
			defaultParams = new List<int>(defaultSettings);
            
			SetAdditionalParams(defaultParams);
		}
		
		public override ArrayList Properties
		{
			get
			{
				var properties = base.Properties;
				// Items without an instrument are skipped. If none remain, no AllSymbols entry is
				// written, and callBack then leaves Items as they are.
				var symbols = Items.OfType<SymbolInfoBarItem>().Where(item => item.Instrument != null).Select(item => item.Instrument).ToList();
				if (symbols != null && symbols.Count > 0)
				{
					properties.Add(new DynProperty(@"InfoBarSettings.SymbolSettings.AllSymbols", CachedInstrument.SerializeInstrumentList(symbols),
						3, "property.hidden"));
				}
                
				var additionalParams = AdditionalParams;
				// An empty parameter list writes no entry, so a restore keeps whatever parameters
				// the group already had, which are the defaults for a new group.
				if (additionalParams != null && additionalParams.Count > 0)
				{
					properties.Add(new DynProperty(@"InfoBarSettings.SymbolSettings.AllAdditionalParams",
						Newtonsoft.Json.JsonConvert.SerializeObject(additionalParams), 3, "property.hidden"));
				}

				return properties;
			}
		}

		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);

			var derivativeInstrSettings = DynProperty.FindProperty(properties, @"InfoBarSettings.SymbolSettings.AllSymbols");
			if (derivativeInstrSettings != null)
			{
				var instrDescriptions = derivativeInstrSettings.Value as string;
				if (instrDescriptions != null)
					SetInstruments(CachedInstrument.DeserializeInstrumentList(instrDescriptions));
			}

			var additionalParamsSettings = DynProperty.FindProperty(properties, @"InfoBarSettings.SymbolSettings.AllAdditionalParams");
			if (additionalParamsSettings != null)
			{
				var additionalParams = additionalParamsSettings.Value as string;
				if (additionalParams != null)
					SetAdditionalParams(Newtonsoft.Json.JsonConvert.DeserializeObject<List<int>>(additionalParams));
			}
		}

		public void SetInstruments(List<InstrumentDescription> instrumentDescriptions)
		{
			// Items are replaced with one per description, given sort indexes 0, 1, 2 in list
			// order; null leaves the group empty.
			Items.Clear();
			if (instrumentDescriptions != null)
			{
				for (int i = 0; i < instrumentDescriptions.Count; ++i)
				{
					Items.Add(new SymbolInfoBarItem(i, instrumentDescriptions[i]));
				}
			}
		}

		public void SetAdditionalParams(List<int> additionalParams)
		{
			// Clears, then copies the values in, so the stored list is never the argument list
			// itself.
			additionalParamList.Clear();
			additionalParamList.AddRange(additionalParams);
		}
	}
}
