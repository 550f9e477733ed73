using App.Messages2;
using com.TalnoNor.Trading.cache;
using TradeHistory;
using Xunit;

namespace Tests.Core018
{
    public class PermissionRulesTests
    {
        private static PropertyMessage Rule(ErrorCodeB kind, int index, string value)
        {
            // as the server sends a "RULE" property
            return new PropertyMessage { name = "RULE", propertyKind = kind, index = index, value = value };
        }

        /// <summary>
        /// A rule the server grants a user holds for his accounts unless an account rule says
        /// otherwise; the user may use the function when any one account allows it; "NAME=VALUE"
        /// rules give numbers; a rule the server never sent denies.
        /// </summary>
        [Fact]
        public void AccountRulesOverrideUserRulesAndAnyAccountAllowsTheUser()
        {
            const string trailing = "FUNCTION_UPDATE_TRAILING_STOP_ON_NEWQUOTE";
            DataCache2 cache = new DataCache2(new QuoteCache());
            global::com.TalnoNor.Trading.cache.Rules rules = cache.Rules;
            User user = new User("7", 0, "demo", "Demo", 0, cache);
            Account first = new Account(cache) { AccountId = "101", User = user };
            Account second = new Account(cache) { AccountId = "102", User = user };
            user.Accounts.Add(first);
            user.Accounts.Add(second);

            cache.newMessage(this, Rule(ErrorCodeB.User, 7, trailing));
            Assert.True(rules.IsAllowed(trailing, first));

            cache.newMessage(this, Rule(ErrorCodeB.Account, 101, trailing + "=0"));
            Assert.False(rules.IsAllowed(trailing, first));
            Assert.True(rules.IsAllowed(trailing, second));
            Assert.True(rules.isAllowedForUser(trailing, user));

            cache.newMessage(this, Rule(ErrorCodeB.Undefined, 0, "FUNCTION_LIMIT_OPTIONS_SERIES=50"));
            Assert.Equal(50, rules.getRuleDoubleValue("FUNCTION_LIMIT_OPTIONS_SERIES", first));

            Assert.Null(rules.GetRuleValue("FUNCTION_IGNORE_TRADE_SESSION_TIME", first));
            Assert.False(rules.isAllowedForUser("FUNCTION_IGNORE_TRADE_SESSION_TIME", user));
        }

        /// <summary>
        /// A number the server sends with a decimal point reads the same on a machine whose locale
        /// writes a comma.
        /// </summary>
        [Fact]
        public void DecimalRuleValueReadsTheSameUnderACommaLocale()
        {
            DataCache2 cache = new DataCache2(new QuoteCache());
            Account account = new Account(cache) { AccountId = "101", User = new User("7", 0, "demo", "Demo", 0, cache) };
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                cache.newMessage(this, Rule(ErrorCodeB.Undefined, 0, "VALUE_DAILY_PROFIT_TARGET=1000.5"));
                Assert.Equal(1000.5, cache.Rules.getRuleDoubleValue("VALUE_DAILY_PROFIT_TARGET", account));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
