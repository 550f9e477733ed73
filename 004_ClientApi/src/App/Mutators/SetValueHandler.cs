using System.Collections.Generic;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Model;

namespace App.Mutators
{
    /// <summary>
    /// localization/set/key: sets the text of a localization key in a locale (the current one when none is sent).
    /// </summary>
    internal class SetValueHandler : Command
    {
        public override string Description => "Allow set the text of a localization key (Parameters: {\"localizationKey\":\"value\", \"value\":\"text\", \"locale\":\"value\"})";

        public override List<string> Aliases => new List<string>() { "key" };

        public override ApiResponse Execute(string request)
        {
            Core.LocalizationRequest parameters = JsonHelper.Deserialize<Core.LocalizationRequest>(request);
            if (parameters == null || string.IsNullOrEmpty(parameters.LocalizationKey) || parameters.Value == null)
                return ApiResponse.UseCorrectParameters;
            string locale = string.IsNullOrEmpty(parameters.Locale) ? global::Charting.Localization2.CurrentLocale : parameters.Locale;
            global::Charting.Localization2.SetTranslation(locale, parameters.LocalizationKey, parameters.Value);
            return ApiResponse.CreateSuccessResponce(new SingleValue<string>(global::Charting.Localization2.TranslateIn(parameters.LocalizationKey, locale)));
        }
    }
}
