using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using com.TalnoNor.Trading.cache;

namespace Screens
{
    /// <summary>
    /// The info bar settings screen's other names: the instrument-features group's kind (a local key beside Account,
    /// Symbol and Clock, never sent), the features the session makes available (none: no feature list comes from the
    /// server here), the window that customizes them, the accounts of a login, the account group's "aggregate"
    /// switch (kept beside the group object: the group stores none), a drop-down button's arrow images (drawn over
    /// the button face: the style's overlay images).
    /// </summary>
    internal static class InfoBarScreenNames
    {
        private sealed class AggregateFlag
        {
            public bool Value;
        }

        private static readonly ConditionalWeakTable<global::Trading.Orders.AccountInfoBarGroup, AggregateFlag> aggregates =
            new ConditionalWeakTable<global::Trading.Orders.AccountInfoBarGroup, AggregateFlag>();

        private static readonly HashSet<int> noFeatures = new HashSet<int>();

        extension(InfoBarDataType)
        {
            public static InfoBarDataType InstrumentFeatures => (InfoBarDataType)3;
        }

        extension(TradeHistory.SessionSettings settings)
        {
            public HashSet<int> AvailableFeatureIds
            {
                get { return noFeatures; }
            }
        }

        extension(ShellHost)
        {
            public static InstrumentFeaturesForm InstrumentFeaturesForm
            {
                get { return new InstrumentFeaturesForm(); }
            }
        }

        extension(Accounts2.IAccountRepository repository)
        {
            /// <summary>The accounts of the login (none when the session has no such account).</summary>
            public IEnumerable<Account> FindAccounts(string login)
            {
                Account account = repository.GetByAccountLogin(login);
                return account != null ? new[] { account } : new Account[0];
            }
        }

        extension(global::Trading.Orders.AccountInfoBarGroup group)
        {
            public bool GetAggregate()
            {
                AggregateFlag flag;
                return aggregates.TryGetValue(group, out flag) && flag.Value;
            }

            public void SetAggregate(bool aggregate)
            {
                aggregates.GetOrCreateValue(group).Value = aggregate;
            }
        }

        extension(AdvancedControls.ButtonStyleMap style)
        {
        }
    }
}
