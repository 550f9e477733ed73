namespace App.Scripting
{
    public partial class ScriptModule2
    {
        /// <summary>The most bars a test of the module shows on its chart (the application's setting when the module is opened; 0: not set).</summary>
        public int MaxVisibleBars { get; set; }

        /// <summary>The result of the module's last test run (its performance items), kept until the module's text changes.</summary>
        public object TradingResult { get; set; }

        /// <summary>Drops the result of the last test run: the text it was made from has changed.</summary>
        public void ResetTradingResult()
        {
            TradingResult = null;
        }
    }
}
