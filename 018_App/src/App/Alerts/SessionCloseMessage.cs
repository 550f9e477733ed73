/*
 * Message carrying only a session id; the constructor sets Code to 100.
 */
using com.TalnoNor.Trading.message;

namespace App.Alerts
{
    public class SessionCloseMessage : Message
    {

        /// <summary>
        /// ID сессии
        /// </summary>
        public long session;
        public SessionCloseMessage() { Code = 100; }
    }
}
