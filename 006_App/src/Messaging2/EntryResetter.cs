/*
 * After the inherited reset, calls the same three methods on every value of an inherited
 * collection, passing 1, 50 and 1 in that order. The base reset runs first, so these calls come
 * after whatever it does.
 */
using Messaging2;

namespace Messaging2
{
    class EntryResetter : __n207e792794091da86ed3932c.StrategyBase
    {
        public EntryResetter(__n112e61be51151b9c10de1d92.DataStream stream) : base(stream)
        {
        }
        protected override void ResetEntries()
        {
            base.ResetEntries();
            foreach (__n207e792794091da86ed3932c.__n12bbed5d8fc480ac8240c666 el in __n8bf62dbb4bf58bd2d04b7b71.Values)
            {
                el.__nfc50dd9ffab1a054f3f5b9b3(decimal.One);
                el.__nb568eff27fa3540e69bc7229(50m);
                el.__n3a87f8aee97d20fc9b241d32(decimal.One);
            }
        }
    }
}
