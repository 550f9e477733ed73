/*
 * Declares IAlertSink, which adds or updates, removes and validates InstrumentAlert objects.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.Alerts;

namespace Charting
{
    public interface IAlertSink
    {
        void AddOrUpdateAlert(InstrumentAlert alert);

		void RemoveAlert(InstrumentAlert alert);

		bool IsValidAlert(InstrumentAlert alert);
	}
}
