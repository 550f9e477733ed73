/*
 * Carries an array of long counters under the BM counter code, which the constructor sets on every
 * instance.
 */
namespace App.Alerts
{
    public class BmCounterMessage : com.TalnoNor.Trading.message.Message {
        private long[] counters;

        public long[] Counters {
            get { return counters; }
            set { counters = value; }
        }

        public BmCounterMessage() {
            Code = CODE_SELVIFEN_BM_COUNTER_MESSAGE;
        }
    }
}
