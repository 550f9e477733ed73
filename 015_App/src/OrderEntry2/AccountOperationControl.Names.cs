using QuickTableControls;

namespace OrderEntry2
{
    /// <summary>
    /// The control's members under the names its panel (App/Panels/AccountOperationPanel2) reads them by.
    /// </summary>
    public partial class AccountOperationControl
    {
        /// <summary>
        /// The operations table under its hashed name: the panel hands it to its search box and links out the
        /// account of the first selected row.
        /// </summary>
        public QuickTable ahxf => table;
    }
}
