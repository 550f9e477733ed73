using System.Collections.Generic;
using com.TalnoNor.Trading.message;

namespace Messages2
{
    /// <summary>
    /// The ids of the parties the server knows the user by (key/value group 11 of the logon
    /// answer), passed on to the listeners once the logon is through.
    /// </summary>
    internal class PartyIdsMessage : Message
    {
        public PartyIdsMessage(Dictionary<string, string> partyIds)
        {
            this.PartyIds = partyIds;
        }

        public Dictionary<string, string> PartyIds { get; private set; }
    }
}
