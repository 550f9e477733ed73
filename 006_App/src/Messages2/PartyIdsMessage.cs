using System.Collections.Generic;
using com.TalnoNor.Trading.message;

namespace Messages2
{
    /// <summary>
    /// The ids of the parties the server knows the user by (key/value group 11 of the logon
    /// answer), passed on to the listeners once the logon is through.
    /// </summary>
    internal class __n5fe0bd8ada5bac17ac7c90ca : Message
    {
        public __n5fe0bd8ada5bac17ac7c90ca(Dictionary<string, string> partyIds)
        {
            this.PartyIds = partyIds;
        }

        public Dictionary<string, string> PartyIds { get; private set; }
    }
}
