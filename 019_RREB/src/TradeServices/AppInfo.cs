using System;
using System.Reflection;
using Charting;
using com.TalnoNor.Trading.util;
using Microsoft.Win32;

namespace TradeServices
{
    /// <summary>
    /// The lines the start writes to the program's log about the program and the machine: the
    /// version, the .NET Framework, and the folders in use.
    /// </summary>
    public static class AppInfo
    {
        public static void VersionLogging()
        {
            Assembly entry = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            Utils.Log("Application started: " + entry.GetName().Name + " " + entry.GetName().Version + ", " + Environment.OSVersion + ", " + (Environment.Is64BitProcess ? "64" : "32") + "-bit");
        }

        /// <summary>
        /// The installed .NET Framework 4.x release (the registry's Release value; 393295 and up is
        /// 4.6), or the runtime that runs the program where there is no such key.
        /// </summary>
        public static void NetFramework46Logging()
        {
            try
            {
                object release = null;
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
                {
                    if (key != null)
                    {
                        release = key.GetValue("Release");
                    }
                }
                if (release is int)
                {
                    Utils.Log(".NET Framework 4 release " + release + ((int)release >= 393295 ? " (4.6 or later)" : " (before 4.6)"));
                }
                else
                {
                    Utils.Log("Runtime " + Environment.Version + (Type.GetType("Mono.Runtime") != null ? " (Mono)" : ""));
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e, "NetFramework46Logging");
            }
        }

        public static void LogPaths(TradeHistory.TradeApplication app)
        {
            Utils.Log("Program folder: " + AppConfig.ApplicationFolder);
            Utils.Log("Settings folder: " + AppConfig.AppDataAppFolder + (app != null ? " (" + app.ConfigFileName + ")" : ""));
            Utils.Log("Documents folder: " + AppConfig.DocumentsAppFolder);
        }
    }
}
