using System.Collections.Generic;
using System.Linq;
using App.Commands;
using App.PanelGroups;
using App.QuickTables;
using App.Shared;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Core;
using Model;
using QuickTables2;

namespace App.Actions
{
    /// <summary>
    /// quicktables/action/filter: filters a column of a quick table of a panel by one of its filter
    /// types (as quicktables/columns lists them) and a value; with all the filters are reset.
    /// </summary>
    internal class ActionItemNode : Command
    {
        public override string Description => "Allow filter quick table of panel (Parameters: {\"GUID\":\"panel GUID\",\"quickTableGUID\":\"GUID\"(optional),\"columnKey\":\"key\",\"filterType\":\"type\",\"value\":\"value\"} or {\"GUID\":\"panel GUID\",\"all\":true} to reset)";

        public override List<string> Aliases => new List<string> { "filter" };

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

            if (param.All == true)
            {
                QuickTableFilters.ClickResetToDefault(table);
                return ApiResponse.CreateSuccessResponce(null, null);
            }

            if (string.IsNullOrEmpty(param.ColumnKey) || string.IsNullOrEmpty(param.FilterType))
                return ApiResponse.UseCorrectParameters;
            QuickTableControls.QuickTableColumn column = table.columns.FirstOrDefault(c => c.Key == param.ColumnKey);
            if (column == null)
                return ApiResponse.CreateErrorResponse("Column not found");
            if (!QuickTableFilters.TryApplyFilter(column, param.FilterType, param.Value))
                return ApiResponse.CreateErrorResponse("Filter type " + param.FilterType + " isn't offered by the column");
            return ApiResponse.CreateSuccessResponce(null, null);
        }
    }
}
