using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using AccountPerformance;
using OrderEntry2;
using Runtime.Shared;
using ApplicationHost = Charting.UserSession;

namespace ProjectWizard
{
    partial class ScriptConsoleVersionForm
    {
        private static ScriptConsoleVersionForm instance;
        /// <summary>The parent folder of the last export (kept in the settings as ScriptConsoleVersion.lastPath).</summary>
        internal static string lastPath;
        private IAccountPerformItems strategy;
        private global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton cancelButton;
        private global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton okButton;
        private global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox fileNameTextBox;
        private global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton browseButton;
        private global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel outputPathLabel;

        private string lastOutputFolder
        {
            get { return lastPath; }
            set { lastPath = value; }
        }
    }
}
