using System.Collections.Generic;
using System.Linq;
using ClientApi.api.ResponseModel;
using Model;
using ScreenSettings;

namespace GetCommands2
{
    /// <summary>generalsettings/get/all: the settings the open settings window edits (name, caption, group, value).</summary>
    internal class GetAllItemsCommand : Command
    {
        public override string Description => "Allow get all settings of the open settings window";

        public override List<string> Aliases => new List<string>() { "all" };

        public override ApiResponse Execute(string request)
        {
            App.Binding.PropertiesForm screen = GeneralSettingsScreen.Find();
            if (screen == null)
                return ApiResponse.CreateErrorResponse("Settings window not found");
            return ApiResponse.CreateSuccessResponce(GeneralSettingsScreen.GetItems(screen).Select(GeneralSettingsScreen.ToValue).ToList());
        }
    }
}
