using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using OrderTypes;
using Trading.CommissionSettings;

namespace com.TalnoNor.Trading.cache.Comissions.ComissionItems
{
    [Serializable]
    public class RevenueCommissionEntryItem : IHasRank
    {
        /// <summary>
        /// Тип комиссии
        /// </summary>
        public int Type;

     
        /// <summary>
        /// Название типа 
        /// </summary>
        public string Name;

        int IHasRank.Rank
        {
            // The rank for this entry is its instrument type id.
            get { return InstrumentTypeId; }
        }

        public int InstrumentTypeId;

        /// <summary>
        /// ISIN инструмента
        /// </summary>
        public string InstrumentId;


        /// <summary>
        /// AssetID (INSTRUMENT_BASE_CCY = -1; INSTRUMENT_QUOTING_CCY = -2; or СurrencyID) 
        /// </summary>
        public int AssetID = -2;

        /// <summary>
        /// Код валюты в которой производятся расчеты 
        /// </summary>
        [Obsolete("USE AssitId field.  int INSTRUMENT_BASE_CCY = -1; int INSTRUMENT_QUOTING_CCY = -2;    or asset ID")]
        public string Currency;


        /// <summary>
        /// Признак учета в обороте
        /// </summary>
        public bool UseInVAT;

        /// <summary>
        /// Список элементов комиссии
        /// </summary>
        public List<RevenueCommissionItem> CommissionItems { get; private set; }
            = new List<RevenueCommissionItem>();

        /// <summary>
        /// Возвращает краткую информацию о комиссии (Пример 0.30 / 0.01кбп) и т д
        /// </summary>
        public string ShortCommissionInfo { get; set; }


        /// <summary>
        /// Возвращает сумму комиссии по параметрам
        /// </summary>
        /// <param name="par">Параметры</param>
        internal double GetComission(CommissionSettings2 par)
        {
            // Returns 0 when no item matches the requested commission type.
            double com = 0;

            // Only items of the requested type are added together. For example, item values of 1.5
            // and 0.5 for that type give 2.0.
            foreach (RevenueCommissionItem item in CommissionItems.Where(x => x.Type == par.CommissionType))
            {
                com += item.GetComission(par);
            }

            return com;
        }


        /// <summary>
        /// Признак, что нет элементовв таблице
        /// </summary>
        public bool IsEmpty
        {
            // True when the list is empty; the list itself is never null because it is created at
            // construction and its setter is private.
            get { return CommissionItems.Count == 0; }
        }

        public RevenueCommissionEntryItem()
        {

        }


    }




}
