using System.Drawing;

namespace ProjectWizard
{
    /// <summary>Colours a row of the script's test data from its data: a row with no instrument shows in the grey of unavailable text.</summary>
    public class BackTestingRowColorizer
    {
        public virtual void Apply(BackTestingDataItem row)
        {
            if (row == null || row.Row == null)
                return;
            row.ResetColors();
            if (row.Data.instrument == null)
                row.Row.ForeColor = SystemColors.GrayText;
        }
    }
}
