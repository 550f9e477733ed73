using System.Linq;
using com.TalnoNor.Trading;
using App.Messages2;
using TradeHistory;
using Xunit;

namespace Tests.Core018
{
    public class ReportListTests
    {
        private static void Property(DataCache2 cache, string name, string value)
        {
            cache.newMessage(cache, new PropertyMessage { name = name, value = value });
        }

        /// <summary>
        /// The reports the server allows arrive as properties (a key with the report's id, then its
        /// details); the reports panel's selector reads them from the connection's report cache
        /// with their parameters, the account pick first and a pick list's values in order; the
        /// trades report the filled-orders panel asks for is the technical one.
        /// </summary>
        [Fact]
        public void ServerReportPropertiesMakeTheReportListWithItsParameters()
        {
            DataCache2 cache = new DataCache2(new QuoteCache());
            Property(cache, "_REPORTKEY_Balance Report", "7");
            Property(cache, "_REPORTDETAILS_Balance Report", "[Date From=2],[Account=3(1:All,2:Mine)],[SmartLoadingMaxPeriodLenth=30]");
            Property(cache, "_TECHNICALREPORTKEY_Trades Report", "12");
            Property(cache, "_REPORTDETAILS_Unknown Report", "[Date From=2]");

            Assert.Equal(2, cache.ReportCache.GetAllowedReports().Count);
            AllowedReport balance = cache.ReportCache.GetAllowedReport("_REPORTKEY_Balance Report");
            Assert.Equal(7, balance.Id);
            Assert.Equal("Balance Report", balance.KeyForServer);
            Assert.Equal(30, balance.SmartLoadingMaxPeriodLenth);
            Assert.Equal(new[] { "Account", "Date From" }, balance.ReportParams.Select(p => p.Name));
            Assert.Equal(AllowedReportParamType.AccountLookup, balance.ReportParams[0].ParamType);
            Assert.Equal(new object[] { 1, 2 }, balance.ReportParams[0].ListValues.Select(v => v.value));
            Assert.Equal(AllowedReportParamType.DateBox, balance.ReportParams[1].ParamType);

            AllowedReport trades = cache.ReportCache.GetAllowedReport(12);
            Assert.Equal("_TECHNICALREPORTKEY_Trades Report", trades.Key);
            Assert.Equal("Trades Report", trades.KeyForServer);
        }

        /// <summary>
        /// A pick list that closes in its first value still lets the parameters after it be read.
        /// </summary>
        [Fact]
        public void PickListClosedInItsFirstValueKeepsTheParametersAfterIt()
        {
            DataCache2 cache = new DataCache2(new QuoteCache());
            Property(cache, "_REPORTKEY_Fees Report", "8");
            Property(cache, "_REPORTDETAILS_Fees Report", "[Account=3(1:All)],[Date From=2]");

            AllowedReport fees = cache.ReportCache.GetAllowedReport("_REPORTKEY_Fees Report");
            Assert.Equal(new[] { "Account", "Date From" }, fees.ReportParams.Select(p => p.Name));
            Assert.Equal(new object[] { 1 }, fees.ReportParams[0].ListValues.Select(v => v.value));
        }
    }
}
