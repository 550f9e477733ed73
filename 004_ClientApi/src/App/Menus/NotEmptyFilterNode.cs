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
    internal class NotEmptyFilterNode : ExactFilterNode
    {
        public override string Description => "Allow clear a filter of a quick table column (Parameters: {\"GUID\":\"panel GUID\",\"quickTableGUID\":\"GUID\"(optional),\"columnKey\":\"key\",\"filterType\":\"type\"})";

        public override List<string> Aliases => new List<string> { "clear" };

        protected override string FilterValue(QuickTableRequest param) => string.Empty;
    }
}
