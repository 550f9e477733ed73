using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AccountSelection
{
    partial class BasketGroupPanel
    {
        /// <summary>The "place all orders" button (the basket panel enables it while there are orders to place).</summary>
        public AdvancedButton PlaceAllButton
        {
            get { return placeAllOrdersButton; }
        }

        /// <summary>
        /// A design-time value of the panel from its form resources (an image, a text); the resources of the form are
        /// not in this build (no .resx came with it), so a missing one gives null (no image, no text).
        /// </summary>
        private static object LoadDesignerResource(System.ComponentModel.ComponentResourceManager resources, string name)
        {
            try
            {
                return resources.GetObject(name);
            }
            catch (System.Resources.MissingManifestResourceException)
            {
                return null;
            }
        }
    }
}
