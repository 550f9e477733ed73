using System.Collections.Generic;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Model;
using ScreenSettings;

namespace SetCommands2
{
    /// <summary>generalsettings/set/item: sets a setting of the open settings window (itemName) to the value, and applies it.</summary>
    internal class SetItemCommand : Command
    {
        public override string Description => "Allow set a setting of the open settings window (Parameters: {\"itemName\":\"value\", \"value\":\"value\"})";

        public override List<string> Aliases => new List<string>() { "item" };

        public override ApiResponse Execute(string request)
        {
            Core.SettingRequest param = JsonHelper.Deserialize<Core.SettingRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.ItemName) || param.Value == null)
                return ApiResponse.UseCorrectParameters;
            App.Binding.PropertiesForm screen = GeneralSettingsScreen.Find();
            if (screen == null)
                return ApiResponse.CreateErrorResponse("Settings window not found");
            string error = GeneralSettingsScreen.SetValue(screen, param.ItemName, param.Value);
            return error == null ? ApiResponse.CreateSuccessResponce(new SingleValue<bool>(true)) : ApiResponse.CreateErrorResponse(error);
        }
    }
}
