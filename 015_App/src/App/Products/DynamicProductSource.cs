namespace App.Products
{
    /// <summary>
    /// The maker of the settings fields that stand for the user's products (one on / off field a product, the
    /// notifications category): a field it made is resolved against the product's types when it is switched on.
    /// </summary>
    public sealed class DynamicProductSource
    {
        public static readonly DynamicProductSource Instance = new DynamicProductSource();

        private DynamicProductSource()
        {
        }
    }
}
