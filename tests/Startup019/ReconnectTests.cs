using Xunit;

namespace Tests.Startup019
{
    /// <summary>
    /// The running program after a loss of its trading server: the main window's half-second
    /// tick asks the reconnect manager, which logs in again once a server listens again.
    /// </summary>
    public class ReconnectTests
    {
        /// <summary>
        /// Logged in with "autoconnect"; the stand-in is killed and another started on the same
        /// port. The program sees the loss (a failed read or the next ping), logs in again with the
        /// saved connection and writes "Connection resumed" to its log. Whether the new server is
        /// up before or after the loss shows, the manager retries until it is.
        /// </summary>
        [Fact]
        public void ProgramLogsInAgainWhenTheServerIsBack()
        {
            Tests.Connect006.StandInServer lost = new Tests.Connect006.StandInServer();
            Tests.Connect006.StandInServer back = null;
            try
            {
                using (ProgramRun run = ProgramRun.StartConnected(lost.Address, "autoconnect"))
                {
                    Assert.True(run.WaitForLog("Startup: ready", 240) != null, "no login; output:\n" + run.Output);

                    lost.Dispose();
                    back = new Tests.Connect006.StandInServer(lost.Port);

                    string log = run.WaitForLog("Connection resumed", 180);
                    Assert.True(log != null, "no \"Connection resumed\" in the program's log; output:\n" + run.Output);
                    Assert.Contains("connction lost", log);
                }
            }
            finally
            {
                lost.Dispose();
                back?.Dispose();
            }
        }
    }
}
