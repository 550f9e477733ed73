namespace BuilderPanels
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class EditorsPanel
    {
        private void InitializeComponent()
        {
            this.compileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buildToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addBreakpointToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.runToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.commentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uncommentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.findToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.replaceToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.addWatchMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toDefinitionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.encodingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.formatToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.saveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.outlingMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.toggleOutlingMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toggleAllOutlingMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopOutlingMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.collapseToDefinitionsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SuspendLayout();

            // 
            // compileToolStripMenuItem
            // 
            this.compileToolStripMenuItem.Name = "compileToolStripMenuItem";
            this.compileToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.compileToolStripMenuItem.Text = "Compile Module";
            this.compileToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F6;
            this.compileToolStripMenuItem.Click += new EventHandler(this.OnCompileModuleClick);
            // 
            // addWatchMenuItem
            // 
            this.addWatchMenuItem.Name = "addWatchMenuItem";
            this.addWatchMenuItem.Size = new System.Drawing.Size(160, 22);
            this.addWatchMenuItem.Text = "Add Watch";
            this.addWatchMenuItem.Click += new EventHandler(this.addWatchItem_Click);
            // 
            // toDefinitionMenuItem
            // 
            this.toDefinitionMenuItem.Name = "toDefinitionMenuItem";
            this.toDefinitionMenuItem.Size = new System.Drawing.Size(160, 22);
            this.toDefinitionMenuItem.Text = "Go to definition";
            this.toDefinitionMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F12;
            this.toDefinitionMenuItem.Click += new EventHandler(this.toDefinitionItem_Click);
            // 
            // buildToolStripMenuItem
            // 
            this.buildToolStripMenuItem.Name = "buildToolStripMenuItem";
            this.buildToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.buildToolStripMenuItem.Text = "Build Project";
            this.buildToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F6 | System.Windows.Forms.Keys.Control;
            this.buildToolStripMenuItem.Click += new EventHandler(this.buildToolStripMenuItem_Click);
            // 
            // runToolStripMenuItem
            // 
            this.runToolStripMenuItem.Name = "runToolStripMenuItem";
            this.runToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.runToolStripMenuItem.Text = "Run";
            this.runToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.runToolStripMenuItem.Click += new EventHandler(this.runToolStripMenuItem_Click);
            // 
            // addBreakpointToolStripMenuItem
            // 
            this.addBreakpointToolStripMenuItem.Name = "addBreakpointToolStripMenuItem";
            this.addBreakpointToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.addBreakpointToolStripMenuItem.Text = "Add breakpoint";
            this.addBreakpointToolStripMenuItem.ShortcutKeys = Keys.F9;
            this.addBreakpointToolStripMenuItem.Click += new EventHandler(this.addBreakpointToolStripMenuItem_Click);

            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(157, 6);
            // 
            // cutToolStripMenuItem
            // 
            this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            this.cutToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.cutToolStripMenuItem.Text = "Cut";
            this.cutToolStripMenuItem.ShortcutKeys = Keys.X | Keys.Control;
            this.cutToolStripMenuItem.Click += new EventHandler(this.cutToolStripMenuItem_Click);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.ShortcutKeys = Keys.C | Keys.Control;
            this.copyToolStripMenuItem.Click += new EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.pasteToolStripMenuItem.Text = "Paste";
            this.pasteToolStripMenuItem.ShortcutKeys = Keys.V | Keys.Control;
            this.pasteToolStripMenuItem.Click += new EventHandler(this.pasteToolStripMenuItem_Click);
            // 
            // printToolStripMenuItem
            // 
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            this.printToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.printToolStripMenuItem.Text = "Print";
            this.printToolStripMenuItem.ShortcutKeys = Keys.P | Keys.Control;
            this.printToolStripMenuItem.Click += new EventHandler(this.printToolStripMenuItem_Click);
            // 
            // commentToolStripMenuItem
            // 
            this.commentToolStripMenuItem.Name = "commentToolStripMenuItem";
            this.commentToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.commentToolStripMenuItem.Text = "Comment";
            this.commentToolStripMenuItem.ShortcutKeys = Keys.D | Keys.Control;
            this.commentToolStripMenuItem.Click += new EventHandler(this.commentToolStripMenuItem_Click);
            // 
            // uncommentToolStripMenuItem
            // 
            this.uncommentToolStripMenuItem.Name = "uncommentToolStripMenuItem";
            this.uncommentToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.uncommentToolStripMenuItem.Text = "Uncomment";
            this.uncommentToolStripMenuItem.ShortcutKeys = Keys.R | Keys.Control;
            this.uncommentToolStripMenuItem.Click += new EventHandler(this.uncommentToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(157, 6);
            // 
            // findToolStripMenuItem1
            // 
            this.findToolStripMenuItem1.Name = "findToolStripMenuItem";
            this.findToolStripMenuItem1.Size = new System.Drawing.Size(152, 22);
            this.findToolStripMenuItem1.Text = "find";
            this.findToolStripMenuItem1.ShortcutKeys = Keys.F | Keys.Shift | Keys.Control;
            this.findToolStripMenuItem1.Click += new EventHandler(this.findToolStripMenuItem_Click);
            // 
            // replaceToolStripMenuItem1
            // 
            this.replaceToolStripMenuItem1.Name = "replaceToolStripMenuItem";
            this.replaceToolStripMenuItem1.Size = new System.Drawing.Size(152, 22);
            this.replaceToolStripMenuItem1.Text = "replace";
            this.replaceToolStripMenuItem1.ShortcutKeys = Keys.H | Keys.Control;
            this.replaceToolStripMenuItem1.Click += new EventHandler(this.replaceToolStripMenuItem_Click);
            // 
            // encodingsToolStripMenuItem
            // 
            this.encodingsToolStripMenuItem.Name = "encodingsToolStripMenuItem";
            this.encodingsToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.encodingsToolStripMenuItem.Text = "encodings";
            //
            // formatToolStripMenuItem
            // 
            this.formatToolStripMenuItem.Name = "formatToolStripMenuItem";
            this.formatToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.formatToolStripMenuItem.ShortcutKeys = Keys.T | Keys.Control;         
            this.formatToolStripMenuItem.Text = "format";
            this.formatToolStripMenuItem.Click += new EventHandler(this.formatToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(157, 6);
            // 
            // saveToolStripMenuItem
            // 
            this.saveMenuItem.Name = "saveToolStripMenuItem";
            this.saveMenuItem.Size = new System.Drawing.Size(160, 22);
            this.saveMenuItem.Click += new EventHandler(this.saveClick);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.settingsToolStripMenuItem.Text = "Settings";
            this.settingsToolStripMenuItem.Click += new EventHandler(this.settingsMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(157, 6);
            // 
            // outlingMenuItem
            // 
            this.outlingMenuItem.Name = "outlingMenuItem";
            this.outlingMenuItem.Size = new System.Drawing.Size(160, 22);
            this.outlingMenuItem.Text = "Outlining";
            this.outlingMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toggleOutlingMenuItem,
            this.toggleAllOutlingMenuItem,
            this.stopOutlingMenuItem,
            this.collapseToDefinitionsMenuItem});
            this.outlingMenuItem.DropDownOpened += new EventHandler(this.outlingMenuItem_Opened);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem4";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(157, 6);
            // 
            // toggleOutlingMenuItem
            // 
            this.toggleOutlingMenuItem.Name = "toggleOutlingMenuItem";
            this.toggleOutlingMenuItem.Size = new System.Drawing.Size(160, 22);
            this.toggleOutlingMenuItem.Text = "Toggle Outling";
            this.toggleOutlingMenuItem.ShortcutKeys = Keys.M | Keys.Control;
            this.toggleOutlingMenuItem.Click += new EventHandler(this.toggleOutlingMenuItem_Click);
            // 
            // toggleAllOutlingMenuItem
            // 
            this.toggleAllOutlingMenuItem.Name = "toggleAllOutlingMenuItem";
            this.toggleAllOutlingMenuItem.Size = new System.Drawing.Size(160, 22);
            this.toggleAllOutlingMenuItem.Text = "Toggle All Outling";
            this.toggleAllOutlingMenuItem.ShortcutKeys = Keys.K | Keys.Control;
            this.toggleAllOutlingMenuItem.Click += new EventHandler(this.toggleAllOutlingMenuItem_Click);
            // 
            // stopOutlingMenuItem
            // 
            this.stopOutlingMenuItem.Name = "stopOutlingMenuItem";
            this.stopOutlingMenuItem.Size = new System.Drawing.Size(160, 22);
            this.stopOutlingMenuItem.Text = "Stop Outling";
            this.stopOutlingMenuItem.Click += new EventHandler(this.stopOutlingMenuItem_Click);
            // 
            // collapseToDefinitionsMenuItem
            // 
            this.collapseToDefinitionsMenuItem.Name = "collapseToDefinitionsMenuItem";
            this.collapseToDefinitionsMenuItem.Size = new System.Drawing.Size(160, 22);
            this.collapseToDefinitionsMenuItem.Text = "Сollapse To Definitions";
            this.collapseToDefinitionsMenuItem.ShortcutKeys = Keys.L | Keys.Control;
            this.collapseToDefinitionsMenuItem.Click += new EventHandler(this.collapseToDefinitionsMenuItem_Click);
            // 
            // EditorsPanel
            // 
            this.Name = "EditorsPanel";
            this.ResumeLayout(false);
        }
    }
}
