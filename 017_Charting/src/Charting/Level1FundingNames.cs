using com.TalnoNor.Trading.cache;

namespace Charting
{
    /// <summary>
    /// The level-1 data's next funding settlement as the data box's Countdown row reads it: no
    /// message of this program carries a settlement time, so there is none (the row shows "---").
    /// </summary>
    public static class Level1FundingNames
    {
        extension(Level1Calculator level1)
        {
            /// <summary>The text of the next funding settlement; null while the level-1 data has none.</summary>
            public string StrNextFundingSettlement => null;
        }
    }
}
