namespace App.Panels
{
    public partial class InstrumentDetailsPanel2
    {
        /// <summary>
        /// A value was chosen in one of the table's editable cells (jbInit hooks it to the table's AfterEditItem):
        /// the rows depend on it, so the table is filled again.
        /// </summary>
        private void OnLookupValueChanged(object sender, ITableItem item, int index, object value, int comboIndex)
        {
            PopulateTable();
        }
    }
}
