using System;
using System.Collections.Generic;
using Charting;
using OrderTypes;

namespace Instruments2
{
    /// <summary>
    /// The figures of the omnibus accounts the blotter lists (one OrderTypes.AccountSummary per login: the
    /// account's values and its order counts), read through the session's account data loader. A request
    /// for a list of logins starts a load in the background (a load still running is dropped); when it
    /// ends, every listener gets the rows, in the order of the request, on the loader's thread.
    /// </summary>
    public class OmnibusAccountsReadModel
    {
        private readonly AccountDataLoader loader;

        public OmnibusAccountsReadModel(UserSession session)
        {
            loader = new AccountDataLoader(session?.Manager);
        }

        public void AddListener(Action<List<OrderTypes.AccountSummary>> listener)
        {
            loader.AccountsLoaded += listener;
        }

        public void RemoveListener(Action<List<OrderTypes.AccountSummary>> listener)
        {
            loader.AccountsLoaded -= listener;
        }

        /// <summary>Loads the rows of these logins (none: an empty list for the listeners).</summary>
        public void Request(List<string> logins)
        {
            loader.StartLoad(logins ?? new List<string>());
        }
    }
}
