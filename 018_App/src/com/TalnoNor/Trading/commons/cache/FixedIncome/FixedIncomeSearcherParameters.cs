/*
 * Holds fixed-income search criteria under fixed JSON names. The coupon rate bounds start as NaN
 * and every list starts empty, so a fresh instance has no null lists.
 */
using System.Collections.Generic;
using System.Reflection;
using Trading.Fractions;
using Newtonsoft.Json;

namespace com.TalnoNor.Trading.commons.cache.FixedIncome
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public class FixedIncomeSearcherParameters
    {
        [JsonProperty("fromCouponRate")]
        public float fromCouponRate = float.NaN;

        [JsonProperty("toCouponRate")]
        public float toCouponRate = float.NaN;

        [JsonProperty("maturityDates")]
        public List<MaturityDate> maturityDates = new List<MaturityDate>();

        [JsonProperty("types")]
        public List<string> types = new List<string>();

        [JsonProperty("subTypes")]
        public List<string> subTypes = new List<string>();

        [JsonProperty("fractional")]
        public List<FractionalSetting> fractional = new List<FractionalSetting>();

        [JsonProperty("countries")]
        public List<int> countries = new List<int>();
    }
}
