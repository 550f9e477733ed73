/*
 * Compact order panel that reports PlacedFrom.AMinus and overrides the hashtable's placed-from
 * value unless that value is MOE.
 */
namespace OrderEntry2
{
    using System.Collections;

    public class PlacedFromOverridePanel : CompactOrderPanel
    {
        public override com.TalnoNor.Trading.util.PlacedFrom PlacedFrom { get { return com.TalnoNor.Trading.util.PlacedFrom.AMinus; } }
        public PlacedFromOverridePanel(DataCache app, SessionSettings sessionSettings) : base(app, sessionSettings) { }

        protected override void SetPlaceFrom(Hashtable hash)
        {
            // With no "placedfrom" key, orderChannel is not touched here.
            if (hash.ContainsKey("placedfrom") && (com.TalnoNor.Trading.util.PlacedFrom)hash["placedfrom"] != com.TalnoNor.Trading.util.PlacedFrom.MOE)
                orderChannel.SetPlacedFrom(com.TalnoNor.Trading.util.PlacedFrom.AMinus);
        }
    }
}
