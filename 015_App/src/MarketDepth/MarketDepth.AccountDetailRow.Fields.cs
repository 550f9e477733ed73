namespace MarketDepth
{
    /// <summary>
    /// The values of an account detail row (names as called): its id, the key and the displayed name of the row,
    /// its value, group, group weight and sort index, the editor type of the value cell, and the displayed name
    /// and sort order set from outside.
    /// </summary>
    public partial class AccountDetailRow
    {
        private string anzm;
        private string anzn;
        private string anzo;
        private string anzp;
        private string anzq;
        private string anzr;
        private int anzs;
        private int anzl;
        private string anzu;
        private string anzv;
    }
}
