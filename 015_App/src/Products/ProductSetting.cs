namespace Products
{
    /// <summary>A kind of notification a product sends (one a market of the product) and whether it is on.</summary>
    public class ProductSetting
    {
        public ProductSetting(string name, bool isActive)
        {
            Name = name;
            IsActive = isActive;
        }

        public string Name { get; private set; }

        public bool IsActive { get; set; }
    }
}
