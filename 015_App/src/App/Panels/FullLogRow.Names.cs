using System.Collections.Generic;

namespace App.Panels
{
    partial class FullLogRow
    {
        private static Dictionary<int, string> messageNames;

        /// <summary>The log record the row shows (the full logs panel opens the selected rows' records in its viewer).</summary>
        public App.Content2.MessageRecord Message
        {
            get { return wut; }
        }

        /// <summary>
        /// A message code's name, as the vendor's message dictionary gives it (read again until the vendor has given
        /// names); the code's own text when the dictionary does not know it, so the column always has a label.
        /// </summary>
        private static string GetMessageName(int code)
        {
            if (messageNames == null || messageNames.Count == 0)
            {
                messageNames = com.TalnoNor.Trading.VendorServices.GetMessagesDictionary("SelviFen") ?? new Dictionary<int, string>();
            }
            string name;
            return messageNames.TryGetValue(code, out name) ? name : code.ToString();
        }
    }
}
