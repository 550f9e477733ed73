using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using dh;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System.Text;
using CommonLib.ExternalLinks;
using Newtonsoft.Json;
using System.IO;
using System.Threading.Tasks;
using com.TalnoNor.Trading.util;
using Controls2;
using Instruments2;
using Resources;
using UiHelpers;

namespace App.Panels
{
    partial class BrowserPanel
    {
        private bool isDetachedChanged;

        /// <summary>The dark theme is active: the page's dark variant is shown.</summary>
        private bool _isDarkTheme
        {
            get { return AppContext2.Instance.GetTheme() == com.TalnoNor.Trading.ThemeCode.Dark; }
        }
    }
}
