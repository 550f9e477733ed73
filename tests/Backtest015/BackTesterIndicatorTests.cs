using Builder;
using Optimization;
using Tests.Connect006;
using TradeHistory;
using Xunit;

namespace Tests.Backtest015
{
    /// <summary>
    /// An indicator script under the back tester: the process it tests is the script's indicator,
    /// with the lines and window its script declares.
    /// </summary>
    public class BackTesterIndicatorTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public BackTesterIndicatorTests(StandInServer server)
        {
            this.server = server;
        }

        [Fact]
        public void IndicatorUnderTestHasTheLinesOfItsScript()
        {
            string indicatorFile = BackTesterTests.CompileStrategy("TwoLines", IndicatorSource);
            Tests.Core018.PositionTests.Connect(server.Address);
            bool silent = com.TalnoNor.Trading.util.Utils.IsSilentMode;
            com.TalnoNor.Trading.util.Utils.IsSilentMode = true;
            try
            {
                if (BuilderManager.Instance == null)
                    BuilderManager.Startup();
                var module = new App.Scripting.CSharpModule(BuilderManager.Instance.Solution);
                Assert.True(module.Load(indicatorFile));

                var indicator = Assert.IsAssignableFrom<Indicators.ScriptIndicator>(BuilderManager.Instance.Tester.CreateProcess(module, true));
                Assert.Equal(2, indicator.LinesCount);
                Assert.Equal("Fast", indicator.LineNames[0]);
                Assert.Equal("Slow", indicator.LineNames[1]);
                Assert.True(indicator.SeparateWindow);
            }
            finally
            {
                com.TalnoNor.Trading.util.Utils.IsSilentMode = silent;
                TradeApplication.Instance.Connections.DisconnectAll();
            }
        }

        private const string IndicatorSource = @"
using System.Drawing;
using Runtime.Script;
using TradeApi.Indicators;

public class TwoLines : IndicatorBuilder
{
    public TwoLines()
    {
        Credentials.ProjectName = ""Two lines"";
        Lines.Set(""Fast"");
        Lines.Set(""Slow"");
        SeparateWindow = true;
    }

    public override void Init()
    {
    }

    public override void Update(TickStatus args)
    {
    }
}
";
    }
}
