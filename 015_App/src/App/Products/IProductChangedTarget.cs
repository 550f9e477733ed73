namespace App.Products
{
    /// <summary>A panel told when the product of kind T it shows changes (the chart panel, its chart product); a marker, no member is asked of it.</summary>
    internal interface IProductChangedTarget<T>
    {
    }
}
