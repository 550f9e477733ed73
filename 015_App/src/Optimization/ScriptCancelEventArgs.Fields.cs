using ScriptInstance = Indicators.ScriptIndicator;
namespace Optimization
{
    internal partial class ScriptCancelEventArgs
    {
        /// <summary>The parsed script the event is about (Script).</summary>
        private ScriptInstance script;
    }
}
