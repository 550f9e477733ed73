using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cache;

namespace App.Messages
{
    /// <summary>
    /// The positions panel's names for a position's close request (Position2.CreateOrderRequest fills the same
    /// fields): its instrument object (Contract), the instrument's description, the position id it closes (the
    /// request's comment) and the product type.
    /// </summary>
    public partial class OrderDetailsMessage
    {
        public void SetTradable(IInstrument instrument) => Contract = instrument;

        public void SetInstrumentDescription(InstrumentDescription description) => Instrument = description;

        public void SetId(string positionId) => Comment = positionId;

        public void SetProductType(ProductType productType) => ProductType = productType;
    }
}
