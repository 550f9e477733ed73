using System.Collections.Generic;
using System.Linq;
using App.Commands;
using App.PanelGroups;
using App.Shared;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Core;
using Model;
using QuickTables2;

namespace App.QuickTables
{
    /// <summary>
    /// quicktables/rows: the visible columns and rows, with their cells, of the quick tables of a
    /// panel (or of the one quickTableGUID names).
    /// </summary>
    internal class TableRowsNode : Command
    {
        public override string Description => "Allow get rows of quick tables of panel (Parameters: {\"GUID\":\"panel GUID\",\"quickTableGUID\":\"GUID\"(optional)})";

        public override List<string> Aliases => new List<string> { "rows" };

        public override ApiResponse Execute(string request)
        {
            var param = JsonHelper.Deserialize<QuickTableRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid))
                return ApiResponse.UseCorrectParameters;

            IIdentifiedItem panel = WindowFinder.FindPanel(param.PanelGuid, false);
            if (panel == null)
                return ApiResponse.PanelNotFound;

            List<QuickTableControls.QuickTable> tables = string.IsNullOrEmpty(param.QuickTableGuid)
                ? panel.GetChildrenOfType<QuickTableControls.QuickTable>().OfType<QuickTableControls.QuickTable>().ToList()
                : panel.GetChildrenOfType<QuickTableControls.QuickTable>().OfType<QuickTableControls.QuickTable>().Where(t => t.Guid == param.QuickTableGuid).ToList();
            if (tables.Count == 0)
                return ApiResponse.CreateErrorResponse("Quick table not found");

            var result = new List<object>();
            foreach (QuickTableControls.QuickTable table in tables)
                JsonHelper.tm(table, () => result.Add(table.ToTableData()));
            return ApiResponse.CreateSuccessResponce(result);
        }
    }
}
