using Charting3;

namespace QuickTables
{
    /// <summary>The buyer and seller ids packed in a trade's broker field (high and low 16 bits).</summary>
    public static class BuyerSellerIds
    {
        extension(PackedFieldId pair)
        {
            public int BuyerId => pair.High16;

            public int SellerId => pair.Low16;
        }
    }
}
