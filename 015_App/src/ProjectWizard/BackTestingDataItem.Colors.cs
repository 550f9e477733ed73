namespace ProjectWizard
{
    public partial class BackTestingDataItem
    {
        /// <summary>How the row is coloured from its data; the data edit form applies it again after the row's instrument changes.</summary>
        public BackTestingRowColorizer Colorizer { get; set; } = new BackTestingRowColorizer();
    }
}
