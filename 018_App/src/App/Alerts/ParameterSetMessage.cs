/*
 * Message with tag, label, size, position and order fields; tag and label start as empty strings,
 * the ints at 0.
 */
using com.TalnoNor.Trading.message;


namespace App.Alerts
{
    public class ParameterSetMessage : Message
    {
        public string tag;
        public int width;

        public string label;
        public int height;
        public int left;

        public int top;
        public int order;

        public ParameterSetMessage()
        {
            this.Code = 45;
            this.tag = "";
            this.label = "";
        }
    }
}
