using com.TalnoNor.Trading.message;

namespace App.Alerts
{
    /// <summary>
    /// Ping message with code 95 that carries the user's session.
    /// </summary>
    public class PingMessage : Message
    {
        /// <summary>
        /// ID сессии пользователя
        /// </summary>
        public long session;
        public PingMessage() { Code = 95; }
    }
}
