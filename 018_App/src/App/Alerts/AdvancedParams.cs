/*
 * Holds one optional integer; TradeMessage carries an instance in its AdvancedTradeParams field.
 */
using System;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.message;

namespace App.Alerts
{
    public class AdvancedParams
    {
        public System.Nullable<int> Value;
    }
}
