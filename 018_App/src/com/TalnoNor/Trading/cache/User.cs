using System;
using System.Collections.Generic;
using System.Linq;
using TradeHistory;
using OrderTypes;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// A user (client) of the trading server and the accounts he owns. The account cache creates
    /// it from the user fields of the first account message that names him and adds each of his
    /// accounts to Accounts.
    /// </summary>
    [Serializable]
    public partial class User : DataCacheBusinessObject, Instruments2.IInstrumentItem
    {
        /// <summary>
        /// Role of the users that act for other clients (brokers, dealers); lower levels are the
        /// stronger ones.
        /// </summary>
        public const int BrokerPermissionLevel = 3;

        private readonly string id;
        private readonly List<Account> accounts = new List<Account>();

        public int Status;
        public string Login;
        public int PermissionLevel;
        public string Name;
        public int ClientType;
        public int GroupId = -1;
        public string Email;
        public string FirstName = string.Empty;
        public string LastName = string.Empty;
        public Dictionary<string, string> UserExtendedFields = new Dictionary<string, string>();

        // Chat contact data: the order of the contact list and the sign-in state.
        public int comm_priority;
        public string comm_Email;
        public int AuthStatus;

        public User(string id, int status, string login, int permissionLevel, string name, int clientType, string email, DataCache2 dataCache)
            : base(dataCache)
        {
            this.id = id;
            Status = status;
            Login = login;
            PermissionLevel = permissionLevel;
            Name = name;
            ClientType = clientType;
            Email = email;
            comm_Email = email;
        }

        /// <summary>
        /// A user without permission level and e-mail (the user lookup's "All" entry).
        /// </summary>
        public User(string id, int status, string login, string name, int clientType, DataCache2 dataCache)
            : this(id, status, login, 0, name, clientType, string.Empty, dataCache)
        {
        }

        public override string Id => id;

        public List<Account> Accounts => accounts;

        /// <summary>
        /// The first of his accounts.
        /// </summary>
        public Account Account => accounts.FirstOrDefault();

        public bool IsRoleBroker()
        {
            return PermissionLevel <= BrokerPermissionLevel;
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Name) ? Login : Name;
        }
    }
}
