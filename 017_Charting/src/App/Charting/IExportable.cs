/*
 * Declares IExportable, which exposes a WinForms control, a show-data flag, ExportDataSettings and
 * a ColumnDragged event.
 */
using System;
using System.Windows.Forms;

namespace App.Charting
{
    public interface IExportable
    {
        bool IsShowData { get; set; }

        event Action<object, EventArgs> ColumnDragged;

        Control control { get; }

        com.TalnoNor.Trading.util.ExportDataSettings Settings { get; set; }
    }
}
