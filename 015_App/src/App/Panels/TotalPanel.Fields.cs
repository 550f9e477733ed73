using System;
using System.Windows.Forms;
using System.Drawing;
using com.TalnoNor.Trading.cache;
using AccountLookup;
using RssManagement;
using Screens;

namespace App.Panels
{
    partial class TotalPanel
    {
        private static bool closeOnDeactivate;
        private static TotalPanel instance;
    }
}
