using Runtime.Script;

namespace TradeApi
{
    /// <summary>
    /// Alerts and messages of a script, sent through the program's script context.
    /// </summary>
    public sealed class Notification
    {
        private readonly CSharpScript script;

        internal Notification(CSharpScript script)
        {
            this.script = script;
        }

        /// <summary>
        /// Raises an alert with the text, as the program's alert function does.
        /// </summary>
        public void Alert(string text)
        {
            script.ScriptCache?.SendAlert(text);
        }

        /// <summary>
        /// Writes the text to the script's messages.
        /// </summary>
        public void Print(string text)
        {
            script.ScriptCache?.Indicator?.ReportMessage(text, false);
        }
    }
}
