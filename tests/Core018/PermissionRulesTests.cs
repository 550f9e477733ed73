using App.Messages2;
using com.TalnoNor.Trading.cache;
using Xunit;

namespace Tests.Core018
{
    public class PermissionRulesTests
    {
        private static PropertyMessage Rule(ErrorCodeB kind, int index, string value)
        {
            // as the server sends a "RULE" property (DataCache2.HandleServerProperty)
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
            global::com.TalnoNor.Trading.cache.Rules rules = new global::com.TalnoNor.Trading.cache.Rules(null);
            User user = new User("7", 0, "demo", "Demo", 0, null);
            Account first = new Account(null) { AccountId = "101", User = user };
            Account second = new Account(null) { AccountId = "102", User = user };
            user.Accounts.Add(first);
            user.Accounts.Add(second);

            rules.AddRule(Rule(ErrorCodeB.User, 7, trailing));
            Assert.True(rules.IsAllowed(trailing, first));

            rules.AddRule(Rule(ErrorCodeB.Account, 101, trailing + "=0"));
            Assert.False(rules.IsAllowed(trailing, first));
            Assert.True(rules.IsAllowed(trailing, second));
            Assert.True(rules.isAllowedForUser(trailing, user));

            rules.AddRule(Rule(ErrorCodeB.Undefined, 0, "FUNCTION_LIMIT_OPTIONS_SERIES=50"));
            Assert.Equal(50, rules.getRuleDoubleValue("FUNCTION_LIMIT_OPTIONS_SERIES", first));

            Assert.Null(rules.GetRuleValue("FUNCTION_IGNORE_TRADE_SESSION_TIME", first));
            Assert.False(rules.isAllowedForUser("FUNCTION_IGNORE_TRADE_SESSION_TIME", user));
        }
    }
}
