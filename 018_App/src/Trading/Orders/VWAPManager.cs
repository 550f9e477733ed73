/*
 * Keeps a process-wide registry of VWAP indicators keyed by small integer ids and queues each new
 * indicator so that its calculation runs when the event queue processes it. Ids are the lowest
 * non-negative number not in use, so an id freed by RemoveCalculator is handed out again.
 */
using System.Collections.Concurrent;
using System.Linq;
using bm;
using cr;
using ho;
using ChartRenderer = Trading.Scheduling.IVwapConsumer;
using DataProvider = Trading.Scheduling.IVwapProvider;
using DefaultDataProvider = MarketData.HistoryRequestBuilder;

namespace Trading.Orders
{
    internal class VwapManager : Utilities.EventQueue<VwapIndicator>
    {
        private static VwapManager instance;
        private readonly ConcurrentDictionary<int, VwapIndicator> calculators;
        private readonly DataProvider dataProvider;
        private readonly object idLock = new object();

        /// <summary>
        /// Created on first access.
        /// </summary>
        public static VwapManager Instance => instance ?? (instance = new VwapManager());

        private VwapManager() : base("VWAPManager", true)
        {
            calculators = new ConcurrentDictionary<int, VwapIndicator>();
            dataProvider = new DefaultDataProvider();
        }

        /// <summary>
        /// Add new calculator
        /// </summary>
        /// <param name="renderer">small renderer -> small container</param>
        public VwapIndicator CreateCalculator(ChartRenderer renderer)
        {
            if (renderer == null)
                return null;

            // Built before the lock and disposed below if it cannot be registered.
            var calculator = new VwapIndicator(renderer, dataProvider);
            // The lock makes choosing an id and adding it one step among CreateCalculator callers,
            // so two of them cannot take the same id.
            lock (idLock)
            {
                var calculatorId = GetFreeId();
                if (calculators.TryAdd(calculatorId, calculator))
                {
                    // The id is stored in Phase before queuing; OnProcess later runs CalculateVwap
                    // on the indicator.
                    calculator.Phase = calculatorId;
                    Push(calculator);
                    return calculator;
                }
            }

            calculator.Dispose();
            return null;
        }

        /// <summary>
        /// Remove calculator by assigned id
        /// </summary>
        /// <param name="calculatorId"></param>
        public void RemoveCalculator(int calculatorId)
        {
            // Removal frees the id for the next GetFreeId.
            if (calculators.TryRemove(calculatorId, out var vwap))
            {
                vwap.Dispose();
            }
        }

        protected override void OnProcess(VwapIndicator message)
        {
            base.OnProcess(message);
            message?.CalculateVwap();
        }

        /// <summary>
        /// Lowest non-negative id not in use: keys 0, 1 and 3 give 2, and no keys give 0.
        /// </summary>
        private int GetFreeId()
        {
            var ida = calculators.Keys.OrderBy(k => k).ToArray();
            var res = 0;
            for (int i = 0; i < ida.Length; i++)
            {
                if(ida[i] != res)
                    break;
                res++;
            }
            return res;
        }
    }
}
