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
    /// quicktree/set/filter: sets the filter of the given type (one of the types quicktree/get/value lists for the column) to the value, on a column (columnKey) of a
    /// panel's quick table. True when the change was queued on the window's thread.
    /// </summary>
    internal class ExactFilterNode : Command
    {
        public override string Description => "Allow set a filter of a quick table column (Parameters: {\"GUID\":\"panel GUID\",\"quickTableGUID\":\"GUID\"(optional),\"columnKey\":\"key\",\"filterType\":\"type\",\"value\":\"value\"})";

        public override List<string> Aliases => new List<string> { "filter" };

        public override ApiResponse Execute(string request)
        {
            QuickTableRequest param = JsonHelper.Deserialize<QuickTableRequest>(request);
            ApiResponse error;
            QuickTableControls.QuickTable table = QuickTableLookup.FindTable(param, out error);
            if (table == null)
                return error;
            if (string.IsNullOrEmpty(param.ColumnKey) || string.IsNullOrEmpty(param.FilterType))
                return ApiResponse.UseCorrectParameters;
            QuickTableControls.QuickTableColumn column = QuickTableLookup.FindColumn(table, param.ColumnKey);
            if (column == null)
                return ApiResponse.CreateErrorResponse("Column not found");
            if (!QuickTableFilters.TryApplyFilter(column, param.FilterType, FilterValue(param)))
                return ApiResponse.CreateErrorResponse("The column has no filter " + param.FilterType);
            return ApiResponse.CreateSuccessResponce(new SingleValue<bool>(true));
        }

        /// <summary>The value the filter is set to (the request's value).</summary>
        protected virtual string FilterValue(QuickTableRequest param) => param.Value ?? string.Empty;
    }
}
