/*
 * Maps integer history codes to SubscriptionFlags and lists the flags set in an enum value.
 */
using System;
using System.Collections.Generic;

namespace TradeHistory
{
    public static class TypeMappings
    {
            /// <summary>
            /// Yields each defined member that HasFlag reports set; a zero-valued member is always
            /// yielded.
            /// </summary>
            public static IEnumerable<Enum> IterateFlags(Enum input)
            {
                foreach (Enum flag in Enum.GetValues(input.GetType()))
                {
                    if (input.HasFlag(flag))
                    {
                        yield return flag;
                    }
                }
                yield break;
            }

        /// <summary>
        /// Codes 1 and 1000–1002 map to trades history and 4 to orders history; any other code is
        /// cast unchanged, so 2 becomes (SubscriptionFlags)2.
        /// </summary>
        public static SubscriptionFlags ToHistoryType(int historyType)
        {
            switch (historyType)
            {
                case 1:
                case 1000:
                case 1001:
                case 1002:
                    return SubscriptionFlags.TradesHistory;
                case 4:
                    return SubscriptionFlags.OrdersHistory;
                default:
                    return (SubscriptionFlags)historyType;
            }
        }
    }
}
