/*
 * Parses risk rule text into an ordered list of RiskBand rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using OrderTypes;

namespace App.Risk
{
    internal class RiskRulesParser
    {
        /// <summary>
        /// Entries are separated by ';', and each entry holds a range and a percent separated by
        /// ','. Every entry but the last gives its range as left-right; the last gives only a left
        /// border and is left open at decimal.MaxValue. Example: "0-2,1;2-5,2;5,3" yields 0 to 2 at
        /// 1, 2 to 5 at 2, and 5 and above at 3. Numbers are parsed with the invariant culture, so
        /// the decimal point is '.'.
        /// </summary>
        public List<RiskBand> ParseRules(string riskRules)
        {
            var baseRiskRules = new List<RiskBand>();
            if (string.IsNullOrEmpty(riskRules))
            {
                return baseRiskRules;
            }

            try
            {
                var rules = riskRules.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                for (var i = 0; i < rules.Length; i++)
                {
                    var rule = rules[i].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    var gapValue = rule[0];
                    var maxRiskValue = decimal.Parse(rule[1], CultureInfo.InvariantCulture); 
                    decimal leftBorderValue, rightBorderValue;
                    if (i != rules.Length - 1) //min-max
                    {
                        var splitValues = gapValue.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        var leftValue = splitValues[0];
                        var rightValue = splitValues[1];
                        leftBorderValue = decimal.Parse(leftValue, CultureInfo.InvariantCulture);
                        rightBorderValue = decimal.Parse(rightValue, CultureInfo.InvariantCulture);
                    }
                    else //max
                    {
                        leftBorderValue = decimal.Parse(gapValue, CultureInfo.InvariantCulture);
                        rightBorderValue = decimal.MaxValue;
                    }
                    
                    baseRiskRules.Add(new RiskBand(leftBorderValue, rightBorderValue, maxRiskValue));
                }
            }
            catch (Exception)
            {
                // A malformed entry is logged together with the whole text, and the bands added
                // before it are still returned. Null or empty text returns an empty list.
                Utils.Log("RiskCalculator::Can't parse risk rules::" + riskRules);
            }

            return baseRiskRules;
        }
    }
}
