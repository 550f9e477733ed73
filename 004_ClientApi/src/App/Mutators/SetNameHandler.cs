using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ClientApi.api.ResponseModel;
using ClientApi.Parameters;
using Model;

namespace App.Mutators
{
    /// <summary>
    /// localization/set/locale: switches the program's texts to the locale (one the user may choose), on the thread of
    /// the program's windows.
    /// </summary>
    internal class SetNameHandler : Command
    {
        public override string Description => "Allow set the current locale (Parameters: {\"locale\":\"value\"})";

        public override List<string> Aliases => new List<string>() { "locale" };

        public override ApiResponse Execute(string request)
        {
            Core.LocalizationRequest parameters = JsonHelper.Deserialize<Core.LocalizationRequest>(request);
            if (parameters == null || string.IsNullOrEmpty(parameters.Locale))
                return ApiResponse.UseCorrectParameters;
            string[] locales = global::Charting.Localization2.GetVisibleLocales() ?? new string[0];
            if (!locales.Contains(parameters.Locale))
                return ApiResponse.CreateErrorResponse("Unknown locale " + parameters.Locale);
            Form owner = Application.OpenForms.Cast<Form>().FirstOrDefault();
            if (owner != null)
                JsonHelper.tm(owner, () => global::Localization.Localizer.SetLanguage(parameters.Locale));
            else
                global::Localization.Localizer.SetLanguage(parameters.Locale);
            return ApiResponse.CreateSuccessResponce(new SingleValue<string>(global::Charting.Localization2.CurrentLocale));
        }
    }
}
