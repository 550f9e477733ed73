/*
 * A Message that carries a two-dimensional table of strings; the static LastMessage is shared by
 * every instance and starts null.
 */
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading;

namespace App.Alerts
{
    public class TopListMessage : Message
    {
        public string[,] Rows;
        public static TopListMessage LastMessage = null;
        public TopListMessage()
        {
            Code = CODE_TOP_LIST_MESSAGE;
        }
    }
}
