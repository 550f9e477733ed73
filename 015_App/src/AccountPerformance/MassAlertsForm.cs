using System.Collections.Generic;

namespace AccountPerformance
{
    /// <summary>The notification kinds of products as the notification settings check them.</summary>
    public partial class MassAlertsForm
    {
        /// <summary>The kinds that are on, in their order.</summary>
        public static List<Products.ProductSetting> checkActiveTypes(List<Products.ProductSetting> types)
        {
            List<Products.ProductSetting> active = new List<Products.ProductSetting>();
            if (types == null)
            {
                return active;
            }
            foreach (Products.ProductSetting type in types)
            {
                if (type != null && type.IsActive)
                {
                    active.Add(type);
                }
            }
            return active;
        }
    }
}
