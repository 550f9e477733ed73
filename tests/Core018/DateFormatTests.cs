using System.Globalization;
using Charting;
using com.TalnoNor.Trading.util;
using Localization;
using Xunit;

namespace Tests.Core018
{
    public class DateFormatTests
    {
        /// <summary>
        /// The date and time formats the date selectors and tables use are those of the language
        /// the user chose, and change with it.
        /// </summary>
        [Fact]
        public void DateFormatsFollowTheChosenLanguage()
        {
            string before = Localization2.CurrentLocale;
            try
            {
                Localizer.SetLanguage("de");
                Assert.Equal("dd.MM.yyyy", Utils.GetDateTimeFormat(PropertyKindB.ONLY_DATE));

                Localizer.SetLanguage("en");
                DateTimeFormatInfo english = CultureInfo.GetCultureInfo("en").DateTimeFormat;
                Assert.Equal(english.ShortDatePattern + " " + english.LongTimePattern, Utils.GetDateTimeFormat(PropertyKindB.DATE_TIME_LONG));
            }
            finally
            {
                Localizer.SetLanguage(before ?? "en");
            }
        }
    }
}
