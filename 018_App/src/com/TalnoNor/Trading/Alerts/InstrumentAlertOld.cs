/*
 * Keeps an alert in a JSON shape for Newtonsoft.Json: plain values, the message and the instrument
 * description are serialized, while the live instrument, formatted value and default message are
 * ignored and rebuilt. Setting InstrumentDescription, including while reading JSON, looks the
 * instrument up again, and the basket order travels as an XML string through BasketOrderXml.
 */
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.util;
using Newtonsoft.Json;
using System;
using com.TalnoNor.Trading.cache;
using AlertSettings;
using OrderTypes;
using TradeHistory;

namespace com.TalnoNor.Trading.Alerts
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    [Serializable]
	public class InstrumentAlertOld
	{
        /// <summary>
        /// Not written to JSON; it is restored by the InstrumentDescription setter when the
        /// description is read back.
        /// </summary>
        [JsonIgnore]
        public IInstrument Instrument;
	    [JsonIgnore]
	    private InstrumentDescription _instrumentDescription;

	    [JsonProperty]
		public InstrumentDescription InstrumentDescription
		{
			get
			{
				return _instrumentDescription;
			}
			// A non-null description triggers a lookup by TradableId and RouteId; null leaves
			// Instrument as it was.
			set
			{
				_instrumentDescription = value;
				if (_instrumentDescription != null)
					Instrument = TradeApplication.Instance.TradeManager.Instruments.FindInstrument(_instrumentDescription.TradableId, _instrumentDescription.RouteId);
			}
		}

        [JsonProperty]
        public AlertType Type { get; set; }

        [JsonProperty]
        public AlertCondition Condition { get; set; }

        [JsonProperty]
        public double Value { get; set; }


        [JsonIgnore]
        public string FormattedValue
        {
            get
            {
                string ret = null;
                // Follows the same rules as FormattedValue in InstrumentAlert: price formatting
                // for Ask, Bid and Last, two decimals for ChangePR, lot-size division for Volume
                // in implied mode, and the raw value as fallback.
                switch (Type)
                {
                    case AlertType.Ask:
                    case AlertType.Bid:
                    case AlertType.Last:
                        ret = Instrument?.formatPrice(Value, true);
                        break;
                    case AlertType.ChangePR:
                        ret = Value.ToString("N2");
                        break;
                    case AlertType.Volume:
                        if (Instrument != null)
                        {
                            bool impliedMode = TradeApplication.Instance?.Session?.IsEnabled ?? false;
                            ret = Instrument.Level1.getFormatVolume(impliedMode ? Value / Instrument.LotSize : Value, impliedMode, ProductType.General);
                        }
                        else
                        {
                            ret = null;
                        }
                        break;
                }

                return string.IsNullOrEmpty(ret) ? Value.ToString() : ret;
            }
        }

        [JsonIgnore]
        private string DefaultMessage
        {
            get
            {
                // Built from this object's own Type and Condition fields, with the labels taken
                // from InstrumentAlert's static helpers.
                return (Instrument?.DisplayName ?? InstrumentDescription?.InstrumentName ?? string.Empty) + " " + InstrumentAlert.GetTypeStr(this.Type) + " " + InstrumentAlert.GetConditionStr(this.Condition) + " " + this.FormattedValue;
            }
        }

        [JsonIgnore]
        private string _messageText;

        [JsonProperty]
        public string MessageText
        {
            // Because the getter falls back to DefaultMessage, JSON written for an alert without
            // custom text holds the generated sentence.
            get
            {
                return string.IsNullOrEmpty(_messageText) ? DefaultMessage : _messageText;
            }
            set
            {
                // Text equal to the current default is skipped, and the stored text keeps its
                // earlier value; null clears it, and any other text is stored.
                if (value == null || !DefaultMessage.Equals(value))
                    _messageText = value;
            }
        }

        [JsonProperty]
        public AlertImportanceOld Importance { get; set; }

        [JsonProperty]
        public AlertAfterExecuteAction AfterExecuteAction { get; set; }

        [JsonProperty]
        public AlertActionOld Action { get; set; }

        [JsonProperty]
        public AlertState State { get; set; }

        [JsonIgnore]
        public BasketOrder BasketOrder { get; set; }

        [JsonProperty]
        public string BasketOrderXml
        {
            // Writes the basket's XML as a string, or an empty string when there is no basket.
            get
            {
                return BasketOrder != null ? BasketOrder.ToXml().OuterXml : string.Empty;
            }
            set
            {
                // Null or empty input leaves BasketOrder unchanged; otherwise the text is parsed
                // and the document's first child becomes the basket element, and malformed XML
                // makes LoadXml throw.
                if (!string.IsNullOrEmpty(value))
                {
                    System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
                    xmlDocument.LoadXml(value);
                    BasketOrder = BasketOrder.FromXml((System.Xml.XmlElement)xmlDocument.FirstChild);
                }
            }
        }

        private InstrumentAlertOld()
        {
           
        }

		/// <summary>
		/// Setting the description here resolves Instrument right away.
		/// </summary>
		public InstrumentAlertOld(InstrumentDescription instrumentDescription) : this()
		{
			InstrumentDescription = instrumentDescription;
        }

	}
}
