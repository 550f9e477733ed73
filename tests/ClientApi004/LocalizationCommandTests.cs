using System.Collections.Generic;
using Xunit;
using ApiResponse = ClientApi.api.ResponseModel.ApiResponse;
using Command = Model.Command;

namespace Tests.ClientApi004
{
    public class LocalizationCommandTests
    {
        /// <summary>
        /// The localization branch of the command tree: localization/set/key gives a key a text in one
        /// locale, which localization/get/key then answers for that locale while another locale keeps
        /// its own; localization/get/locale answers the current locale with the ones a user may choose,
        /// and localization/set/locale refuses a locale that is not among them.
        /// </summary>
        [Fact]
        public void KeysTakeTheirTextPerLocale()
        {
            var tree = new List<Command> { new Model.RootCommand() };

            ApiResponse set = Command.Execute(tree, "localization/set/key({\"localizationKey\":\"panel.sample.title\",\"value\":\"Kurse\",\"locale\":\"de\"})");
            Assert.True(set.Success, set.Message);

            ApiResponse german = Command.Execute(tree, "localization/get/key({\"localizationKey\":\"panel.sample.title\",\"locale\":\"de\"})");
            Assert.True(german.Success, german.Message);
            Assert.Equal("Kurse", ((ClientApi.api.ResponseModel.SingleValue<string>)german.Data).Value);
            ApiResponse english = Command.Execute(tree, "localization/get/key({\"localizationKey\":\"panel.sample.title\",\"locale\":\"en\"})");
            Assert.NotEqual("Kurse", ((ClientApi.api.ResponseModel.SingleValue<string>)english.Data).Value);

            ApiResponse locale = Command.Execute(tree, "localization/get/locale");
            Assert.True(locale.Success, locale.Message);
            Assert.Contains("de", locale.Message.Split(','));
            Assert.Equal(global::Charting.Localization2.CurrentLocale, ((ClientApi.api.ResponseModel.SingleValue<string>)locale.Data).Value);

            ApiResponse unknown = Command.Execute(tree, "localization/set/locale({\"locale\":\"xx\"})");
            Assert.False(unknown.Success);
        }
    }
}
