/*
 * Plain data holder describing one instrument as carried in App messages. All fields are public
 * and set directly by whoever fills it, with no checks between them.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.instruments.LanguageAliases;
using LorbeVik.Cache.Instruments;

namespace App.Messages
{

    public class InstrumentInfo
    {
        public List<InstrDateSettings> DateSettings;

        public string Code;

        public string Name;

        public string Symbol;

        public InstrumentTypeEnum InstrumentType;

        public int Precision;

        public string Description;

        public string Currency;

        public int LotSize;

        public string Exchange;

        public double TickSize;

        /// <summary>
        /// Tradable and visible default to true, so an instrument counts as both unless a sender
        /// clears them.
        /// </summary>
        public bool IsTradable = true;

        public bool IsVisible = true;

        /// <summary>
        /// Nullable, so a value that was not supplied stays null and is not read as false or zero.
        /// </summary>
        public bool? IsActive;

        public int? GroupId;

        public InstrumentLanguageAliases LanguageAliases;

        public string Underlying;

        public List<int> Periods;

        public override string ToString()
        {
            // Falls back to the text "null" so printing an instrument that has no symbol still
            // gives a string.
            return Symbol ?? "null";
        }
    }
}
