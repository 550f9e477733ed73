/*
 * Turns a table of risk bands into money amounts and prices for one order. The order's price, stop
 * loss, lot size, cross price, side and user risk come from the IOrderRequest given to the
 * constructor. Load later supplies the balance source and parses its rule text into bands; until
 * then the band list is empty, and the methods that check for an empty table return NaN. Each
 * band's amount is its percent of the source's Bid, and the band whose range holds a price
 * deviation decides the amount or the stop-loss price.
 */
using System;
using System.Collections.Generic;
using Charting;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.util.Utils;

namespace App.Risk
{
    public partial class RiskCalculator
    {      
        private IOrderFormatter _RiskCalcInfo;
        private readonly IOrderRequest _OrderInfo;
        private readonly RiskRulesParser _RuleTablesRepo = new RiskRulesParser();
        private List<RiskBand> _BaseRiskRules = new List<RiskBand>();

        public RiskCalculator(IOrderRequest orderInfo)
        {
            _OrderInfo = orderInfo;
        }

        public void Load(IOrderFormatter riskInfo)
        {
            _RiskCalcInfo = riskInfo;
            //заполнение правил управления рисками
            _BaseRiskRules = _RuleTablesRepo.ParseRules(riskInfo.Describe());
        }
        
        public IPriceQuote RiskSource => _RiskCalcInfo;

        public int RowCount => _BaseRiskRules.Count;

        public string GetRowText(int index)
        {
            return _BaseRiskRules[index].FormatRange();
        }
        
        public string GetFormattedRisk(int index)
        {
            double rulePrice = GetRiskAmount(index);
            if (double.IsNaN(rulePrice))
            {
                return Localization2.Translate("general.N_A");
            }

            return _RiskCalcInfo.FormatPrice(rulePrice);
        }
        
        /// <summary>
        /// Maps a stop-loss price to the amount of the band that holds its deviation. Example: an
        /// order at 100 with a stop at 97 gives 3.00 percent. With bands 0-2, 2-5 and 5-and-above,
        /// the second band matches, because it is the first whose right border is at least 3.
        /// </summary>
        private double GetRiskAmount(decimal stopLossPrice)
        {
            decimal orderPrice = (decimal)_OrderInfo.OrderPrice;
            var priceDif = Math.Abs(stopLossPrice - orderPrice);
            // The deviation is truncated to two decimals, and it is 0 when the order price is 0.
            decimal deviationPercent = Utils.TruncateDecimal(orderPrice != decimal.Zero ? (Math.Abs(priceDif / orderPrice)) * 100 : decimal.Zero, 2);
            if (_BaseRiskRules.Count == 0)
            {
                return double.NaN;
            }
            var firstRule = _BaseRiskRules[0];
            // Below the first band's left border there is no band. After this check only right
            // borders are compared, in list order, and if none reaches the deviation the result
            // stays NaN.
            if (deviationPercent < firstRule.LeftBorder)
            {
                return double.NaN;
            }

            var rulePrice = double.NaN;
            for (int i = 0; i < _BaseRiskRules.Count; i++)
            {
                var rule = _BaseRiskRules[i];
                if (deviationPercent <= rule.RightBorder)
                {
                    rulePrice = GetRiskAmount(i);
                    break;
                }
            }

            return rulePrice;
        }
        
        /// <summary>
        /// The amount for a band is its percent of the source's Bid; for example, 2 percent of
        /// 10000 is 200. A Bid of exactly -1 gives NaN. The index must be below RowCount.
        /// </summary>
        public double GetRiskAmount(int index)
        {
            double riskRuleValue = _RiskCalcInfo.Bid;
            if(riskRuleValue == -1)
            {
                return double.NaN;
            }
            return (double)(_BaseRiskRules[index].RiskPercent * (decimal)riskRuleValue / 100);
        }

        public double GetFirstRowRisk()
        {
            if(_BaseRiskRules.Count == 0)
            {
                return double.NaN;
            }

            return GetRiskAmount(0);
        }
        
        public double GetLastRowRisk()
        {
            if (_BaseRiskRules.Count == 0)
            {
                return double.NaN;
            }

            return GetRiskAmount(_BaseRiskRules.Count - 1);
        }

        public string GetAssetName()
        {
            return _RiskCalcInfo?.FormatOrder();
        }

        /// <summary>
        /// Takes the amount of the band that the stop loss falls in and divides it by the stop
        /// distance times lot size and cross price. Example: amount 200, order at 100, stop at 97,
        /// lot size 1 and cross price 1 give 200 / 3, about 66.67.
        /// </summary>
        public double GetStopLossRisk()
        {
            decimal stopLosePrice = (decimal)_OrderInfo.StopLossPrice;
            double calculatedRulePrice = GetRiskAmount(stopLosePrice);
            if (double.IsNaN(calculatedRulePrice))
            {
                return double.NaN;
            }
            
            return GetRiskRuleValue(stopLosePrice, calculatedRulePrice);
        }

        /// <summary>
        /// Does the same division as GetStopLossRisk, but uses the user's own maximum risk and the
        /// stop price from GetRiskTargetPrice. NaN from either input is passed through.
        /// </summary>
        public double GetMaxUserRisk()
        {
            double calculatedRulePrice = GetRiskTargetPrice();
            if (double.IsNaN(calculatedRulePrice))
            {
                return double.NaN;
            }

            var maxRiskByUser = _OrderInfo.MaxRiskByUser;
            if (double.IsNaN(maxRiskByUser))
            {
                return double.NaN;
            }
            return GetRiskRuleValue((decimal)calculatedRulePrice, maxRiskByUser);
        }

        private double GetRiskRuleValue(decimal stopLossPrice, double maxRisk)
        {
            decimal orderPrice = (decimal)_OrderInfo.OrderPrice;
            decimal priceDif = Math.Abs(stopLossPrice - orderPrice);
            var lotSize = _OrderInfo.LotSize;
            var crossPrice = _OrderInfo.CrossPrice;
            
            // A zero distance, lot size or cross price would divide by zero, so NaN is returned
            // instead.
            if(priceDif == decimal.Zero || lotSize == 0 || crossPrice == 0)
            {
                return double.NaN;
            }

            return (double)(maxRisk / ((double)priceDif * lotSize * crossPrice));
        }

        /// <summary>
        /// The first band whose amount is at least the user value gives the deviation percent: its
        /// right border, or its left border for the open-ended band. Example: a balance of 10000
        /// with bands 0-2 at 1 percent and 2-5 at 2 percent gives amounts 100 and 200. A user value
        /// of 150 first fits the second band, so 5 percent of an order price of 100 puts a buy stop
        /// at 95 and any other side at 105, before RoundPrice.
        /// </summary>
        public double GetRiskTargetPrice()
        {
            if (_BaseRiskRules.Count == 0)
            {
                return double.NaN;
            }

            int operation = _OrderInfo.Operation;
            decimal orderPrice = (decimal)_OrderInfo.OrderPrice;
            var userValue = _OrderInfo.MaxRiskByUser;
            if (double.IsNaN(userValue))
            {
                return double.NaN;
            }

            var hitRulePrice = double.NaN;
            for (var i = 0; i < _BaseRiskRules.Count; i++)
            {
                var baseRiskRule = _BaseRiskRules[i];
                var rulePrice = GetRiskAmount(i);
                if(userValue <= rulePrice)
                {
                    if(baseRiskRule.RightBorder != decimal.MaxValue)
                    {
                        hitRulePrice = (double)baseRiskRule.RightBorder;
                        break;
                    }
                    hitRulePrice = (double)baseRiskRule.LeftBorder;
                    break;
                }
            }
     
            if(double.IsNaN(hitRulePrice))
            {
                return double.NaN;
            }
            
            var deviationQuantity = orderPrice * (decimal)hitRulePrice / 100;

            var stopLossPrice = operation == ActiveTradeManager.BuyOrderSide ? orderPrice - deviationQuantity : orderPrice + deviationQuantity;

            return (double)_OrderInfo.RoundPrice((double)stopLossPrice);
        }
    }
}
