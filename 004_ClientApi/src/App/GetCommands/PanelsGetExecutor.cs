/*
 * Builds the "panels" command tree and answers "panels get all". PanelsGroup nests GetPanelsGroup
 * and ActionGroup, and GetPanelsGroup holds the all, allowed and visibility commands, with Aliases
 * naming each level. AllPanelsCommand reads an optional visibility filter from the JSON request.
 * It collects the forms and windows that WindowFinder returns, converts each to an ApiControl and
 * sends them together in one success response.
 */
namespace App.GetCommands
{
    #region Using directives
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Forms;
    using Model;
    using ClientApi.api;
    using ClientApi.api.ResponseModel;
    using ClientApi.Parameters;
    using App.PanelGroups;
    using App.Commands;
    using Core;
    #endregion
    class AllPanelsCommand : Command
    {
        public override List<string> Aliases
        {
            get
            {
                return new List<string>() { "all" };
            }
        }
        public override string Description { get { return "Allow to get panels/panel (Parameters: {\"onlyVisible\":value}   onlyVisible=true - optional"; } }
        public override ApiResponse Execute(string request)
        {
            // When m is null or carries no OnlyVisible value, both lookups below fall back to
            // true, so only visible panels are listed by default.
            PanelsRequest m = JsonHelper.Deserialize<PanelsRequest>(request);

            // Forms that CreateApiControl cannot describe come back null and are dropped rather than
            // sent as empty entries.
            List<ApiControl> f1 = WindowFinder.GetForms(m?.OnlyVisible ?? true).Select(x => ControlHelpers.CreateApiControl(x)).Where(y => y != null)
                    .ToList();
            List<ApiControl> f2 = WindowFinder.GetWindows(m?.OnlyVisible ?? true).Select(x => ControlHelpers.CreateApiControl(x)).Where(y => y != null)
           .ToList();
            // Forms come first, then windows; because the list is always new, a request with no
            // matches yields an empty list rather than null.
            List<ApiControl> retVal = new List<ApiControl>();
            retVal.AddRange(f1);
            retVal.AddRange(f2);

            return ApiResponse.CreateSuccessResponce(retVal, null);
        }
    }
}
namespace App.PanelGroups
{
    #region Using directives
    using Model;
    using App.GetCommands;
    using global::Actions;
    using System.Collections.Generic;
    #endregion
    class PanelsGroup : Command
    {
        /// <summary>
        /// The subcommand instances are created once per group object and handed out unchanged on
        /// every SubCommands read.
        /// </summary>
        private readonly List<Command> subCommands = new List<Command>()
        {
             new GetPanelsGroup(), new ActionGroup()
        };

        public override List<Command> SubCommands { get { return subCommands; } }
        public override List<string> Aliases { get { return new List<string>() { "panels" }; } }
    }
}
namespace App.GetCommands
{
    #region Using directives
    using Model;
    using System.Collections.Generic;
    #endregion
    class GetPanelsGroup : Command
    {
        /// <summary>
        /// One instance of each get command lives as long as this group and is returned on every
        /// SubCommands read.
        /// </summary>
        private readonly List<Command> subCommands = new List<Command>() { new AllPanelsCommand(), new AllowedPanelsCommand(), new GetPanelVisibilityCommand() };

        public override List<Command> SubCommands { get { return subCommands; } }
        public override List<string> Aliases { get { return new List<string>() { "get" }; } }
    }
}
