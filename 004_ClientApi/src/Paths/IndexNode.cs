using System.Collections.Generic;
using System.Linq;
using ClientApi.api.ResponseModel;
using Model;

namespace Paths
{
    /// <summary>
    /// localization/get/locale: the current locale, with the locales the user may choose (in the message).
    /// </summary>
    internal class IndexNode : Command
    {
        public override string Description => "Allow get the current locale (the locales a user may choose are in the message)";

        public override List<string> Aliases => new List<string>() { "locale" };

        public override ApiResponse Execute(string request)
        {
            string[] locales = Charting.Localization2.GetVisibleLocales() ?? new string[0];
            return ApiResponse.CreateSuccessResponce(new SingleValue<string>(global::Charting.Localization2.CurrentLocale), string.Join(",", locales.ToArray()));
        }
    }
}
