/*
 * Dialog around a ThemeExportImportControl that exports the current theme to a folder. The
 * control's OK click reaches the handler here through OkClicked. If the chosen folder exists, it
 * asks the theme exporter to write the theme under the typed name and then shows a success box.
 */
using System;
using System.Windows.Forms;
using ThemeExportService = App.ConnectionSetup.ThemeExporter;

namespace Screens
{
    using System.Drawing;
    using System.IO;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using com.TalnoNor.Trading.controls.element;

    public class ExportImportThemesForm : AdvancedForm, Resources.IThemeable
    {
        private ThemeExportService m_themeFactory;
        private System.ComponentModel.IContainer components;
        private Controls2.AlignPanel m_dataPanel;
        private ThemeExportImportControl m_exportThemeCtrl;

        public ExportImportThemesForm()
        {
            this.m_themeFactory = new ThemeExportService();
            this.InitializeComponent();
            // Set after InitializeComponent, so this border style wins over anything the designer
            // code sets.
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ThemeChanged();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            this.m_exportThemeCtrl.ThemeChanged();
        }

        private void m_exportThemeCtrl_Ok(object sender, EventArgs e)
        {
            // When the folder does not exist, the click does nothing and shows no message. The
            // name is passed on without a check.
            if (!Directory.Exists(this.m_exportThemeCtrl.ThemePath))
            {
                return;
            }

            this.m_themeFactory.ExportTheme(this.m_exportThemeCtrl.ThemePath, this.m_exportThemeCtrl.ThemeName);
            // Shown only after ExportTheme returns; if the export throws, no success box appears.
            OrderEntry2.AdvancedMessageBox.ShowWithFocus(Charting.Localization2.Translate("screen.ExportImportThemeScr.ExportSuccess"), this.Text, MessageBoxButtons.OK, AdvancedMessageBoxIcon.Information, true, null, null, true, "", OrderEntry2.MessageBoxOptions.None);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_dataPanel = new Controls2.AlignPanel();
            this.m_exportThemeCtrl = new ThemeExportImportControl();
            this.m_dataPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_dataPanel
            // 
            this.m_dataPanel.Controls.Add(this.m_exportThemeCtrl);
            this.m_dataPanel.Dock = DockStyle.Fill;
            this.m_dataPanel.Location = new Point(0, 0);
            this.m_dataPanel.Name = "dataPanel";
            this.m_dataPanel.Size = new Size(0, 0);
            this.m_dataPanel.TabIndex = 0;
            // 
            // m_exportThemeCtrl
            // 
            this.m_exportThemeCtrl.Dock = DockStyle.Fill;
            this.m_exportThemeCtrl.Location = new Point(0, 25);
            this.m_exportThemeCtrl.Name = "exportThemeCtrl";
            this.m_exportThemeCtrl.Size = new Size(0, 0);
            this.m_exportThemeCtrl.OkClicked += this.m_exportThemeCtrl_Ok;
            // 
            // ExportImportThemesScr
            // 
            this.AutoScaleDimensions = new SizeF(7F, 18F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(240, 150);
            this.Controls.Add(this.m_dataPanel);
            this.Name = "ExportImportThemesScr";
            this.Text = "ExportThemesScr";
            this.m_dataPanel.ResumeLayout(false);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
