using Model;
using ClientApi.Parameters;
using System.Collections.Generic;
using ClientApi.api.ResponseModel;

namespace Actions
{
    class CheckPanelsCommand : Command
    {
        public override string Description => @"Allow to check opening, closing and leak memory panels) (Parameters: {""panelNames"":value (panelName1,panelName2...)}""";

        public override List<string> Aliases => new List<string> { "checkpanels" };

        public override ApiResponse Execute(string request)
        {
            // A missing or unparsable body, or an empty panel list, falls back to checking every
            // registered panel.
            var requestParameters = JsonHelper.Deserialize<Core.PanelRequest>(request);
            if (requestParameters == null || string.IsNullOrEmpty(requestParameters.PanelNames))
            {
                var avaliablePanels = PanelRegistry.GetPanelsList();
                if (avaliablePanels.Count > 0)
                {
                    return ApiResponse.CreateSuccessResponce(PanelRegistry.xx(avaliablePanels), null);
                }
                else
                {
                    // An empty registry gives an error rather than a success with nothing in it.
                    return ApiResponse.CreateErrorResponse("Nothing to check");
                }

            }
            else
            {
                // Names are split on commas with no trimming, so "a, b" looks up " b" with its
                // leading space.
                var inputPanels = requestParameters.PanelNames.Split(',');
                var avaliablePanels = PanelRegistry.GetPanelsList();
                var panelChecklist = new List<string>();
                var unCorrectPanels = string.Empty;
                foreach (var panel in inputPanels)
                {
                    // The "PANELS_" prefixed form is tried first, so "X" matches "PANELS_X" before
                    // a bare "X" is considered.
                    if (avaliablePanels.Contains("PANELS_" + panel))
                    {
                        panelChecklist.Add("PANELS_" + panel);
                    }
                    else if (avaliablePanels.Contains(panel))
                    {
                        panelChecklist.Add(panel);
                    }
                    else
                    {
                        // Unknown names pile up into one message, each ending in ", ", which is
                        // sent alongside any success.
                        unCorrectPanels += panel + " isn't allowed or incorrect panel's name, ";
                    }

                }

                if (panelChecklist.Count > 0)
                {
                    // A partly valid list still succeeds; only the panels that matched get
                    // checked.
                    return ApiResponse.CreateSuccessResponce(PanelRegistry.xx(panelChecklist), unCorrectPanels);
                }
                else
                {
                    // When nothing matched, the error message is the accumulated list of rejected
                    // names.
                    return ApiResponse.CreateErrorResponse(unCorrectPanels);
                }
            }

        }
    }

}
