/*
 * A news item message whose headline, body, source metadata, timestamp and optional rank are
 * public fields; the constructor stamps it with the CODE_XML_NEWS code.
 */
using com.TalnoNor.Trading.message;

namespace App.Messages2
{
    public class NewsMessage : Message
    {
        public int newsId;
        /// <summary>
        /// Starts at -1 rather than 0 until a value is assigned.
        /// </summary>
        public int impact = -1;
        public string title;
        public long timestamp;
        public string url;
        public string source;
        public string category;
        public string summary;
        public string body;
        public string language;
        public string author;

        public int? rank;

        public NewsMessage()
        {
            Code = CODE_XML_NEWS;
        }
    }
}
