using System;
using System.Collections.Generic;

namespace QuickTableControls
{
    /// <summary>Keeps a sheet of a spreadsheet program in step with a table.</summary>
    public interface IExcelSyncExporter
    {
        void UpdateData(object[,] data, Dictionary<int, Type> typesOfColumns);

        void Stop();

        void CloseSynhrExcelExporter();
    }
}
