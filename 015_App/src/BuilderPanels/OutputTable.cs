/*
 * A QuickTable for OutputMessage rows whose copy action puts the selected rows on the clipboard as
 * text.
 */
using QuickTableControls;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;

using com.TalnoNor.Trading.util;

namespace BuilderPanels
{
    public class OutputTable : QuickTable
    {
        public OutputTable()
        {
        }
        internal void CopyToClipboard()
        {
            try
            {
                List<OutputMessage> selectedData = new List<OutputMessage>();

                // Walks the rows in table order and keeps those whose item is selected, so copied
                // lines follow display order, not selection order; each kept item is cast to
                // OutputMessage.
                foreach (TableRow row in Rows)
                {
                    if ((row.Item != null) && SelectedRows.Contains(row.Item))
                    {
                        selectedData.Add((OutputMessage)row.Item);
                    }
                }
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < selectedData.Count; i++)
                {
                    // Each line is the item's UTC time shown as a local long time, then a space
                    // and the message.
                    sb.AppendLine(
                         Charting.AppContext.Instance.GetSettings().ToLocalTime(selectedData[i].Time, global::Charting.UserSession.Current.DCache).ToLongTimeString() +
                        " " + selectedData[i].Message);
                }

                string text = sb.ToString();
                // With no selection the clipboard is left untouched; any failure is logged.
                if (!string.IsNullOrEmpty(text))
                {
                    System.Windows.Forms.Clipboard.SetText(text);
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        public override void CopyAction()
        {
            CopyToClipboard();
        }
    }
}
