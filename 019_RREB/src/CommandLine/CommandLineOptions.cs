/*
 * Reads only the first command-line argument. "detection" sets DetectionRequested and falls
 * through to the file check. "autoconnect" and "collectmessages" set their switch and return at
 * once. Any other value, with each "<SPC>" turned into a space, becomes the startup workspace file
 * when that file exists, and clears it otherwise.
 */
using System.IO;

namespace CommandLine
{
    class CommandLineOptions
    {
        const string AutoConnectArg = "autoconnect";
        const string CollectMessagesArg = "collectmessages";
        const string DetectionArg = "detection";
        const string AutoTestArg = "autotest";

        public bool DetectionRequested;
        /// <summary>
        /// Stays null unless the first argument is "autoconnect"; it is never set to false here.
        /// </summary>
        public bool? AutoConnect;

        public void ParseArgs(string[] args)
        {
            if (args == null || args.Length == 0) return;
            string argValue = args[0];
            if (argValue == DetectionArg)
            {
                DetectionRequested = true;
            }
            if (argValue == AutoConnectArg)
            {
                AutoConnect = true;
                return;
            }
            else if (argValue == CollectMessagesArg)
            {
                App.Content2.CollectionSwitch.IsCollecting = true;
                return;
            }

            argValue = argValue.Replace("<SPC>", " ");

            if (File.Exists(argValue))
            {
                Charting.AppContext.StartupWorkspaceFile = argValue;
            }
            else
            {
                Charting.AppContext.StartupWorkspaceFile = null;
            }
        }
    }
}
