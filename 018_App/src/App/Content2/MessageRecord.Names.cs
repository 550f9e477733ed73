using com.TalnoNor.Trading.Util.FullLogs;

namespace App.Content2
{
    /// <summary>
    /// The names the full log panel reads a record by.
    /// </summary>
    partial class MessageRecord
    {

        /// <summary>The record's id as text (= Id), by which the panel pairs an uncompressed message with the records after it.</summary>
        public string ID => Id.ToString();

        /// <summary>When the panel received the record, as it shows the time; set by the panel.</summary>
        public string MessageReceiveTimeString;

    }
}
