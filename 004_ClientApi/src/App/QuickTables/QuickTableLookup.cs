using System.Linq;
using App.Commands;
using App.PanelGroups;
using App.Shared;
using ClientApi.api.ResponseModel;
using Core;
using QuickTables2;

namespace App.QuickTables
{
    /// <summary>
    /// The quick table a filter request names (the panel's table with quickTableGUID, else its first one) and the
    /// column of it with the request's columnKey (the column's header key).
    /// </summary>
    internal static class QuickTableLookup
    {
        internal static QuickTableControls.QuickTable FindTable(QuickTableRequest param, out ApiResponse error)
        {
            error = null;
            if (param == null || string.IsNullOrEmpty(param.PanelGuid))
            {
                error = ApiResponse.UseCorrectParameters;
                return null;
            }
            IIdentifiedItem panel = WindowFinder.FindPanel(param.PanelGuid, false);
            if (panel == null)
            {
                error = ApiResponse.PanelNotFound;
                return null;
            }
            QuickTableControls.QuickTable table = panel.GetChildrenOfType<QuickTableControls.QuickTable>().OfType<QuickTableControls.QuickTable>()
                .FirstOrDefault(t => string.IsNullOrEmpty(param.QuickTableGuid) || t.Guid == param.QuickTableGuid);
            if (table == null)
                error = ApiResponse.CreateErrorResponse("Quick table not found");
            return table;
        }

        internal static QuickTableControls.QuickTableColumn FindColumn(QuickTableControls.QuickTable table, string columnKey)
        {
            QuickTableControls.QuickTableColumn found = null;
            ClientApi.Parameters.JsonHelper.tm(table, delegate
            {
                foreach (QuickTableControls.QuickTableColumn column in table.columns)
                {
                    if (column.Key == columnKey)
                    {
                        found = column;
                        return;
                    }
                }
            });
            return found;
        }
    }
}
