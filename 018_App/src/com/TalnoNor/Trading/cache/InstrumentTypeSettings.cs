/*
 * Holds the trading settings for one instrument type: the base, Ctrl and Alt price steps, the
 * quantity step, the lot step with its minimal and maximal amounts, the default SL and TP
 * multipliers and the SL/TP trigger parameters. The constructor sets fixed defaults and then
 * derives the Ctrl and Alt price steps from the base step. Two members turn step values into
 * decimal-place counts by reading their string form. A static method maps a type name to
 * InstrumentTypeEnum.
 */
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;
using System;
using System.Collections.Generic;


namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public class InstrumentTypeSettings
    {
        private decimal FQty;
        private decimal FQtyInc;
        private decimal FPriceInc;
        private decimal FPriceIncCtrl;
        private decimal FPriceIncAlt;
        //default multiplier  SLTP order
        private int defaultValueSL = 1;
        private int defaultValueTP = 1;
        private String FName = "";
        private decimal lotStep;
        private decimal FMinimalAmount;
        private decimal FMaximalAmount;
        /// <summary>
        /// Created here, so the getter returns an instance until a caller assigns another value.
        /// </summary>
        private com.TalnoNor.Trading.commons.SLTPTriggerParameters _sltpTriggerParameters = new commons.SLTPTriggerParameters();

        public InstrumentTypeSettings(string name, int QtyInc)
        {
            Name = name;
            FPriceInc = 1;
            FPriceIncCtrl = 1; ;
            FPriceIncAlt = 1;
            // Written to the field rather than through LotStep, so the clamp to MaximalAmount is
            // not applied here.
            lotStep = 1;
            FMinimalAmount = 1;
            FMaximalAmount = 100000;
            this.QtyInc = QtyInc;
            // PriceIncKoef was set to 1 above, so Ctrl becomes 2 and Alt becomes 10. These are
            // stored values: changing PriceIncKoef later does not update them.
            PriceIncCtrl = PriceIncKoef * 2;
            PriceIncAlt = PriceIncKoef * 10;
        }

        public int DecimalPlaces
        {
            get
            {

                // ToString follows the current culture, so the separator can be '.' or ','. Taking
                // the later index of the two handles either one.
                String tempS = this.PriceIncKoef.ToString();
                int dotInd = tempS.LastIndexOf(".");
                int commaInd = tempS.LastIndexOf(",");
                int dotOrCommaInd = dotInd > commaInd ? dotInd : commaInd;

                if (dotOrCommaInd > 0)
                {
                    // Trailing zeros are trimmed only when a separator exists, so integer steps
                    // such as 10 keep their digits.
                    while (tempS.EndsWith("0"))
                    {
                        tempS = tempS.Remove(tempS.Length - 1);
                    }
                }
                // With no separator, dotOrCommaInd is -1 and an integer step needs 0 decimal places.
                if (dotOrCommaInd < 0)
                {
                    return 0;
                }
                // Counts the digits after the separator once the zeros are trimmed. For example,
                // 0.0100 gives "0.01", which is 4 - 1 - 1 = 2 places. A step of 1.000 gives "1.",
                // which is 0 places.
                return tempS.Length - dotOrCommaInd - 1;
            }
        }

        public decimal PriceIncKoef
        {
            get { return FPriceInc; }
            set { FPriceInc = value; }
        }

        public decimal PriceIncCtrl
        {
            get { return FPriceIncCtrl; }
            set { FPriceIncCtrl = value; }
        }

        public decimal PriceIncAlt
        {
            get { return FPriceIncAlt; }
            set { FPriceIncAlt = value; }
        }

        public decimal Qty
        {
            get { return FQty; }
            set { FQty = value; }
        }

        public decimal QtyInc
        {
            get { return FQtyInc; }
            set { FQtyInc = value; }
        }

        public int DefaultValueSL
        {
            get { return defaultValueSL; }
            set { defaultValueSL = value; }
        }

        public int DefaultValueTP
        {
            get { return defaultValueTP; }
            set { defaultValueTP = value; }
        }

        public String Name
        {
            get { return FName; }
            set { FName = value; }
        }

        public decimal LotStep
        {
            get
            {
                return lotStep;
            }

            // Caps the value at the current MaximalAmount, with no lower bound. If MaximalAmount
            // is lowered later, the stored lot step is not clamped again.
            set
            {
                lotStep = value;
                if (lotStep > FMaximalAmount)
                {
                    lotStep = FMaximalAmount;
                }
            }
        }

        public decimal MinimalAmount
        {
            get
            {
                return FMinimalAmount;
            }

            set
            {
                FMinimalAmount = value;
            }
        }

        public decimal MaximalAmount
        {
            get
            {
                return FMaximalAmount;
            }

            set
            {
                FMaximalAmount = value;
            }
        }

        public commons.SLTPTriggerParameters SLTPTriggerParameters
        {
            get
            {
                return _sltpTriggerParameters;
            }

            set
            {
                _sltpTriggerParameters = value;
            }
        }

        /// <summary>
        /// Counts the digits after the separator in the lot step. Unlike DecimalPlaces, it keeps
        /// trailing zeros, so the decimal's scale counts: 0.10m gives "0.10" and 2, while 5 gives
        /// 0.
        /// </summary>
        public int GetAmountPrecision()
        {
            int result = 0;
            // Replacing the comma first means one search for '.' works under either culture's
            // separator.
            string numberAsString = lotStep.ToString().Replace(",", ".");
            int dotIndex = numberAsString.LastIndexOf(".");
            if (dotIndex < 0)
            {
                return 0;
            }
            result = numberAsString.Length - dotIndex - 1;

            return result;
        }

        /// <summary>
        /// The match is exact and case-sensitive, so "forex" does not match "Forex".
        /// </summary>
        public static InstrumentTypeEnum GetInstrumentTypeByName(string name)
        {
            InstrumentTypeEnum instType;

            switch (name)
            {
                case "Forex":
                    {
                        instType = InstrumentTypeEnum.FOREX;
                        break;
                    }
                case "Futures":
                    {
                        instType = InstrumentTypeEnum.FUTURES;
                        break;
                    }
                case "Stocks":
                    {
                        instType = InstrumentTypeEnum.EQUITIES;
                        break;
                    }
                case "Forwards":
                    {
                        instType = InstrumentTypeEnum.FORWARD;
                        break;
                    }
                case "Options":
                    {
                        instType = InstrumentTypeEnum.OPTIONS;
                        break;
                    }
                case "Bonds":
                    {
                        instType = InstrumentTypeEnum.BOND;
                        break;
                    }
                case "ETF":
                    {
                        instType = InstrumentTypeEnum.ETF;
                        break;
                    }
                case "TBill":
                    {
                        instType = InstrumentTypeEnum.TBILL;
                        break;
                    }
                case "Spot":
                    {
                        instType = InstrumentTypeEnum.SPOT;
                        break;
                    }
                case "Corporate":
                    {
                        instType = InstrumentTypeEnum.CORPORATE;
                        break;
                    }
                // Unknown names and null both land here and map to EQUITIES, the same result as
                // "Stocks". Callers cannot tell an unrecognised name from a stock.
                default:
                    {
                        instType = InstrumentTypeEnum.EQUITIES;
                        break;
                    }
            }

            return instType;
        }
    }
}
