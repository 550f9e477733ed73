using System;
using System.Collections.Generic;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Core;
using Model;

namespace Retrieval
{
    /// <summary>
    /// marketdepth/get/item: one level of a market depth panel's book: the side (itemName "bid" or "ask") and the place
    /// from the best price (itemIndex, 0 = best).
    /// </summary>
    internal class GetItemCommand2 : Command
    {
        public override string Description => "Allow get one level of a market depth panel (Parameters: {\"GUID\":\"value\", \"itemName\":\"bid|ask\", \"itemIndex\":0})";

        public override List<string> Aliases => new List<string>() { "item" };

        public override ApiResponse Execute(string request)
        {
            DepthRequest param = JsonHelper.Deserialize<DepthRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.PanelGuid) || string.IsNullOrEmpty(param.ItemName) || !param.ItemIndex.HasValue)
                return ApiResponse.UseCorrectParameters;
            bool bid = string.Equals(param.ItemName, "bid", StringComparison.OrdinalIgnoreCase);
            if (!bid && !string.Equals(param.ItemName, "ask", StringComparison.OrdinalIgnoreCase))
                return ApiResponse.UseCorrectParameters;
            if (!(App.PanelGroups.WindowFinder.FindPanel(param.PanelGuid, false) is App.Panels.ApplicationPanelBase panel))
                return ApiResponse.PanelNotFound;
            DepthBook book = DepthBook.Read(panel);
            if (book == null)
                return ApiResponse.CreateErrorResponse("Market depth not found");
            List<DepthLevel> side = bid ? book.Bids : book.Asks;
            if (param.ItemIndex.Value < 0 || param.ItemIndex.Value >= side.Count)
                return ApiResponse.CreateErrorResponse("Level not found");
            return ApiResponse.CreateSuccessResponce(side[param.ItemIndex.Value]);
        }
    }
}
