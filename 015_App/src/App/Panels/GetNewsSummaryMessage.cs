using Connections;

namespace App.Panels
{
    /// <summary>
    /// Asks the vendor for the summary of one news story (the news panel sends it for a story that came
    /// without text and reads the summary the answer fills in). It goes as a query message; the summary
    /// stays null until an answer sets it.
    /// </summary>
    public class GetNewsSummaryMessage : TerminalMessage
    {
        private int newsId;
        private string newsSummary;

        public override MessageType2 Code => MessageType2.QueryMessage;

        public int GetNewsId()
        {
            return newsId;
        }

        public void SetNewsId(int id)
        {
            newsId = id;
            RequestId = id.ToString();
        }

        public string GetNewsSummary()
        {
            return newsSummary;
        }

        public void SetNewsSummary(string summary)
        {
            newsSummary = summary;
        }
    }
}
