using com.TalnoNor.Trading.controls.AdvancedStyle;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using AppPaths;
using Language = Localization.Localizer;
using Theming;
using Forms2;
using SeparatorScreen = AdvancedControls.AdvancedScrollablePanel;

namespace App.ConnectionSetup
{
    /// <summary>
    /// Copyright rights about application information.
    /// </summary>
    public partial class CopyRightsForm : AdvancedForm
    {
        /// <summary>
        /// Used for the left, right and bottom padding; the top padding is fixed at 26.
        /// </summary>
        private const int formPadding = 5;
        private IContainer components;
        /// <summary>
        /// Also bounds the label: its maximum size is 301 x 540 (width minus 10, height times 3),
        /// so long text wraps at 301 pixels and the panel scrolls.
        /// </summary>
        private readonly int formWidth = 311;
        private readonly int formHeight = 180;

        private AdvancedLabel textArea;

        public CopyRightsForm()
        {            
            InitializeComponent();
            // Entries are separated by a blank line ("\n\n"). Setting the text resizes the
            // auto-size label, which triggers OnTextAreaSizeChanged.
            textArea.Text =
                @"Libraries .Net Framwork, .Net Core and additional libraries: Copyright (c) Microsoft Corporation" + "\n" + "\n" +
                "Libraries for EvoCode editor: Copyright (c) AlphaSierraPapa for the SharpDevelop Team, License: GNU LGPL" + "\n" + "\n" +
                @"Libraries for EvoCode Dictionary: Copyright (c) 2009, Pat Example, Copyright (c) 2013, Sam Placeholder" + "\n" + "\n" +
                @"Highlight: Copyright (c) 2004 Kim Sample" + "\n" + "\n" +
                @"HTML Renderer: Copyright (c) 2008" + "\n" + "\n" +
                @"Newtonsoft.Json: Copyright (с) Lee Demo 2008" + "\n" + "\n" +
                @"DotNetZip: Copyright (c) 2006 - 2011 Robin Test" + "\n" + "\n" +
                @"DotNetZip: Copyright (c) 2006, 2007, 2008, 2009 Robin Test and Microsoft Corporation" + "\n" + "\n" +
                @"Math.NET Numerics: Copyright (c) Math.NET Project" + "\n" + "\n" +
                @"Mono.Cecil: Copyright (c) 2008-2011 Casey Mock" + "\n" + "\n" +
                @"SVG: Copyright (c) Microsoft 2006" + "\n" + "\n" +
                @"SQLite: Copyright (c) Public Domain" + "\n" + "\n" +
                @"WebView2.DevTools.Dom: Copyright (c) 2017 Drew Fictive" + "\n" + "\n" +
                @"WebView2.DevTools.Dom: Copyright (c) 2021 Jordan Stub";

            // The extra notice is added only when the lookup of this key for English returns
            // exactly the string "true". It is appended after another blank line.
            if (global::Charting.Localization2.TranslateIn("dalvador.copyright", "en") == "true")
            {
                textArea.Text += "\n" + "\n" + "T.C. TÜRK PATENT ve MARKA KURUMU: Copyright (c) 2020, dalvaDor Teknoloji Yazılım Geliştirme A.Ş., 2020 87983 Marka Tescil Belgesiyle korunmaktadır.";
            }

            // Runs after the text is set, so the theme is applied to the finished content.
            ThemeChanged();
        }

        private void OnTextAreaSizeChanged(object sender, EventArgs e)
        {
            // Resets the scroll position so the list opens at its first entry after the text
            // grows.
            separatorScreen.VerticalScroll.Value = 0;
        }

        private void OnHowToTradeLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Only left-button clicks open the help address; other buttons leave the form
                // unchanged.
                if (e.Button != MouseButtons.Left)
                {
                    return;
                }

                Process.Start(new ProcessStartInfo(global::Charting.ActiveTradeManager.GetNetHelpUrl()));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clean used resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Releases the container only on an explicit dispose, not on a finalizer pass where
            // disposing is false.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the window's controls.
        /// </summary>
        private void InitializeComponent()
        {
            Size = new Size(formWidth, formHeight);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            SetPadding(new Padding(formPadding, 26, formPadding, formPadding));
            Name = "CopyRightsScreen";
            Text = global::Charting.Localization2.Translate("screen.about.copyrightLinkLabel");

            SuspendLayout();

            separatorScreen = new SeparatorScreen();
            separatorScreen.Dock = DockStyle.Fill;
            separatorScreen.AutoScroll = true;
            separatorScreen.SetBackColor(ThemeManager.GetInstance().ActiveTheme.Colors.ContentBackGroundColor);

            textArea = new AdvancedLabel();
            textArea.Name = "copyRightsTextBox";
            textArea.AutoSize = true;
            textArea.MaximumSize = new Size(new Point(formWidth - 10, formHeight * 3));
            textArea.SizeChanged += new EventHandler(OnTextAreaSizeChanged);

            separatorScreen.GetContentControls().Add(textArea);
            Controls.Add(separatorScreen);

            ResumeLayout(false);
            PerformLayout();
        }
    }
}
