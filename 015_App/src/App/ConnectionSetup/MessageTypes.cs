using System.Collections.Generic;

namespace App.ConnectionSetup
{
    /// <summary>
    /// The names of the trading server's message types as the full logs show them: the server
    /// vendor's message dictionary (VendorServices, the "SelviFen" vendor, as the full logs panel
    /// reads it), read once.
    /// </summary>
    internal static class MessageTypes
    {
        private static Dictionary<int, string> names;

        /// <summary>The name of a message type; its number when the vendor has no name for it.</summary>
        public static string GetTypeName(int messageType)
        {
            if (names == null)
            {
                names = com.TalnoNor.Trading.VendorServices.GetMessagesDictionary("SelviFen");
            }
            string name;
            return names.TryGetValue(messageType, out name) ? name : messageType.ToString();
        }
    }
}
