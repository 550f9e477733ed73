/*
 * Holds the data for one price range: buy and sell level lists, optional lower and upper bounds,
 * an optional limit, a threshold and a ratio, and two parallel sides labelled primary and
 * secondary, each with a single margin quote, a list of quotes and a value. Every property is a
 * plain get/set pair over its backing field with no checks, so callers may replace any list or set
 * any member to null. SelectQuote and SelectValue both pick a side from the same operation code:
 * 10000 selects primary and every other code selects secondary.
 */
using System.Collections.Generic;

namespace TradeHistory {
    public class PriceRange {
        public List<Level> BuyLevels {
            get {
                return buyLevels;
            }
            set {
                buyLevels = value;
            }
        }

        public List<Level> SellLevels {
            get {
                return sellLevels;
            }
            set {
                sellLevels = value;
            }
        }

        public double? LowerBound {
            get {
                return lowerBound;
            }
            set {
                lowerBound = value;
            }
        }

        public double? UpperBound {
            get {
                return upperBound;
            }
            set {
                upperBound = value;
            }
        }

        public MarginRequirement PrimaryQuote {
            get {
                return primaryQuote;
            }
            set {
                primaryQuote = value;
            }
        }

        public MarginRequirement SecondaryQuote {
            get {
                return secondaryQuote;
            }
            set {
                secondaryQuote = value;
            }
        }

        public double PrimaryValue {
            get {
                return primaryValue;
            }
            set {
                primaryValue = value;
            }
        }

        public double SecondaryValue {
            get {
                return secondaryValue;
            }
            set {
                secondaryValue = value;
            }
        }

        public List<MarginRequirement> PrimaryQuotes {
            get {
                return primaryQuotes;
            }
            set {
                primaryQuotes = value;
            }
        }

        public List<MarginRequirement> SecondaryQuotes {
            get {
                return secondaryQuotes;
            }
            set {
                secondaryQuotes = value;
            }
        }

        public double Threshold {
            get {
                return threshold;
            }
            set {
                threshold = value;
            }
        }

        public double? OptionalLimit {
            get {
                return optionalLimit;
            }
            set {
                optionalLimit = value;
            }
        }

        public double Ratio {
            get {
                return ratio;
            }
            set {
                ratio = value;
            }
        }

        /// <summary>
        /// Builds a new MarginRequirement from the chosen side's Initial, Maintenance and Warning
        /// with 0 as the fourth argument, rather than returning the stored instance. For example,
        /// SelectQuote(10000) copies PrimaryQuote, while SelectQuote(1) or SelectQuote(0) copies
        /// SecondaryQuote. The chosen quote must be set, because its members are read without a
        /// null check.
        /// </summary>
        public MarginRequirement SelectQuote( int operation ) {
            if( operation != 10000 ) {
                return new MarginRequirement( SecondaryQuote.Initial, SecondaryQuote.Maintenance, SecondaryQuote.Warning, 0 );
            }
            else {
                return new MarginRequirement( PrimaryQuote.Initial, PrimaryQuote.Maintenance, PrimaryQuote.Warning, 0 );
            }
        }

        /// <summary>
        /// Uses the same test as SelectQuote: 10000 returns PrimaryValue and any other code returns
        /// SecondaryValue, which stays -1 until it is assigned.
        /// </summary>
        public double SelectValue( int operation ) {
            if( operation != 10000 ) {
                return SecondaryValue;
            }
            else {
                return PrimaryValue;
            }
        }

        /// <summary>
        /// The two level lists start empty. Both quote lists and both single quotes start null
        /// until they are assigned.
        /// </summary>
        private List<Level> buyLevels = new List<Level>();
        private List<Level> sellLevels = new List<Level>();
        private double? lowerBound;
        private double? upperBound;
        private MarginRequirement primaryQuote;
        private MarginRequirement secondaryQuote;
        private List<MarginRequirement> primaryQuotes;
        private List<MarginRequirement> secondaryQuotes;
        private double? optionalLimit;
        /// <summary>
        /// These four doubles start at -1 rather than 0 and keep that value until their setters
        /// run.
        /// </summary>
        private double primaryValue = -1;
        private double secondaryValue = -1;
        private double threshold = -1;
        private double ratio = -1;
    }
}
