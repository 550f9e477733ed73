using System.Collections.Generic;
using App.QuickTables;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Core;
using Model;
using QuickTables2;

namespace App.Menus
{
    /// <summary>
    /// quicktree/set/clear: clears the filter of the given type (sets it to no value), on a column (columnKey) of a
    /// panel's quick table. True when the change was queued on the window's thread.
    /// </summary>
    internal class NotEmptyFilterNode : Command
    {
        public override string Description => "Allow clear a filter of a quick table column (Parameters: {\"GUID\":\"panel GUID\",\"quickTableGUID\":\"GUID\"(optional),\"columnKey\":\"key\",\"filterType\":\"type\"})";

        public override List<string> Aliases => new List<string> { "clear" };

        public override ApiResponse Execute(string request)
        {
            QuickTableRequest param = JsonHelper.Deserialize<QuickTableRequest>(request);
            ApiResponse error;
            IQuickTable table = QuickTableLookup.FindTable(param, out error);
            if (table == null)
                return error;
            if (string.IsNullOrEmpty(param.ColumnKey) || string.IsNullOrEmpty(param.FilterType))
                return ApiResponse.UseCorrectParameters;
            ITableColumn column = QuickTableLookup.FindColumn(table, param.ColumnKey);
            if (column == null)
                return ApiResponse.CreateErrorResponse("Column not found");
            if (!QuickTableFilters.TryApplyFilter(column, param.FilterType, string.Empty))
                return ApiResponse.CreateErrorResponse("The column has no filter " + param.FilterType);
            return ApiResponse.CreateSuccessResponce(new SingleValue<bool>(true));
        }
    }
}
