using System;
using System.IO;
using System.Windows.Forms;
using Charting;

namespace TradeCore
{
    /// <summary>
    /// The start's steps on the machine it runs on: what must be in place before the vendor
    /// plug-ins load, and the folders the program keeps its settings and documents in.
    /// </summary>
    public static class AppEnvironment
    {
        /// <summary>
        /// UiHelper's static constructor hands the UI layer's hooks to the lower layers, among
        /// them the check that VendorServices.LoadVendors asks of each plug-in assembly. The
        /// branding profile (config.xml) names the product folder; without it the defaults hold.
        /// </summary>
        public static void Prepare()
        {
            ControlLayout.UiHelper.Noop();
            TradeHistory.TradeApplication.LoadProfile();
        }

        /// <summary>
        /// The settings folder (program.ini, proxy.ini, layouts) and the documents folder must
        /// exist or be made; the program cannot run without a place for its settings.
        /// </summary>
        public static bool CheckEnvironment()
        {
            AppConfig.EnsureDirectory(AppConfig.AppDataAppFolder);
            AppConfig.EnsureDirectory(AppConfig.DocumentsAppFolder);
            if (Directory.Exists(AppConfig.AppDataAppFolder))
            {
                return true;
            }
            MessageBox.Show("The folder for the program's settings cannot be created: " + AppConfig.AppDataAppFolder, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        /// <summary>
        /// Nothing of an earlier run's command line is kept beyond the settings file, so there is
        /// nothing here that could stop the start.
        /// </summary>
        public static bool CheckSavedApplicationArguments()
        {
            return true;
        }
    }
}
