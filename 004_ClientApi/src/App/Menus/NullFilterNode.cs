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
    /// quicktree/set/reset: resets every filter of a panel's quick table (its menu's "reset to default").
    /// </summary>
    internal class NullFilterNode : Command
    {
        public override string Description => "Allow reset the filters of a quick table (Parameters: {\"GUID\":\"panel GUID\",\"quickTableGUID\":\"GUID\"(optional)})";

        public override List<string> Aliases => new List<string> { "reset" };

        public override ApiResponse Execute(string request)
        {
            QuickTableRequest param = JsonHelper.Deserialize<QuickTableRequest>(request);
            ApiResponse error;
            QuickTableControls.QuickTable table = QuickTableLookup.FindTable(param, out error);
            if (table == null)
                return error;
            QuickTableFilters.ClickResetToDefault(table);
            return ApiResponse.CreateSuccessResponce(new SingleValue<bool>(true));
        }
    }
}
