using System.Collections.Generic;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Model;

namespace Paths
{
    /// <summary>
    /// localization/get/key: the text of a localization key in the locale asked for (the current one when none is sent).
    /// </summary>
    internal class KeyNode : Command
    {
        public override string Description => "Allow get the text of a localization key (Parameters: {\"localizationKey\":\"value\", \"locale\":\"value\"})";

        public override List<string> Aliases => new List<string>() { "key" };

        public override ApiResponse Execute(string request)
        {
            Core.LocalizationRequest parameters = JsonHelper.Deserialize<Core.LocalizationRequest>(request);
            if (parameters == null || string.IsNullOrEmpty(parameters.LocalizationKey))
                return ApiResponse.UseCorrectParameters;
            string text = string.IsNullOrEmpty(parameters.Locale)
                ? Charting.Localization2.Translate(parameters.LocalizationKey)
                : Charting.Localization2.TranslateIn(parameters.LocalizationKey, parameters.Locale);
            return ApiResponse.CreateSuccessResponce(new SingleValue<string>(text));
        }
    }
}
