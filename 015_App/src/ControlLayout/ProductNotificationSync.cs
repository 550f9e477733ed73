/*
 * Turns every product in the trade-risk cache into a boolean settings row and pushes edited rows
 * back. SyncProperties finds each product whose row value differs from its enabled state and
 * starts SyncProductAsync for it, which resets the product's types when it is enabled and
 * otherwise fetches types and stores them. ResolveDynamicProperty checks a row the user switched
 * on for a disabled product.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
// The application context's other name (TerminalCore.ApplicationContext.TerminalContext(): the terminal's context).

namespace ControlLayout
{
    internal static class ProductNotificationSync
    {
        private static Products.ProductCache Cache
        {
            get { return global::Charting.UserSession.Current.DCache.TradeRiskCache; }
        }

        public static ArrayList ProductProperties
        {
            get
            {
                var properties = new ArrayList();

                var counter = 0;
                foreach (var product in Cache.GetProducts())
                {
                    bool enabled = product.IsEnabled();
                    // SortIndex counts up from 0 in the order GetProducts returns, so rows keep
                    // the cache order.
                    AppPaths.ConnectionField dynProp = new AppPaths.ConnectionField(product.GetName(), enabled, 4, "property.Notifications") { SortIndex = counter++ };
                    dynProp.RelatedObject = product;
                    dynProp.Source = App.Products.DynamicProductSource.Instance;

                    // An enabled product with fixed types gets a locked row and no DefaultValue.
                    if (enabled && product.HasFixedTypes())
                    {
                        dynProp.Enabled = false;
                    }
                    else
                    {
                        dynProp.DefaultValue = enabled; // (the field's default, DynProperty.DefaultValue)
                    }
                    properties.Add(dynProp);
                }

                return properties;
            }
        }

        public static void SyncProperties(ArrayList properties)
        {
            var dynProperties = properties.Cast<AppPaths.ConnectionField>();
            foreach (var product in Cache.GetProducts())
            {
                // Any walks the lazy Cast again for each product; a row whose Value is not a bool
                // throws here.
                if (dynProperties.Any((p) => p.Name == product.GetName() && (bool)p.Value != product.IsEnabled()))
                {
                    // Not awaited, so the loop moves on before a fetch completes.
                    SyncProductAsync(product);
                }
            }
        }

        private static async Task SyncProductAsync(Products.ProductInfo product)
        {
            if (product.IsEnabled())
            {
                Cache.ResetTypes(product.GetId());
                return;
            }

            var serverConfig = await Cache.GetTypesAsync(product.GetId());

            Cache.SetTypes(product.GetId(), serverConfig);
        }

        public static bool ResolveDynamicProperty(AppPaths.ConnectionField dynProperty)
        {
            var value = (bool)dynProperty.Value;
            var product = dynProperty.RelatedObject as Products.ProductInfo;
            if (value && !product.IsEnabled())
            {
                // .Result blocks the calling thread until the types arrive.
                List<Products.ProductSetting> types = Cache.GetTypesAsync(product.GetId()).Result;
                dynProperty.Value = true;
                // With types present but none left after checkActiveTypes, the row reverts to
                // false; with no types at all it stays true, and the method returns false on every
                // path.
                if (types.Count > 0)
                {
                    types = AccountPerformance.MassAlertsForm.checkActiveTypes(types);
                    if (types.Count == 0)
                    {
                        dynProperty.Value = false;
                    }
                }
            }
            return false;
        }
    }
}
