using com.TalnoNor.Trading.message;

namespace App.Trading.Gateway
{
    /// <summary>
    /// A notice for the terminal's event log: its name, its text, and the rows (name, text) shown
    /// with it.
    /// </summary>
    internal class InformationalMessage : Message
    {
        public string Name;

        public string[][] Data;

        public string Text { get; private set; }

        public void SetMessage(string text)
        {
            this.Text = text;
        }
    }
}
