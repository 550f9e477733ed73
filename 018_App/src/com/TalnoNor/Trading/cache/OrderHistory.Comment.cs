namespace com.TalnoNor.Trading.cache
{
    public partial class OrderHistory
    {
        /// <summary>The record's text (= Message): a refusal's reason.</summary>
        public string Comment => Message;
    }
}
