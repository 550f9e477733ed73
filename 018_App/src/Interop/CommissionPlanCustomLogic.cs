using System;
using System.Collections.Concurrent;
using App.Messages;
using Trading.CommissionSettings;
using App.Alerts;
using com.TalnoNor.Trading.cache.Comissions;
using com.TalnoNor.Trading.cache.Comissions.ComissionItems;
using com.TalnoNor.Trading.enums;
using com.TalnoNor.Trading.util;
using TradeHistory;
using OrderTypes;

namespace Interop
{
    public class PlanRates {
        /// <summary>
        /// Id плана комиссий
        /// </summary>
        public long PlanId { get => planId; private set => planId = value; }
        private long planId;

        /// <summary>
        /// Проверяет является ли план по умолчанию
        /// </summary>
        public bool IsEmpty { get { lock (sync) return instrumentRates.Count == 0 && groupRates.Count == 0 && defaultRate != null && defaultRate.Rate == default && defaultRate?.Tier == null && defaultRate?.Code == null; } }

        /// <summary>
        /// Описание
        /// </summary>
        public string PlanName { get => planName; private set => planName = value; }
        private string planName;

        /// <summary>
        /// Возвращает данные регламента
        /// </summary>
        /// <param name="instr">Инструмент для расчета</param>
        public MarkupRow GetRate(IInstrument instr)
        {
            // A null instrument gives null instead of falling back to the default rate.
            if (instr == null)
                return null;

            MarkupRow comission;

            lock (sync)
            {
                //Ищем по инструменту
                if (instrumentRates.TryGetValue(instr.InstrumentId, out comission))
                    return comission;

                //Ищем по группе
                if (groupRates.TryGetValue(instr.GroupId, out comission))
                    return comission;

                // May return null when the plan has no default row.
                return defaultRate;
            }
        }

        private ConcurrentDictionary<string, MarkupRow> instrumentRates = new ConcurrentDictionary<string, MarkupRow>();
        private ConcurrentDictionary<int, MarkupRow> groupRates = new ConcurrentDictionary<int, MarkupRow>();
        private MarkupRow defaultRate;
        private readonly object sync = new object();

        public PlanRates(long id)
        {
            PlanId = id;
        }

        public void Load(CustodialPlanMessage message)
        {
            PlanName = message.PlanName;

            lock (sync)
            {
                // Load replaces the previous rates completely; rows from an earlier message do not
                // survive.
                instrumentRates.Clear();
                groupRates.Clear();
                defaultRate = null;

                // Rows are applied in message order, so a later row with the same key overwrites an
                // earlier one.
                message.Items.ForEach(AddRate);
            }
        }

        private void AddRate(MarkupRow data)
        {
            // A row that has a Code is treated only as an instrument rate, even if it also has a
            // Tier.
            if (!string.IsNullOrEmpty(data.Code))
            {
                instrumentRates[data.Code] = data;
                return;
            }

            if (data.Tier.HasValue)
            {
                groupRates[data.Tier.Value] = data;
                return;
            }

            // Rows with neither a Code nor a Tier become the default; if there are several, the
            // last one wins.
            defaultRate = data;
        }
    }

    internal class PlanRateCache {
        public System.Action<PlanRates> RatesUpdated;
        private System.Collections.Concurrent.ConcurrentDictionary<long, PlanRates> plans = new System.Collections.Concurrent.ConcurrentDictionary<long, PlanRates>();

        internal PlanRates GetPlanRates(long id)
        {
            PlanRates p;
            plans.TryGetValue(id, out p);
            return p;
        }

        internal void ApplyMessage(CustodialPlanMessage message)
        {
            PlanRates p;
            if (!plans.TryGetValue(message.PlanId, out p))
            {
                // A new PlanRates object is created only the first time an id is seen; after that
                // the same object is reloaded, so references held elsewhere stay current.
                p = plans[message.PlanId] = new PlanRates(message.PlanId);
            }

            p.Load(message);

            // Raised after every load, whether the plan is new or already known.
            RatesUpdated?.Invoke(p);
        }

        /// <summary>
        /// Возвращает данные регламента для расчета комиссии
        /// </summary>
        /// <param name="planId">Id плана</param>
        /// <param name="instr">Инструмент для расчета</param>
        public MarkupRow FindRate(long? planId, IInstrument instr)
        {
            // A missing plan id or instrument means no rate, not the default rate.
            if (instr == null || !planId.HasValue)
                return null;

            var plan = GetPlanRates(planId.Value);

            // An unknown plan and a plan that counts as empty both give null, so the caller cannot
            // tell these two cases apart.
            if (plan == null || plan.IsEmpty)
                return null;

            return plan.GetRate(instr);
        }

		public void Clear()
		{
			plans.Clear();
		}
	}
}

namespace Trading.CommissionSettings
{
    public class CommissionRow : IHasRank {
        /// <summary>
        /// ID плана комиссий
        /// </summary>
        public long PlanId;

        public int Level;

        /// <summary>
        /// Level is exposed as the rank used through IHasRank.
        /// </summary>
        int IHasRank.Rank { get => Level; }

        public string Code;

        /// <summary>
        /// Предоставляет ссылку на Лимит.
        /// </summary>
        public double Limit;

        /// <summary>
        /// Предоставляет ссылку на Порог в пунктах.
        /// </summary>
        public double PointThreshold;

        /// <summary>
        /// Предоставляет ссылку на Порог в процентах.
        /// </summary>
        public double PercentThreshold;

        /// <summary>
        /// Предоставляет ссылку на Единицу изменения лимита
        /// </summary>
        public int LimitUnit;

        /// <summary>
        /// Предоставляет ссылку на Учет бонуса
        /// </summary>
        public DataMode BonusMode;

        /// <summary>
        /// The spread part of a row, when the plan is a spread plan (SpreadPlan.InitBy): the
        /// instrument (or, with InstrumentId empty, the instrument type; -1 for the default row) it
        /// applies to and the spread, shifts, mode and measure of the quotes.
        /// </summary>
        public string InstrumentId;
        public int InstrumentTypeId = -1;
        public double AskShift;
        public double BidShift;
        public double Spread;
        public int SpreadMode;
        public DataMode SpreadMeasure;
    }
}
