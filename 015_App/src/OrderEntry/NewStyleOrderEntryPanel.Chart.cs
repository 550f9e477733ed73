namespace OrderEntry
{
    public partial class NewStyleOrderEntryPanel
    {
        /// <summary>
        /// The product type the chart's visual orders take: the one chosen in the entry's product
        /// type box (Parking when none is chosen).
        /// </summary>
        public com.TalnoNor.Trading.cache.ProductType ProductType
        {
            get { return SelectedProductType; }
        }
    }
}
