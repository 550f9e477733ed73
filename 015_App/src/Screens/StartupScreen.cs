using System;
using com.TalnoNor.Trading.util;

namespace Screens
{
    /// <summary>
    /// The progress of the main window's session start (MainForm.StartSession): its stage and last
    /// message, each step written to the program's log.
    /// </summary>
    public class StartupScreen
    {
        private readonly MainForm owner;

        public StartupScreen(MainForm owner)
        {
            this.owner = owner;
        }

        public string Stage { get; private set; }

        public string Message { get; private set; }

        public void SetStage(string stage)
        {
            Stage = stage;
            Utils.Log("Startup: " + stage);
        }

        public void SetMessage(string message)
        {
            Message = message;
            Utils.Log("Startup: " + message);
        }

        public void OnStarting(bool restart)
        {
            SetStage(restart ? "session restarting" : "session starting");
        }

        public void OnDataLoaded()
        {
            SetStage("data loaded");
        }

        public void OnReady()
        {
            SetStage("ready");
        }

        public void OnError(Exception ex)
        {
            Utils.LogException(ex, "Startup: " + Stage);
        }

        public void OnFinished(bool restart)
        {
            SetStage(restart ? "session restarted" : "session started");
        }
    }
}
