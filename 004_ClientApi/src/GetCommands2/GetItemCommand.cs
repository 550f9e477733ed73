using System.Collections.Generic;
using System.Linq;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Model;
using ScreenSettings;

namespace GetCommands2
{
    /// <summary>generalsettings/get/item: one setting of the open settings window by name (itemName).</summary>
    internal class GetItemCommand : Command
    {
        public override string Description => "Allow get a setting of the open settings window (Parameters: {\"itemName\":\"value\"})";

        public override List<string> Aliases => new List<string>() { "item" };

        public override ApiResponse Execute(string request)
        {
            Core.SettingRequest param = JsonHelper.Deserialize<Core.SettingRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.ItemName))
                return ApiResponse.UseCorrectParameters;
            App.Binding.PropertiesForm screen = GeneralSettingsScreen.Find();
            if (screen == null)
                return ApiResponse.CreateErrorResponse("Settings window not found");
            ChartStyles.PropertyItem item = GeneralSettingsScreen.GetItems(screen).FirstOrDefault(i => i.Name == param.ItemName);
            if (item == null)
                return ApiResponse.CreateErrorResponse("Setting " + param.ItemName + " not found");
            return ApiResponse.CreateSuccessResponce(GeneralSettingsScreen.ToValue(item));
        }
    }
}
