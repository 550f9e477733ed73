using System.Collections.Generic;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Core;
using Model;

namespace Retrieval
{
    /// <summary>marketdepth/get/list: the bid and ask levels of a market depth panel's instrument, best first.</summary>
    internal class GetListCommand : Command
    {
        public override string Description => "Allow get the levels of a market depth panel (Parameters: {\"GUID\":\"value\"})";

        public override List<string> Aliases => new List<string>() { "list" };

        public override ApiResponse Execute(string request)
        {
            DepthRequest param = JsonHelper.Deserialize<DepthRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid))
                return ApiResponse.UseCorrectParameters;
            if (!(App.PanelGroups.WindowFinder.FindPanel(param.PanelGuid, false) is App.Panels.ApplicationPanelBase panel))
                return ApiResponse.PanelNotFound;
            DepthBook book = DepthBook.Read(panel);
            if (book == null)
                return ApiResponse.CreateErrorResponse("Market depth not found");
            return ApiResponse.CreateSuccessResponce(book);
        }
    }
}
