using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Model;

namespace SelectCommands
{
    /// <summary>
    /// generalsettings/select/item: opens the settings window on a group of settings (itemName, e.g. "property.Rss"), as
    /// a panel's settings link does.
    /// </summary>
    internal class SelectItemCommand : Command
    {
        public override string Description => "Allow open the settings window on a group (Parameters: {\"itemName\":\"group key\"})";

        public override List<string> Aliases => new List<string>() { "item" };

        public override ApiResponse Execute(string request)
        {
            Core.SettingRequest param = JsonHelper.Deserialize<Core.SettingRequest>(request);
            if (param == null || string.IsNullOrEmpty(param.ItemName))
                return ApiResponse.UseCorrectParameters;
            Form owner = App.PanelGroups.WindowFinder.GetForms(false).FirstOrDefault();
            if (owner == null)
                return ApiResponse.CreateErrorResponse("Main window not found");
            owner.BeginInvoke(new System.Action(() =>
            {
                App.Binding.PropertiesForm.lastGroupKey = param.ItemName;
                App.Binding.PropertiesForm.ShowSettings();
            }));
            return ApiResponse.CreateSuccessResponce(new SingleValue<bool>(true));
        }
    }
}
