/*
 * A modal dialog that collects the settings for a new C# script module (name, save folder, module
 * type and, for custom columns, a panel type) and reports them through IProjectInfo once it closes
 * with OK. The constructor sizes the form, builds the controls, sets defaults, and then runs the
 * radio handler, the theme, the texts and the combo fill in that order. The three type radio
 * buttons share one handler that reads a ProjectType from each button's Tag and updates
 * ModuleType, the folder box and which controls are enabled. Create runs NewModuleInfo validation
 * and then two character checks on the name, and sets DialogResult only when all of them pass.
 */
#region

using Resources;
using Controls2;
using Core2;
using ProjectModel;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Builder;
using Runtime.Script;
using Runtime.Shared;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Bindings2;
using OrderEntry2;
using com.TalnoNor.Trading.controls.builder.screens;
using com.TalnoNor.Trading.util;

#endregion

namespace ProjectWizard
{
    using IProjectInfo = App.Scripting.IModuleInfo;
    using AppHints = TooltipTypes.ToolTipR;
    [ScreenName("CreateProjectScreenWizardNew")]
    public partial class CreateProjectForm : AdvancedForm, IProjectInfo
    {
        /// <summary>
        /// clientHeight must be set before InitializeComponent, because that method sizes the form
        /// with it. The visible custom-column row adds 30 pixels: 248 against 218.
        /// </summary>
        public CreateProjectForm()
        {
            CustomSortType = Runtime.Script.CustomSortType.Int;
            CustomColumnType = Runtime.Script.CustomColumnType.Value;
            // This is only a starting value. The handler call below replaces it with Indicator,
            // the Tag of the radio button that the designer checks.
            ModuleType = ProjectType.Strategy;

            // The custom-column option is shown unless the localizer marks this key as hidden. The
            // same flag drives the height choice and the visibility line below.
            bool customcolumnVisible = !Localizer.IsHidden("builder.createprojectform.Customcolumn");
            
            this.clientHeight = customcolumnVisible ? 248 : 218;
            this.propertiesPanelHeight = customcolumnVisible ? 203 : 173;
            InitializeComponent();
            this.ShowInTaskbar=false;
            this.SetPadding(new Padding(9, 30, 9, 1));
            this.FormBorderStyle=FormBorderStyle.FixedSingle;
            this.Text="New module";
            this.butSaveTo.Text="...";
            // The handler call below overwrites this folder with the one for the selected type.
            this.textSaveTo.Text=ProjectPaths.MyScriptsFolder;
            this.textName.Text="Code_1";
            // This runs before the handler call below. At this point the form still reports
            // ModuleType Strategy and the name Code_1.
            textName.Text = NewModuleInfo.GenerateUniqueName(this);

            this.customColumnPictureBox.Visible = this.rbCustomColumn.Visible = this.cbPanelType.Visible = customcolumnVisible;

            // The handler is called directly, with the pre-checked Indicator button as sender, so
            // ModuleType, ModuleTypeName, the folder and the enabled states match the default
            // selection. The handler never reads the EventArgs, so null is fine here.
            this.rbTradingSystem_CheckedChanged(this.rbIndicator, null);
            // ThemeChanged loads the info icons before the tooltips are attached to those picture
            // boxes. The combo is filled last, and that selects its default.
            ThemeChanged();
            ApplyLocalizedTexts();
            this.AddPanelTypeItems();
        }

        public PanelType PanelType
        {
            get
            {
                // With no selection this returns Lower. Otherwise it unwraps the ComboItem value.
                // After AddPanelTypeItems the default is index 1, which is Basic.
                return this.cbPanelType.SelectedItem == null ? Runtime.Script.PanelType.Lower : (PanelType)((com.TalnoNor.Trading.util.Utils.ComboItem)this.cbPanelType.SelectedItem).value;
            }
            set
            {
              ComboBoxHelper.setComboBox(this.cbPanelType, value);
            }
        }

        /// <summary>
        /// These are set only in the constructor, to Int and Value, and the form never changes
        /// them.
        /// </summary>
        public CustomSortType CustomSortType { get; private set; }

        public CustomColumnType CustomColumnType { get; private set; }

        public string AllItemsDescription
        {
            get
            {
                // The result follows the current combo selection, so it changes whenever PanelType
                // changes.
                return ProjectScreenWizardNewHelper.AllItemsDescription(PanelType);
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // Clearing the radio backgrounds removes the BurlyWood colour set by the designer, so
            // the themed form colour shows through.
            this.rbTradingSystem.BackColor = Color.Empty;
            this.rbIndicator.BackColor = Color.Empty;
            this.rbCustomColumn.BackColor=Color.Empty;
            // Both icon bitmaps are reloaded from the current theme. The hover handlers swap
            // between these two fields.
            this.infoIconDefault = AppContext2.Instance.ThemeColors.GetBitmap("components.advanced_symbol_lookup.info_icon_default.png", BitmapKind.Default);
            this.infoIconHover = AppContext2.Instance.ThemeColors.GetBitmap("components.advanced_symbol_lookup.info_icon_hover.png", BitmapKind.Default);
            // All three info boxes reset to the default icon, including one the pointer may be
            // over.
            this.customColumnPictureBox.Image = this.indicatorPictureBox.Image =  this.tradingSystemPictureBox.Image=this.infoIconDefault;
            // The panel's frame, header and footer lines and background (AdvancedPanel: Border's four sides, the top and
            // bottom border lines, BackColor).
            this.propertiesPanel.Border.SetColor(Color.Black);
            this.propertiesPanel.TopBorder.SetColor(Color.Black);
            this.propertiesPanel.BottomBorder.SetColor(Color.Black);
            this.propertiesPanel.BackColor = Color.Black;
        }

        public void ApplyLocalizedTexts()
        {
            // This replaces the "New module" caption and the designer texts with localized
            // strings.
            this.Text = Charting.Localization2.Translate("builder.createprojectform.Text");
            this.butCreate.Text = Charting.Localization2.Translate("builder.createprojectform.butNext.Create");
            this.cancelButton.Text = Charting.Localization2.Translate("builder.createprojectform.cancelButton");
            this.labFundName.Text = Charting.Localization2.Translate("builder.createprojectform.labFundName");
            this.labSaveTo.Text = Charting.Localization2.Translate("builder.createprojectform.labSaveTo");

            this.rbIndicator.Text = Charting.Localization2.Translate("builder.createprojectform.Indicator");
            this.rbTradingSystem.Text = Charting.Localization2.Translate("builder.createprojectform.Trading System");
            this.rbCustomColumn.Text = Charting.Localization2.Translate("builder.createprojectform.Customcolumn");

            // Each info icon gets the description of the type that its row selects. The Package,
            // Macros and other descriptions in ProjectTypeHint are not attached here.
            AppHints.Instance().SetTooltip(this.indicatorPictureBox, this.ProjectTypeHint(ProjectType.Indicator), AdvancedControls.TooltipPlacement.Default, Rectangle.Empty, false, false);
            AppHints.Instance().SetTooltip(tradingSystemPictureBox, this.ProjectTypeHint(ProjectType.Strategy), AdvancedControls.TooltipPlacement.Default, Rectangle.Empty, false, false);
            AppHints.Instance().SetTooltip(this.customColumnPictureBox, this.ProjectTypeHint(ProjectType.CustomColumn), AdvancedControls.TooltipPlacement.Default, Rectangle.Empty, false, false);
        }

    #region DialogData
        /// <summary>
        /// This returns the raw text box content. Create checks it before the dialog can close with
        /// OK.
        /// </summary>
        string IProjectInfo.Name
        {
            get { return textName.Text; }
        }

        /// <summary>
        /// This is the folder from the save-to box, not a file name built from Name.
        /// </summary>
        public string FileName
        {
            get { return textSaveTo.Text; }
        }

        public ProgramLanguage ModuleLanguage
        {
            get { return ProgramLanguage.CSharp; }
        }

        public ProjectType ModuleType { get; private set; }

        /// <summary>
        /// This holds the enum member's name, for example "Indicator", and is set together with
        /// ModuleType by the radio handler.
        /// </summary>
        public string ModuleTypeName { get; private set; }

        // Comments, Author, Company and Copyright are the remembered defaults for the next new
        // project: static, so BuilderSettings saves and restores them with the builder settings
        // (builder.LastComment / LastAuthor / LastCompany / LastCopyright). They start empty.
        public static string Comments { get; set; } = "";

        /// <summary>
        /// The interface getters return the static values, so every instance reports the same
        /// remembered defaults.
        /// </summary>
        string IProjectInfo.Comments
        {
            get { return Comments; }
        }

        public string Version
        {
            get { return ""; }
        }

        public static string Author { get; set; } = "";

        string IProjectInfo.Author
        {
            get { return Author; }
        }

        public static string Company { get; set; } = "";

        string IProjectInfo.Company
        {
            get { return Company; }
        }

        public static string Copyright { get; set; } = "";

        string IProjectInfo.Copyright
        {
            get { return Copyright; }
        }

        public DateTime DateOfCreation
        {
            // This is evaluated on each read, so two reads can return different times.
            get { return com.TalnoNor.Trading.util.Utils.ServerTime; }
        }

        public DateTime ExpirationDate
        {
            // This is default(DateTime), the same as DateTime.MinValue.
            get { return new DateTime(); }
        }

        public string Password
        {
            get { return string.Empty; }
        }

        public string Remarks
        {
            get { return ""; }
        }

        /// <summary>
        /// The setter ignores what is assigned, so the getter always returns VB.
        /// </summary>
        public ProgramLanguage ExanLanguage
        {
            get
            {
                return ProgramLanguage.VB;
            }
            set
            {
            }
        }

    #endregion

        /// <summary>
        /// This maps a type to its localized description key. Types without a case get an empty
        /// string.
        /// </summary>
        private string ProjectTypeHint(ProjectType type)
        {
            switch (type)
            {
                case ProjectType.Package:
                    return Charting.Localization2.Translate("builder.createprojectform.Package.Descr");
                case ProjectType.Indicator:
                    return Charting.Localization2.Translate("builder.createprojectform.Indicator.Descr");
                // The trading system ("Advisor") is the program's strategy type.
                case ProjectType.Strategy:
                    return Charting.Localization2.Translate("builder.createprojectform.TradingSystem.Descr");
                case ProjectType.Autobroker:
                    return Charting.Localization2.Translate("builder.createprojectform.Autobroker.Descr");
                case ProjectType.Macros:
                    return Charting.Localization2.Translate("builder.createprojectform.Macros.Descr");
                case ProjectType.NinjaIndicator:
                    return Charting.Localization2.Translate("builder.createprojectform.NinjaIndicator.Descr");
                case ProjectType.CustomColumn:
                    return Charting.Localization2.Translate("builder.createprojectform.Customcolumn.Descr");
                default:
                    return "";
            }
        }

        private void butSaveTo_Click(object sender, EventArgs e)
        {
            string text = this.textSaveTo.Text;
            // The current text is passed by ref as the starting folder. The box changes only when
            // the dialog returns true, so cancelling keeps the previous path.
            if (BuilderManager.Instance.ShowFolderDialog(ref text))
                this.textSaveTo.Text = text;
        }

        private void rbTradingSystem_CheckedChanged(object sender, EventArgs e)
        {
            // The handler leaves all state unchanged for a sender that isn't an
            // AdvancedRadioButton, or whose Tag isn't a ProjectType.
            if (!(sender is AdvancedRadioButton) || !(((AdvancedRadioButton)sender).Tag is ProjectType))
                return;
            this.ModuleType = (ProjectType)((AdvancedRadioButton)sender).Tag;
            this.ModuleTypeName = this.ModuleType.ToString();
            // Changing the type always replaces a folder the user picked earlier with that type's
            // default folder.
            this.textSaveTo.Text = ProjectPaths.GetProjectFolder(this.ModuleType);

            // Macros modules get no folder choice, and the panel-type combo is enabled only for
            // CustomColumn.
            this.textSaveTo.Enabled = this.butSaveTo.Enabled = this.ModuleType != ProjectType.Macros;
            this.cbPanelType.Enabled = this.ModuleType == ProjectType.CustomColumn;
        }

        private void butCreate_Click(object sender, EventArgs e)
        {
            try
            {
                // flag records a failed check. Only when it stays false does the dialog close with
                // OK. An exception caught by the inner catch is logged, and flag stays false.
                bool flag = false;
                if (!NewModuleInfo.ValidateNewModule(this))
                {
                    flag = true;
                }
                else
                {
                    try
                    {
                        // These are the characters rejected in the class name, checked on the name
                        // without its extension.
                        char[] chArray = new char[27]
                  {
            ' ',
            '.',
            ',',
            '!',
            '%',
            '"',
            '#',
            '[',
            ']',
            '+',
            '-',
            '?',
            '~',
            '@',
            '$',
            '^',
            '*',
            '(',
            ')',
            ':',
            '|',
            '{',
            '}',
            '`',
            '=',
            '/',
            '\\'
                  };
                        // The extension is dropped first. "a.b" becomes "a" and passes this check,
                        // but "a.b.c" becomes "a.b" and is reported for the dot.
                        string text = Path.GetFileNameWithoutExtension(((IProjectInfo)this).Name);
                        int num = text.IndexOfAny(chArray);
                        string str1 = "";
                        if (num != -1)
                        {
                            // Each offending character is listed once, then all of its copies are
                            // replaced by 'x'. 'x' is not in the set, so the loop ends. For "a b-c
                            // d" the list is " ,-" after the trailing comma is trimmed.
                            while (num >= 0)
                            {
                                char ch = text[num];
                                str1 = str1 + ch.ToString() + ",";
                                text = text.Replace(ch.ToString(), "x");
                                num = text.IndexOfAny(chArray);
                            }
                            str1 = str1.TrimEnd(new char[1] { ',' });
                        }

                        // The name is rejected if any listed symbol was found, or if it starts
                        // with a digit, as in "1Code". The message names the symbols when there
                        // are some, and otherwise gives the general class-name error.
                        if (!string.IsNullOrEmpty(str1) || text[0].ToString().IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }) != -1)
                        {
                            AdvancedMessageBox.ShowErrorDialog(!string.IsNullOrEmpty(str1) ? Localizer.GetString("builder.createprojectform.ClassNameSymbols", new string[] { str1 }, null) : Charting.Localization2.Translate("builder.createprojectform.ClassName"), global::Charting.ActiveTradeManager.GetProductName());
                            flag = true;
                            // Returning here skips the DialogResult assignment, so the dialog
                            // stays open.
                            return;
                        }

                        // The second check covers the whole name, extension included, against the
                        // platform's invalid file-name characters. A name like "x/Code" passes the
                        // first check, because the path part is dropped, but is caught here for
                        // '/'.
                        string name = ((IProjectInfo)this).Name;
                        char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
                        int index = name.IndexOfAny(invalidFileNameChars);
                        string str2 = "";
                        while (index >= 0)
                        {
                            char ch = name[index];
                            str2 = str2 + ch.ToString() + ",";
                            // Each invalid character becomes "#" plus its code, for example '<'
                            // becomes "#60". '#' and digits are valid characters, so the loop
                            // terminates.
                            name = name.Replace(ch.ToString(), "#" + (int)ch);
                            index = name.IndexOfAny(invalidFileNameChars);
                        }
                        str2 = str2.TrimEnd(new char[1] { ',' });
                        if (!string.IsNullOrEmpty(str2))
                        {
                            // This message is fixed English text rather than a localized key. It
                            // sets flag but does not return.
                            AdvancedMessageBox.ShowErrorDialog("Name contains incorrect symbols: " + str2, global::Charting.ActiveTradeManager.GetProductName());
                            flag = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        com.TalnoNor.Trading.util.Utils.LogException(ex);
                    }
                }

                if (!flag)                
                    this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                com.TalnoNor.Trading.util.Utils.LogException(ex);
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void infoIcon_MouseEnter(object sender, EventArgs e)
        {
            // The same enter and leave handlers serve all three info boxes. A sender that isn't a
            // PictureBox is ignored.
            PictureBox pictureBox = sender as PictureBox;
            if (pictureBox == null)
                return;
            pictureBox.Image = this.infoIconHover;
        }

        private void infoIcon_MouseLeave(object sender, EventArgs e)
        {
            PictureBox pictureBox = sender as PictureBox;
            if (pictureBox == null)
                return;
            pictureBox.Image = this.infoIconDefault;
        }

        private void AddPanelTypeItems()
        {
            // Each item's label key is the prefix plus the enum member name, for example
            // "builder.createprojectform.Lower". The item carries the enum value that the
            // PanelType getter unwraps.
            Utils.ComboItem item = new Utils.ComboItem(Charting.Localization2.Translate("builder.createprojectform." + Runtime.Script.PanelType.Lower.ToString()), Runtime.Script.PanelType.Lower);
            this.cbPanelType.Items.Add( item);

            item = new Utils.ComboItem(Charting.Localization2.Translate("builder.createprojectform." + Runtime.Script.PanelType.Basic.ToString()), Runtime.Script.PanelType.Basic);
            this.cbPanelType.Items.Add(item);

            item = new Utils.ComboItem(Charting.Localization2.Translate("builder.createprojectform." + Runtime.Script.PanelType.None.ToString()), Runtime.Script.PanelType.None);
            this.cbPanelType.Items.Add(item);

            item = new Utils.ComboItem(Charting.Localization2.Translate("builder.createprojectform." + Runtime.Script.PanelType.Margin.ToString()), Runtime.Script.PanelType.Margin);
            this.cbPanelType.Items.Add(item);

            item = new Utils.ComboItem(Charting.Localization2.Translate("builder.createprojectform." + Runtime.Script.PanelType.Medium.ToString()), Runtime.Script.PanelType.Medium);
            this.cbPanelType.Items.Add(item);

            item = new Utils.ComboItem(Charting.Localization2.Translate("builder.createprojectform." + Runtime.Script.PanelType.Higher.ToString()), Runtime.Script.PanelType.Higher);
            this.cbPanelType.Items.Add(item);

            item = new Utils.ComboItem(Charting.Localization2.Translate("builder.createprojectform." + Runtime.Script.PanelType.Extended.ToString()), Runtime.Script.PanelType.Extended);
            this.cbPanelType.Items.Add(item);

            item = new Utils.ComboItem(Charting.Localization2.Translate("builder.createprojectform." + Runtime.Script.PanelType.NSystem.ToString()), Runtime.Script.PanelType.NSystem);
            this.cbPanelType.Items.Add(item);

            item = new Utils.ComboItem(Charting.Localization2.Translate("builder.createprojectform." + Runtime.Script.PanelType.Detailed.ToString()), Runtime.Script.PanelType.Detailed);
            this.cbPanelType.Items.Add(item);

            item = new Utils.ComboItem(Charting.Localization2.Translate("builder.createprojectform." + Runtime.Script.PanelType.Orders.ToString()), Runtime.Script.PanelType.Orders);
            this.cbPanelType.Items.Add(item);

            // Index 1 selects Basic as the default. Because this runs after the handler, the combo
            // is filled and selected even while disabled.
            this.cbPanelType.SelectedIndex = 1;
        }

    #region vbControls)
        protected override void Dispose(bool disposing)
        {
            // helpProvider1 is disposed explicitly only when disposing is true and it is non-null.
            // The base call handles the rest.
            if (disposing && this.helpProvider1 != null)
            {
                this.helpProvider1.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This builds the layout. The form height comes from clientHeight, and the designer texts
        /// are overwritten later by ApplyLocalizedTexts. All three type radios are wired to
        /// rbTradingSystem_CheckedChanged, and rbIndicator is the one that starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.propertiesPanel = new AdvancedPanel();
            this.butSaveTo = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.tradingSystemPictureBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedPictureBox();
            this.textSaveTo = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox();
            this.indicatorPictureBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedPictureBox();
            this.labSaveTo = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.rbTradingSystem = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedRadioButton();
            this.textName = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox();
            this.labFundName = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.rbIndicator = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedRadioButton();
            this.buttonsPanel = new AdvancedPanel();
            this.butCreate = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.cancelButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.rbCustomColumn = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedRadioButton();
            this.customColumnPictureBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedPictureBox();
            this.cbPanelType = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            this.propertiesPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.butSaveTo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tradingSystemPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.indicatorPictureBox)).BeginInit();
            this.buttonsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.butCreate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cancelButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.customColumnPictureBox)).BeginInit();
            base.SuspendLayout();
            // 
            // propertiesPanel
            // 
            this.propertiesPanel.Controls.Add(this.cbPanelType);
            this.propertiesPanel.Controls.Add(this.customColumnPictureBox);
            this.propertiesPanel.Controls.Add(this.rbCustomColumn);
            this.propertiesPanel.Controls.Add(this.butSaveTo);
            this.propertiesPanel.Controls.Add(this.tradingSystemPictureBox);
            this.propertiesPanel.Controls.Add(this.textSaveTo);
            this.propertiesPanel.Controls.Add(this.indicatorPictureBox);
            this.propertiesPanel.Controls.Add(this.labSaveTo);
            this.propertiesPanel.Controls.Add(this.rbTradingSystem);
            this.propertiesPanel.Controls.Add(this.textName);
            this.propertiesPanel.Controls.Add(this.labFundName);
            this.propertiesPanel.Controls.Add(this.rbIndicator);
            this.propertiesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertiesPanel.Location = new System.Drawing.Point(0, 0);
            this.propertiesPanel.Name = "propertiesPanel";
            this.propertiesPanel.Padding = new System.Windows.Forms.Padding(9, 7, 9, 7);
            this.propertiesPanel.Size = new System.Drawing.Size(376, 173);
            this.propertiesPanel.TabIndex = 0;
            // 
            // butSaveTo
            // 
            this.butSaveTo.Checked = false;
            this.butSaveTo.Cursor = System.Windows.Forms.Cursors.Default;
            this.butSaveTo.CustomBorderPen = null;
            this.butSaveTo.DialogResult = System.Windows.Forms.DialogResult.None;
            this.butSaveTo.Group = null;
            this.butSaveTo.Image = null;
            this.butSaveTo.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butSaveTo.ImageCheked = null;
            this.butSaveTo.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.butSaveTo.Location = new System.Drawing.Point(323, 45);
            this.butSaveTo.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.butSaveTo.Name = "butSaveTo";
            this.butSaveTo.NotAllowedReasonMainButtons = null;
            this.butSaveTo.Size = new System.Drawing.Size(25, 25);
            this.butSaveTo.TabIndex = 77;
            this.butSaveTo.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.ToolBar;
            this.butSaveTo.MainButtonGroupLocation = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation.Right;
            this.butSaveTo.Text = "...";
            this.butSaveTo.ToolStripItemGroupIndex = -1;
            this.butSaveTo.ToolStripItemText = "...";
            this.butSaveTo.Tooltip = null;
            this.butSaveTo.TooltipDirection = AdvancedControls.TooltipPlacement.Default;
            this.butSaveTo.TooltipSubButton = null;
            this.butSaveTo.Click += new System.EventHandler(this.butSaveTo_Click);
            // 
            // tradingSystemPictureBox
            // 
            this.tradingSystemPictureBox.Location = new System.Drawing.Point(140, 110);
            this.tradingSystemPictureBox.Name = "tradingSystemPictureBox";
            this.tradingSystemPictureBox.Size = new System.Drawing.Size(25, 25);
            this.tradingSystemPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.tradingSystemPictureBox.TabIndex = 67;
            this.tradingSystemPictureBox.TabStop = false;
            this.tradingSystemPictureBox.MouseEnter += new System.EventHandler(this.infoIcon_MouseEnter);
            this.tradingSystemPictureBox.MouseLeave += new System.EventHandler(this.infoIcon_MouseLeave);
            // 
            // textSaveTo
            // 
            this.textSaveTo.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.None;
            this.textSaveTo.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
            this.textSaveTo.BackColor = System.Drawing.Color.Transparent;
            this.textSaveTo.CharacterCasing = System.Windows.Forms.CharacterCasing.Normal;
            this.textSaveTo.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.textSaveTo.ForceHideScrollbar = false;
            this.textSaveTo.Location = new System.Drawing.Point(148, 45);
            this.textSaveTo.MaxLength = 32767;
            this.textSaveTo.Multiline = false;
            this.textSaveTo.Name = "textSaveTo";
            this.textSaveTo.PasswordChar = '\0';
            this.textSaveTo.ReadOnly = false;
            this.textSaveTo.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textSaveTo.SelectionLength = 0;
            this.textSaveTo.SelectionStart = 0;
            this.textSaveTo.Size = new System.Drawing.Size(171, 25);
            this.textSaveTo.TabIndex = 76;
            this.textSaveTo.WatermarkText = "";
            this.textSaveTo.WordWrap = true;
            // 
            // indicatorPictureBox
            // 
            this.indicatorPictureBox.Location = new System.Drawing.Point(140, 84);
            this.indicatorPictureBox.Name = "indicatorPictureBox";
            this.indicatorPictureBox.Size = new System.Drawing.Size(25, 25);
            this.indicatorPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.indicatorPictureBox.TabIndex = 66;
            this.indicatorPictureBox.TabStop = false;
            this.indicatorPictureBox.MouseEnter += new System.EventHandler(this.infoIcon_MouseEnter);
            this.indicatorPictureBox.MouseLeave += new System.EventHandler(this.infoIcon_MouseLeave);
            // 
            // labSaveTo
            // 
            this.labSaveTo.CustomBackColor = System.Drawing.Color.Empty;
            this.labSaveTo.CustomForeColor = System.Drawing.Color.Empty;
            this.labSaveTo.CustomShadowColor = System.Drawing.Color.Empty;
            this.labSaveTo.Location = new System.Drawing.Point(8, 48);
            this.labSaveTo.Name = "labSaveTo";
            this.labSaveTo.ShowToolTip = false;
            this.labSaveTo.Size = new System.Drawing.Size(132, 19);
            this.labSaveTo.TabIndex = 75;
            this.labSaveTo.Text = "Save to:";
            this.labSaveTo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labSaveTo.TextAlignment = System.Drawing.StringAlignment.Near;
            this.labSaveTo.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // rbTradingSystem
            // 
            this.rbTradingSystem.AutoSize = true;
            this.rbTradingSystem.BackColor = System.Drawing.Color.BurlyWood;
            this.rbTradingSystem.CustomForeColor = System.Drawing.Color.Empty;
            this.rbTradingSystem.Font = new System.Drawing.Font("Trebuchet MS", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.rbTradingSystem.Location = new System.Drawing.Point(7, 110);
            this.rbTradingSystem.Name = "rbTradingSystem";
            this.rbTradingSystem.Size = new System.Drawing.Size(68, 22);
            this.rbTradingSystem.TabIndex = 64;
            this.rbTradingSystem.Tag = Runtime.Shared.ProjectType.Strategy;
            this.rbTradingSystem.Text = "Advisor";
            this.rbTradingSystem.TooltipDirection = AdvancedControls.TooltipPlacement.Left;
            this.rbTradingSystem.UseVisualStyleBackColor = false;
            this.rbTradingSystem.CheckedChanged += new System.EventHandler(this.rbTradingSystem_CheckedChanged);
            // 
            // textName
            // 
            this.textName.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.None;
            this.textName.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
            this.textName.BackColor = System.Drawing.Color.Transparent;
            this.textName.CharacterCasing = System.Windows.Forms.CharacterCasing.Normal;
            this.textName.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.textName.ForceHideScrollbar = false;
            this.textName.Location = new System.Drawing.Point(148, 12);
            this.textName.MaxLength = 32767;
            this.textName.Multiline = false;
            this.textName.Name = "textName";
            this.textName.PasswordChar = '\0';
            this.textName.ReadOnly = false;
            this.textName.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textName.SelectionLength = 0;
            this.textName.SelectionStart = 0;
            this.textName.Size = new System.Drawing.Size(200, 25);
            this.textName.TabIndex = 74;
            this.textName.WatermarkText = "";
            this.textName.WordWrap = true;
            // 
            // labFundName
            // 
            this.labFundName.CustomBackColor = System.Drawing.Color.Empty;
            this.labFundName.CustomForeColor = System.Drawing.Color.Empty;
            this.labFundName.CustomShadowColor = System.Drawing.Color.Empty;
            this.labFundName.Location = new System.Drawing.Point(8, 15);
            this.labFundName.Name = "labFundName";
            this.labFundName.ShowToolTip = false;
            this.labFundName.Size = new System.Drawing.Size(132, 19);
            this.labFundName.TabIndex = 73;
            this.labFundName.Text = "Name:";
            this.labFundName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labFundName.TextAlignment = System.Drawing.StringAlignment.Near;
            this.labFundName.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // rbIndicator
            // 
            this.rbIndicator.AutoSize = true;
            this.rbIndicator.BackColor = System.Drawing.Color.BurlyWood;
            this.rbIndicator.Checked = true;
            this.rbIndicator.CustomForeColor = System.Drawing.Color.Empty;
            this.rbIndicator.Font = new System.Drawing.Font("Trebuchet MS", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.rbIndicator.Location = new System.Drawing.Point(7, 84);
            this.rbIndicator.Name = "rbIndicator";
            this.rbIndicator.Size = new System.Drawing.Size(76, 22);
            this.rbIndicator.TabIndex = 62;
            this.rbIndicator.TabStop = true;
            this.rbIndicator.Tag = Runtime.Shared.ProjectType.Indicator;
            this.rbIndicator.Text = "Indicator";
            this.rbIndicator.TooltipDirection = AdvancedControls.TooltipPlacement.Left;
            this.rbIndicator.UseVisualStyleBackColor = false;
            this.rbIndicator.CheckedChanged += new System.EventHandler(this.rbTradingSystem_CheckedChanged);
            // 
            // buttonsPanel
            // 
            this.buttonsPanel.Controls.Add(this.butCreate);
            this.buttonsPanel.Controls.Add(this.cancelButton);
            this.buttonsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonsPanel.Location = new System.Drawing.Point(0, 173);
            this.buttonsPanel.Name = "buttonsPanel";
            this.buttonsPanel.Size = new System.Drawing.Size(376, 50);
            this.buttonsPanel.TabIndex = 1;
            // 
            // butCreate
            // 
            this.butCreate.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.butCreate.Checked = false;
            this.butCreate.Cursor = System.Windows.Forms.Cursors.Default;
            this.butCreate.CustomBorderPen = null;
            this.butCreate.DialogResult = System.Windows.Forms.DialogResult.None;
            this.butCreate.Group = null;
            this.butCreate.Image = null;
            this.butCreate.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butCreate.ImageCheked = null;
            this.butCreate.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.butCreate.Location = new System.Drawing.Point(76, 10);
            this.butCreate.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.butCreate.Name = "butCreate";
            this.butCreate.NotAllowedReasonMainButtons = null;
            this.butCreate.Size = new System.Drawing.Size(100, 26);
            this.butCreate.TabIndex = 89;
            this.butCreate.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Blue;
            this.butCreate.Text = "Create";
            this.butCreate.ToolStripItemGroupIndex = -1;
            this.butCreate.ToolStripItemText = "Next";
            this.butCreate.Tooltip = null;
            this.butCreate.TooltipDirection = AdvancedControls.TooltipPlacement.Default;
            this.butCreate.TooltipSubButton = null;
            this.butCreate.Click += new System.EventHandler(this.butCreate_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.cancelButton.Checked = false;
            this.cancelButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.cancelButton.CustomBorderPen = null;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.cancelButton.Group = null;
            this.cancelButton.Image = null;
            this.cancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cancelButton.ImageCheked = null;
            this.cancelButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.cancelButton.Location = new System.Drawing.Point(181, 10);
            this.cancelButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.NotAllowedReasonMainButtons = null;
            this.cancelButton.Size = new System.Drawing.Size(100, 26);
            this.cancelButton.TabIndex = 90;
            this.cancelButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.ToolStripItemGroupIndex = -1;
            this.cancelButton.ToolStripItemText = "Cancel";
            this.cancelButton.Tooltip = null;
            this.cancelButton.TooltipDirection = AdvancedControls.TooltipPlacement.Default;
            this.cancelButton.TooltipSubButton = null;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // rbCustomColumn
            // 
            this.rbCustomColumn.AutoSize = true;
            this.rbCustomColumn.BackColor = System.Drawing.Color.BurlyWood;
            this.rbCustomColumn.Checked = false;
            this.rbCustomColumn.CustomForeColor = System.Drawing.Color.Empty;
            this.rbCustomColumn.Font = new System.Drawing.Font("Trebuchet MS", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.rbCustomColumn.Location = new System.Drawing.Point(7, 135);
            this.rbCustomColumn.Name = "rbCustomColumn";
            this.rbCustomColumn.Size = new System.Drawing.Size(76, 22);
            this.rbCustomColumn.TabIndex = 62;
            this.rbCustomColumn.TabStop = true;
            this.rbCustomColumn.Tag = Runtime.Shared.ProjectType.CustomColumn;
            this.rbCustomColumn.Text = "Custom Column";
            this.rbCustomColumn.TooltipDirection = AdvancedControls.TooltipPlacement.Left;
            this.rbCustomColumn.UseVisualStyleBackColor = false;
            this.rbCustomColumn.CheckedChanged += new System.EventHandler(this.rbTradingSystem_CheckedChanged);
            // 
            // customColumnPictureBox
            // 
            this.customColumnPictureBox.Location = new System.Drawing.Point(140, 135);
            this.customColumnPictureBox.Name = "customColumnPictureBox";
            this.customColumnPictureBox.Size = new System.Drawing.Size(25, 25);
            this.customColumnPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.customColumnPictureBox.TabIndex = 66;
            this.customColumnPictureBox.TabStop = false;
            this.customColumnPictureBox.MouseEnter += new System.EventHandler(this.infoIcon_MouseEnter);
            this.customColumnPictureBox.MouseLeave += new System.EventHandler(this.infoIcon_MouseLeave);
            // 
            // cbPanelType
            // 
            this.cbPanelType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPanelType.DroppedDown = false;
            this.cbPanelType.Location = new System.Drawing.Point(180, 135);
            this.cbPanelType.MaxDisplayedItems = 10;
            this.cbPanelType.MaxDropDownWidth = 400;
            this.cbPanelType.MinDropDownWidth = 20;
            this.cbPanelType.Name = "cbPanelType";
            this.cbPanelType.SelectedIndex = -1;
            this.cbPanelType.SelectedItem = null;
            this.cbPanelType.Size = new System.Drawing.Size(168, 21);
            this.cbPanelType.TabIndex = 73;
            this.cbPanelType.UseVisualStyleBackColor = true;
            // 
            // CreateProjectForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(376, this.clientHeight);
            this.Controls.Add(this.propertiesPanel);
            this.Controls.Add(this.buttonsPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateProjectScreenWizardNew";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CreateProjectScreenWizard";
            this.propertiesPanel.ResumeLayout(false);
            this.propertiesPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.butSaveTo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tradingSystemPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.indicatorPictureBox)).EndInit();
            this.buttonsPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.butCreate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cancelButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.customColumnPictureBox)).EndInit();
            base.ResumeLayout(false);
        }
    #endregion vbControls)
    }
}
