using System.Collections.Generic;
using System.Linq;
using App.QuickTables;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Core;
using Model;
using QuickTables2;

namespace App.Accessors2
{
    /// <summary>
    /// quicktree/get/value: the filter types and current values of the filterable columns of a panel's quick table
    /// (only the column with columnKey when sent), by column key.
    /// </summary>
    internal class GetValueNode : Command
    {
        public override string Description => "Allow get the filters of a quick table's columns (Parameters: {\"GUID\":\"panel GUID\",\"quickTableGUID\":\"GUID\"(optional),\"columnKey\":\"key\"(optional)})";

        public override List<string> Aliases => new List<string> { "value" };

        public override ApiResponse Execute(string request)
        {
            QuickTableRequest param = JsonHelper.Deserialize<QuickTableRequest>(request);
            ApiResponse error;
            QuickTableControls.QuickTable table = QuickTableLookup.FindTable(param, out error);
            if (table == null)
                return error;
            Dictionary<string, Dictionary<string, object>> filters = null;
            JsonHelper.tm(table, delegate
            {
                List<QuickTableControls.QuickTableColumn> columns = table.columns.Cast<QuickTableControls.QuickTableColumn>()
                    .Where(c => string.IsNullOrEmpty(param.ColumnKey) || c.Key == param.ColumnKey).ToList();
                filters = QuickTableFilters.BuildFilterValues(columns);
            });
            return ApiResponse.CreateSuccessResponce(filters);
        }
    }
}
