using System.Collections.Generic;
using System.Linq;
using App.Commands;
using App.PanelGroups;
using App.QuickTables;
using App.Shared;
using ClientApi.api.ResponseModel;
using ClientApi.executors.quicktables.model;
using ClientApi.Parameters;
using Core;
using Model;
using QuickTables2;

namespace App.QuickTables
{
    /// <summary>
    /// quicktables/columns: the columns of a quick table of a panel and, for each column that can
    /// be filtered, its filter types with their current values.
    /// </summary>
    internal class TableColumnsNode : Command
    {
        public override string Description => "Allow get columns of quick table of panel (Parameters: {\"GUID\":\"panel GUID\",\"quickTableGUID\":\"GUID\"(optional)})";

        public override List<string> Aliases => new List<string> { "columns" };

        public override ApiResponse Execute(string request)
        {
            var param = JsonHelper.Deserialize<QuickTableRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid))
                return ApiResponse.UseCorrectParameters;

            IIdentifiedItem panel = WindowFinder.FindPanel(param.PanelGuid, false);
            if (panel == null)
                return ApiResponse.PanelNotFound;

            QuickTableControls.QuickTable table = panel.GetChildrenOfType<QuickTableControls.QuickTable>().OfType<QuickTableControls.QuickTable>()
                .FirstOrDefault(t => string.IsNullOrEmpty(param.QuickTableGuid) || t.Guid == param.QuickTableGuid);
            if (table == null)
                return ApiResponse.CreateErrorResponse("Quick table not found");

            var result = new TableColumnData { PanelName = panel.Text, GUID = table.Guid };
            JsonHelper.tm(table, delegate
            {
                foreach (QuickTableControls.QuickTableColumn column in table.columns)
                    result.ColumnData.Add(column.ToColumnData());
                result.ColumnData.Add(QuickTableFilters.BuildFilterValues(table.columns));
            });
            return ApiResponse.CreateSuccessResponce(result);
        }
    }
}
