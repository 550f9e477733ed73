/*
 * Holds a list of IPO entries, starting empty, under the IPO response code set in the constructor.
 */
using OrderTypes;
using System.Collections.Generic;

namespace App.Alerts
{
    internal class IpoResponseMessage2 : com.TalnoNor.Trading.message.Message {
        public List<IpoEntry> IpoEntries = new List<IpoEntry>();

        public IpoResponseMessage2() {
            Code = CODE_SELVIFEN_IPO_RESPONSE_MESSAGE;
        }
    }
}
