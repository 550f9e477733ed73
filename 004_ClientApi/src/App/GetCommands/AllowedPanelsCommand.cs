/*
 * Answers the "allowed" command with the names from PanelRegistry.GetPanelsList as a success
 * response, ignoring the request text.
 */
namespace App.GetCommands
{
    #region Using directives
    using System.Collections.Generic;
    using System.Linq;
    using Model;
    using ClientApi.api.ResponseModel;
    using global::Actions;
    #endregion
    class AllowedPanelsCommand : Command
    {
        public override string Description { get { return "Allow to get allowed panels names for check"; } }
        public override List<string> Aliases
        {
            get
            {
                return new List<string>() { "allowed" };
            }
        }
        public override ApiResponse Execute(string request)
        {
            // Replace removes every "PANELS_" occurrence, not just a leading one, so "PANELS_MAIN"
            // becomes "MAIN".
            return ApiResponse.CreateSuccessResponce(PanelRegistry.GetPanelsList().Select(p => p.Replace("PANELS_", string.Empty)).ToList(),null);
        }
    }
}
