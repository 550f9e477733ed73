/*
 * Plain JSON shape of an account group whose accounts are a list rather than a keyed object.
 * AccountGroup.Deserialize uses it as a fallback, copying each snapshot into an AccountGroup.
 * Newtonsoft.Json fills the private setters through their JsonProperty attributes.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.PortfolioManagement.Groups;
using Newtonsoft.Json;

namespace PortfolioGroups
{
    public class GroupSnapshot
    {
        public const int NoId = -1;

        [JsonProperty("id")]
        public long Id { get; private set; } = -1;
        [JsonProperty("active")]
        public bool IsActive { get; set; } = true;
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("modelid")]
        public int ModelId { get; private set; } = -1;
        [JsonProperty("systemid")]
        public int SystemId { get; private set; } = -1;

        [JsonProperty("accounts")]
        internal List<PmAccount> Accounts { get; set; } = new List<PmAccount>();
    }
}
