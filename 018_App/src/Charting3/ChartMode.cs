/*
 * Describes two chart analysis modes that turn into a text key and back. ClusterAnalysis holds a
 * main volume mode, optional extra modes, imbalance thresholds and a broker filter. It writes them
 * as its prefix and colon-ended numbers, then '*' and the filter's JSON. ProfileAnalysis holds a
 * period kind and a count, written as its prefix and two numbers. Each string constructor parses
 * the shape its AdditionalKey getter writes, and Clone rebuilds the object from its fields.
 */
#pragma warning disable 414, 3021

using com.TalnoNor.Trading.cash;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Charting3
{
    public class ClusterAnalysis : DefaultChart
	{
		public const string ClusterPrefix = "Cluster";

		VolumeMode type;
		IList<VolumeMode> customPairType;
		/// <summary>
		/// Used only by the VolumeImbalance mode; when these are null the key writes 150 and 30 in
		/// their place.
		/// </summary>
		public int? Percentage = null;
		public int? MinDifference = null;
		public VolumeMode MainDataType
		{
			get
			{
				return type;
			}
			private set
			{
				type = value;
			}
		}
		public IList<VolumeMode> AdditionalDataTypes
		{
			get
			{
				return customPairType;
			}
			private set
			{
				customPairType = value;
			}
		}
		public override SeriesType TradeAnalysisType => SeriesType.Cluster;
        public CashFilter Broker { get => _brokerFilter; private set => _brokerFilter = value; }
        /// <summary>
        /// Stays the default filter when a parsed key has no '*' part.
        /// </summary>
        CashFilter _brokerFilter = CashFilter.Default;
        public ClusterAnalysis(VolumeMode mainDataType, CashFilter brokerFiler)
		{
			this.MainDataType = mainDataType;
            Broker = brokerFiler;
        }

        public ClusterAnalysis(VolumeMode mainDataType, CashFilter brokerFiler, IList<VolumeMode> additionalDataTypes) : this(mainDataType, brokerFiler)
		{
			// The list is copied, so Clone results and callers never share one list; a null
			// argument leaves AdditionalDataTypes null.
			if (additionalDataTypes != null)
				this.AdditionalDataTypes = new List<VolumeMode>(additionalDataTypes);
		}

		public ClusterAnalysis(VolumeMode mainDataType, CashFilter brokerFiler, IList<VolumeMode> additionalDataTypes, int percentage, int minDifference) : this(mainDataType, brokerFiler, additionalDataTypes)
		{
			Percentage = percentage;
			MinDifference = minDifference;
		}

		public ClusterAnalysis(string additionalKey)
		{
			ParseAdditionalKey(additionalKey);
		}

		void ParseAdditionalKey(string parameters)
		{
			if (string.IsNullOrEmpty(parameters))
				return;

			if (parameters.StartsWith(ClusterPrefix))
				parameters = parameters.Remove(0, ClusterPrefix.Length);
            // The part after '*' is read as the broker filter JSON. The part before it is split on
            // ChartMode.Separators, which must include the ':' that AdditionalKey writes for keys
            // to read back.
            var prams = parameters.Split('*');
            if(prams.Length > 1)
            {
                Broker = CashFilter.FromJson(prams[1]);
            }
            var par = prams[0].Split(ChartMode.Separators, StringSplitOptions.RemoveEmptyEntries);
            // With no entries MainDataType keeps its default value, and a non-numeric first entry
            // makes int.Parse throw FormatException.
            if (par.Length != 0)
			    MainDataType = (VolumeMode)(int.Parse(par[0]));

			switch (MainDataType)
			{
				case VolumeMode.CustomPair:
					List<VolumeMode> custom = new List<VolumeMode>();

					for (int i = 1; i < par.Length; i++)
					{
						VolumeMode mode = (VolumeMode)(int.Parse(par[i]));

						// Nested CustomPair entries and repeats are removed, so entries a, b, a
						// and CustomPair after the main mode give [a, b].
						if (mode != VolumeMode.CustomPair)
							custom.Add(mode);
					}
					AdditionalDataTypes = custom.Distinct().ToList();
					break;
				case VolumeMode.VolumeImbalance:
					// Both thresholds fall back when missing or not integers, to the same values
					// AdditionalKey writes for null.
					AdditionalDataTypes = new List<VolumeMode>() { VolumeMode.SellVolume, VolumeMode.BuyVolume };

					if (par.Length > 1 && int.TryParse(par[1], out var percent))
					{
						Percentage = percent;
					}
					else
					{ //by default 150%
						Percentage = 150;
					}

					if (par.Length > 2 && int.TryParse(par[2], out var diffVolumes))
					{
						MinDifference = diffVolumes;
					}
					else
					{ //by default 30
						MinDifference = 30;
					}
					break;
				// Other modes leave AdditionalDataTypes as it was, which is null for an object
				// built from a key.
				default:
					break;
			}
		}

		public override string AdditionalKey
		{ 
			get
			{
				StringBuilder b = new StringBuilder();

				// Example for VolumeImbalance with both thresholds null: "Cluster:<mode
				// number>:150:30:*" followed by the filter JSON.
				b.Append(ClusterPrefix).Append(":");
				b.Append((int)MainDataType).Append(":");

				switch (MainDataType)
				{
					case VolumeMode.CustomPair:
						for (int i = 0; i < AdditionalDataTypes.Count; i++)
						{
							b.Append((int)AdditionalDataTypes[i]).Append(":");
						}
						break;
					case VolumeMode.VolumeImbalance:
						b.Append(Percentage != null ? Percentage : 150).Append(":");
						b.Append(MinDifference != null ? MinDifference : 30).Append(":");
						break;
				}
                b.Append("*");
                b.Append(Broker.ToJson());
                return b.ToString();
			} 
		}

		public override object Clone()
		{
            return new ClusterAnalysis(MainDataType, Broker, AdditionalDataTypes) { Percentage = Percentage, MinDifference = MinDifference };
        }
	}

	public class ProfileAnalysis : DefaultChart
	{
		public const string MarketProfilePrefix = "Market profile";

		public TimePeriods BuildFromPeriod;
		public int BuildFromPeriodValue;

		public override SeriesType TradeAnalysisType => SeriesType.MarketProfile;

        public ProfileAnalysis(TimePeriods buildFromPeriod, int buildFromPeriodValue)
		{
			BuildFromPeriod = buildFromPeriod;
			BuildFromPeriodValue = buildFromPeriodValue;
		}

		public ProfileAnalysis(string additionalKey)
		{
			ParseAdditionalKey(additionalKey);
		}

		void ParseAdditionalKey(string parameters)
		{
			if (string.IsNullOrEmpty(parameters))
				return;

			if (parameters.StartsWith(MarketProfilePrefix))
				parameters = parameters.Remove(0, MarketProfilePrefix.Length);

			string[] par = parameters.Split(ChartMode.Separators, StringSplitOptions.RemoveEmptyEntries);

			// The key needs at least two numeric entries after the prefix; with fewer, or with
			// non-numeric ones, the indexing or int.Parse throws.
			BuildFromPeriod = (TimePeriods)(int.Parse(par[0]));
			BuildFromPeriodValue = int.Parse(par[1]);
		}

		/// <summary>
		/// Writes, for example, "Market profile:&lt;period number&gt;:3" for a value of 3, the
		/// shape ParseAdditionalKey reads back.
		/// </summary>
		public override string AdditionalKey => MarketProfilePrefix + ":" + ((int)BuildFromPeriod).ToString() + ":" + BuildFromPeriodValue.ToString();
		
		public override object Clone()
		{
			return new ProfileAnalysis(BuildFromPeriod, BuildFromPeriodValue);
		}
	}
}
