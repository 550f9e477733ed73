namespace AccountDetails
{
    /// <summary>
    /// The order the market consensus panel asks for from one of its tables: the side it is placed on
    /// (AlgorithmId: 10000 a buy from the long table, 10001 a sell from the short table; null leaves the
    /// order entry's own side).
    /// </summary>
    public class AddAlgorithmInquiry
    {
        public int? AlgorithmId { get; set; }
    }
}
