using System.Runtime.CompilerServices;

// The tests run indicators over made-up bars through the internal harness of UnitTest/
// (TestIndicator, TestHistoryBar, TestHistoryBbo, HistoryTrade).
[assembly: InternalsVisibleTo("Tests")]
