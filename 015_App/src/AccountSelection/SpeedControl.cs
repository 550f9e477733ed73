using System.Windows.Forms;

namespace AccountSelection
{
    /// <summary>
    /// The back tester's speed selector: a slider from 1 (slowest) to 10 (no delay), whose Value the back
    /// tester turns into its replay delay (BuilderBackTesterPanel.SetBacktestingSpeed).
    /// </summary>
    public class SpeedControl : TrackBar
    {
        public SpeedControl()
        {
            Minimum = 1;
            Maximum = 10;
        }
    }
}
