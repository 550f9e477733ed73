/*
 * Builds a small fixed-size dialog with two full-size panels that swap places: a welcome panel
 * offering to create or load a module, and a create panel offering Strategy, Indicator and
 * optionally Custom Column module types. The constructor lays out the panels and labels, adds the
 * picture buttons, then applies theme images and fonts and localized text, in that order. Hover
 * handlers swap each button's image from two per-button dictionaries that ThemeChanged fills.
 * Choosing a module type picks the first unused numbered file name in that type's project folder,
 * opens the module editor, and closes the dialog with an OK result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Builder;
using Runtime.Shared;
using Bindings2;
using Core2;
using Controls2;
using Resources;
using Styling;
using System.IO;

namespace Screens
{
    [ScreenName("EvoCodeWelcomeScreen")]
    public class EvoCodeWelcomeScreen : AdvancedForm, ILocalizable, IThemeable
    {
        /// <summary>
        /// Each button is created and wired in InitializeButtons. The first two sit on the welcome
        /// panel; the three module-type buttons sit on the create panel.
        /// </summary>
        private PictureButton createModuleButton;
        private PictureButton loadModuleButton;
        private PictureButton createStrategyButton;
        private PictureButton createIndicatorButton;
        private PictureButton createCustomColumnButton;
        /// <summary>
        /// Unlike the other buttons, this one has no parent after construction. OnCreateModuleClick
        /// attaches it to the create panel, and BackStepClick detaches it again.
        /// </summary>
        private PictureButton backStepButton;

        /// <summary>
        /// Image for each button when the pointer is not over it, keyed by button instance.
        /// ThemeChanged fills it and applies it, and OnHoverLeave reads from it. All six buttons
        /// get an entry, so the indexer lookups in the hover handlers find a key.
        /// </summary>
        private Dictionary<PictureButton, Image> defaultImages;
        /// <summary>
        /// Image for each button while the pointer is over it. It is filled alongside defaultImages
        /// and read by OnHoverEnter.
        /// </summary>
        private Dictionary<PictureButton, Image> hoverImages;

        /// <summary>
        /// Set once in the static constructor and shared by all instances. It decides whether the
        /// custom column button is visible and where the row of type buttons starts.
        /// </summary>
        private static bool showCustomColumn;

        private IContainer components = null;

        private Panel welcomePanel;
        private Panel createPanel;
        private Panel welcomeLabelPanel;
        private AdvancedLabel welcomeRightLabel;
        private AdvancedLabel welcomeLeftLabel;
        private Panel chooseModuleTypeLabelPanel;
        private AdvancedLabel chooseCenterLabel;
        private AdvancedLabel chooseRightLabel;
        private AdvancedLabel chooseLeftLabel;

        private static bool ShowCustomColumn
        {
            get { return showCustomColumn; }
        }

        /// <summary>
        /// Runs once, before the first instance is built. Every welcome screen opened later in the
        /// process reuses the same visibility decision, even if the localizer's hidden set changes.
        /// </summary>
        static EvoCodeWelcomeScreen()
        {
            showCustomColumn = !Localizer.IsHidden("builder.createprojectform.Customcolumn");
        }

        public EvoCodeWelcomeScreen()
        {
            // Both dictionaries must exist before ThemeChanged runs below, because it assigns into
            // them by indexer.
            defaultImages = new Dictionary<PictureButton, Image>();
            hoverImages = new Dictionary<PictureButton, Image>();

            // Panels and labels must exist first, because InitializeButtons reads
            // welcomeLabelPanel.Bottom and adds buttons to welcomePanel and createPanel.
            InitializePanelComponent();
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            InitializeButtons();
            // Called only after the buttons exist: it uses them as dictionary keys and sets each
            // one's initial image, colour and font. It also needs the labels to set their fonts.
            ThemeChanged();
            // Sets all button and label text. The buttons must already exist.
            Localize();
            au.BackgroundHelper.ApplyBackground(this, "j_evocode.welcomeScreen.welcome_screen_bg.png", Point.Empty, false);
        }

        #region Инициализация

        private void InitializeButtons()
        {
            var g = this;
            // welcomeLabelPanel sits at y 52 with height 25, so its Bottom is 77. The button is
            // placed at (95, 102), just under the title row.
            g.createModuleButton = new PictureButton
            {
                Location = new Point(95, welcomeLabelPanel.Bottom + 25),
                Size = new Size(100, 50)
            };
            g.createModuleButton.TextImageRelation = TextImageRelation.ImageAboveText;
            createModuleButton.Click += OnCreateModuleClick;
            createModuleButton.MouseEnter += OnHoverEnter;
            createModuleButton.MouseLeave += OnHoverLeave;
            welcomePanel.Controls.Add(createModuleButton);

            var g1 = this;
            // Placed directly to the right of the create button: x 95 + 100 = 195, y 105. It is 3
            // pixels taller and has 3 pixels of top padding. This shifts the whole button down by
            // 3 while its image and text start 3 pixels lower inside it.
            g1.loadModuleButton = new PictureButton
            {
                Location = new Point(createModuleButton.Right, createModuleButton.Top + 3),
                Size = new Size(createModuleButton.Width, createModuleButton.Height + 3),
                Padding = new Padding(0, 3, 0, 0)
            };
            g1.loadModuleButton.TextImageRelation = TextImageRelation.ImageAboveText;
            loadModuleButton.Click += OnLoadModuleClick;
            loadModuleButton.MouseEnter += OnHoverEnter;
            loadModuleButton.MouseLeave += OnHoverLeave;
            welcomePanel.Controls.Add(loadModuleButton);

            var g2 = this;
            // With the custom column button shown, three 100-wide buttons run from x 50 to 350 in
            // the 398-wide panel. Without it, two buttons run from 95 to 295, matching the welcome
            // panel's row.
            g2.createStrategyButton = new PictureButton
            {
                Location = new Point(ShowCustomColumn ? 50 : 95, welcomeLabelPanel.Bottom + 25),
                Size = createModuleButton.Size
            };
            g2.createStrategyButton.TextImageRelation = TextImageRelation.ImageAboveText;
            createStrategyButton.Click += OnCreateStrategyClick;
            createStrategyButton.MouseEnter += OnHoverEnter;
            createStrategyButton.MouseLeave += OnHoverLeave;
            createPanel.Controls.Add(createStrategyButton);

            var g3 = this;
            // Chained to the right of the strategy button using its Right edge. Moving the
            // strategy button moves this button and the custom column button with it.
            g3.createIndicatorButton = new PictureButton
            {
                Location = new Point(createStrategyButton.Right, createStrategyButton.Top),
                Size = createStrategyButton.Size,
                Padding = new Padding(0, 5, 0, 0)
            };
            g3.createIndicatorButton.TextImageRelation = TextImageRelation.ImageAboveText;
            createIndicatorButton.Click += OnCreateIndicator;
            createIndicatorButton.MouseEnter += OnHoverEnter;
            createIndicatorButton.MouseLeave += OnHoverLeave;
            createPanel.Controls.Add(createIndicatorButton);

            var g4 = this;
            g4.createCustomColumnButton = new PictureButton
            {
                Location = new Point(createIndicatorButton.Right, createIndicatorButton.Top),
                Size = createIndicatorButton.Size,
                Padding = new Padding(0, 5, 0, 0)
            };
            g4.createCustomColumnButton.TextImageRelation = TextImageRelation.ImageAboveText;
            createCustomColumnButton.Click += OnCreateCustomColumn;
            createCustomColumnButton.MouseEnter += OnHoverEnter;
            createCustomColumnButton.MouseLeave += OnHoverLeave;
            // Hidden rather than omitted. It still receives theme images, text and hover wiring
            // like the others.
            createCustomColumnButton.Visible = ShowCustomColumn;
            createPanel.Controls.Add(createCustomColumnButton);

            var g5 = this;
            // Created but not added to any panel here. Its fixed spot at (8, 220) applies once
            // OnCreateModuleClick puts it on the create panel.
            g5.backStepButton = new PictureButton
            {
                Location = new Point(8, 220),
                Size = new Size(40, 17)
            };
            g5.backStepButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            backStepButton.Click += BackStepClick;
            backStepButton.MouseEnter += OnHoverEnter;
            backStepButton.MouseLeave += OnHoverLeave;
        }

        private void BackStepClick(object sender, EventArgs e)
        {
            // The button's parent is the create panel at this point, because OnCreateModuleClick
            // is the only place that adds it to a panel.
            var projectType = backStepButton.Parent;

            projectType.Visible = false;
            // Removing it leaves the button parentless, so the next create click adds it cleanly
            // again. It then shows the welcome panel in place of the hidden create panel.
            projectType.Controls.Remove(backStepButton);
            welcomePanel.Visible = true;
        }

        private void OnLoadModuleClick(object sender, EventArgs e)
        {
            // The dialog closes with OK only when the open dialog reports success. Otherwise the
            // welcome screen stays open so the user can choose again.
            if (BuilderManager.Instance.ShowOpenDialog())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void OnCreateModuleClick(object sender, EventArgs e)
        {
            // Attaches the back button to the create panel before swapping visibility, so it is
            // present when that panel first appears.
            createPanel.Controls.Add(backStepButton);
            welcomePanel.Visible = false;
            createPanel.Visible = true;
        }

        private void OnCreateIndicator(object sender, EventArgs e)
        {
            // The indicator button creates a module of type Indicator; the name and folder come
            // from that type.
            var projectName = GetNextProjectName(ProjectType.Indicator);
            // Item1 is the generated module name and Item2 is the folder the name was checked
            // against. Both go into the new module's info before the editor opens.
            BuilderManager.Instance.OpenModuleEditor(ModuleInfo.Create(ProjectType.Indicator, projectName.Item1, projectName.Item2));

            // Closing with OK signals to the caller that a module was opened. Closing the window
            // any other way leaves DialogResult unset.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void OnCreateStrategyClick(object sender, EventArgs e)
        {
            var projectName = GetNextProjectName(ProjectType.Strategy);
            BuilderManager.Instance.OpenModuleEditor(ModuleInfo.Create(ProjectType.Strategy, projectName.Item1,
                projectName.Item2));

            DialogResult = DialogResult.OK;
            Close();
        }

        private void OnCreateCustomColumn(object sender, EventArgs e)
        {
            // The custom column button creates a module of type CustomColumn.
            var projectName = GetNextProjectName(ProjectType.CustomColumn);
            BuilderManager.Instance.OpenModuleEditor(ModuleInfo.Create(ProjectType.CustomColumn, projectName.Item1,
                projectName.Item2));

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Returns the first name of the form TypeN whose TypeN.cs file does not exist in that
        /// type's project folder. The name is paired with the folder path. For example, if
        /// Strategy1.cs and Strategy2.cs exist, the result is ("Strategy3", folder).
        /// </summary>
        private static Tuple<string, string> GetNextProjectName(ProjectType projectType)
        {
            var projectsPath = ProjectPaths.GetProjectFolder(projectType);
            var projectName = projectType.ToString();

            var i = 1;
            while (File.Exists(Path.Combine(projectsPath, string.Format("{0}{1}.cs", projectName, i)))) i++;
            projectName += i;

            return new Tuple<string, string>(projectName, projectsPath);
        }

        private void OnHoverEnter(object sender, EventArgs e)
        {
            var pb = sender as PictureButton;

            if (pb == null)
                return;

            pb.ForeColor = Color.White;
            // Works for any of the six buttons because ThemeChanged has stored a hover image for
            // each. A sender that is not a PictureButton is ignored by the check above.
            pb.Image = hoverImages[pb];
        }

        private void OnHoverLeave(object sender, EventArgs e)
        {
            var pb = sender as PictureButton;

            if (pb == null)
                return;

            // The same grey that ThemeChanged gives every button at rest. Leaving hover restores
            // exactly the themed default look.
            pb.ForeColor = Color.FromArgb(156, 157, 160);
            pb.Image = defaultImages[pb];
        }

        #endregion


        protected override void OnVisibleChanged(EventArgs e)
        {
            // Pixels painted in the form's back colour become transparent. The key is re-read on
            // every visibility change, so it follows the current theme's BackColor.
            TransparencyKey = BackColor;
            base.OnVisibleChanged(e);

            // Brings the dialog to the front and gives it focus each time it becomes visible.
            if (Visible)
                Activate();
        }

        /// <summary>
        /// Обновление шрифтов в связи с изменением темы.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // The two choose side labels get the same title font through the chained assignment
            // just below. These three get it through the loop, so all five heading labels share
            // one font.
            var controls = new[] {chooseCenterLabel, welcomeRightLabel, welcomeLeftLabel};

            var controlsFont = chooseLeftLabel.Font = chooseRightLabel.Font = AppContext2.Instance.GetFonts().GetTitleFont();
            foreach (var textControl in controls)
            {
                textControl.Font = controlsFont;
            }

            // Colours follow the same reversed-order rule as Localize. The product name always
            // lands in teal and the surrounding words in the theme's text colour, whichever label
            // holds them.
            var reversed = Localizer.IsReversedWordOrder();
            var teal = Color.FromArgb(63, 167, 222);
            var grey = AppContext2.Instance.ThemeColors.Colors.TextBox_ForeGround_Color;
            welcomeLeftLabel.CustomForeColor = reversed ? teal : grey; //"To"
            welcomeRightLabel.CustomForeColor = reversed ? grey : teal; // EvoCode!
            chooseLeftLabel.CustomForeColor = chooseRightLabel.CustomForeColor = grey;
            chooseCenterLabel.CustomForeColor = teal;
            // Indexer assignment replaces existing entries, so calling ThemeChanged again on a
            // theme change swaps images in place and does not fail on duplicate keys.
            defaultImages[createModuleButton] = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.welcomeScreen.create_module_default.png", false);
            defaultImages[loadModuleButton] = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.welcomeScreen.import_module_default.png", false);
            defaultImages[createStrategyButton] = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.welcomeScreen.strategy_default.png", false);
            defaultImages[createIndicatorButton] = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.welcomeScreen.indicator_default.png", false);
            // Both custom column images are scaled to 31 by 26 pixels before storing. Its default
            // and hover states therefore keep the same size.
            defaultImages[createCustomColumnButton] = ImageScaler.ResizeImage(AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.welcomeScreen.custom_column_default.png", false), 31, 26);
            defaultImages[backStepButton] = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.welcomeScreen.back_step_default.png", false);

            hoverImages[createModuleButton] = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.welcomeScreen.create_module_hover.png", false);
            hoverImages[loadModuleButton] = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.welcomeScreen.import_module_hover.png", false);
            hoverImages[createStrategyButton] = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.welcomeScreen.strategy_hover.png", false);
            hoverImages[createIndicatorButton] = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.welcomeScreen.indicator_hover.png", false);
            hoverImages[createCustomColumnButton] = ImageScaler.ResizeImage(AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.welcomeScreen.custom_column_hover.png", false), 31, 26);
            hoverImages[backStepButton] = AppContext2.Instance.ThemeColors.GetBitmap("j_evocode.welcomeScreen.back_step_hover.png", false);
            // Resets every button to its resting image, grey text and current button font. A
            // button under the pointer during a theme change shows its default image until the
            // next hover.
            foreach (var kvp in defaultImages)
            {
                kvp.Key.Image = kvp.Value;
                kvp.Key.ForeColor = Color.FromArgb(156, 157, 160);
                kvp.Key.Font = AppContext2.Instance.GetFonts().GetButtonFont();
            }
        }

        /// <summary>
        /// Вызывается для обновления локализации формы.
        /// </summary>
        public void Localize()
        {
            // The custom column button takes its text from the builder key that the static
            // constructor also uses to decide its visibility. The other buttons use
            // screen-specific keys.
            createModuleButton.Text = Charting.Localization2.Translate("screen.EvoCodeWelcomeScreen.createModuleButton");
            loadModuleButton.Text = Charting.Localization2.Translate("screen.EvoCodeWelcomeScreen.loadModuleButton");
            createIndicatorButton.Text = Charting.Localization2.Translate("screen.EvoCodeWelcomeScreen.createIndicatorButton");
            createStrategyButton.Text = Charting.Localization2.Translate("screen.EvoCodeWelcomeScreen.createStrategyButton");
            createCustomColumnButton.Text = Charting.Localization2.Translate("builder.createprojectform.Customcolumn");
            backStepButton.Text = Charting.Localization2.Translate("screen.EvoCodeWelcomeScreen.backStepButton");

            // The window title and the centre choose label are never translated.
            const string evoCode = "EvoCode";
            Text = evoCode;

            var reversed = Localizer.IsReversedWordOrder();
            // In reversed word order, the name with its exclamation mark moves to the
            // right-aligned left label and the translated greeting to the right label. The choose
            // labels swap the same way below.
            welcomeLeftLabel.Text = reversed ? evoCode + "!" : Charting.Localization2.Translate("screen.EvoCodeWelcomeScreen.welcomeTo");
            welcomeRightLabel.Text = reversed ? Charting.Localization2.Translate("screen.EvoCodeWelcomeScreen.welcomeTo") : "EvoCode!";
            chooseLeftLabel.Text = reversed ? Charting.Localization2.Translate("screen.EvoCodeWelcomeScreen.ModuleType") : Charting.Localization2.Translate("screen.EvoCodeWelcomeScreen.Choose");
            chooseRightLabel.Text = reversed ? Charting.Localization2.Translate("screen.EvoCodeWelcomeScreen.Choose") : Charting.Localization2.Translate("screen.EvoCodeWelcomeScreen.ModuleType");
            chooseCenterLabel.Text = evoCode;
        }

        /// <summary>
        /// Only the components container is disposed here. Child panels, labels and buttons are
        /// disposed by the base form through its Controls collection, as long as they are attached.
        /// The back button is attached only while the create panel is in use.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Компоненты формы

        /// <summary>
        /// Builds both panels and their title rows. Layout is suspended while properties are set
        /// and resumed at the end, so docking is worked out once rather than after each assignment.
        /// </summary>
        private void InitializePanelComponent()
        {
            welcomePanel = new Panel();
            welcomeLabelPanel = new Panel();
            welcomeRightLabel = new AdvancedLabel();
            welcomeLeftLabel = new AdvancedLabel();
            createPanel = new Panel();
            chooseModuleTypeLabelPanel = new Panel();
            chooseCenterLabel = new AdvancedLabel();
            chooseRightLabel = new AdvancedLabel();
            chooseLeftLabel = new AdvancedLabel();
            welcomePanel.SuspendLayout();
            welcomeLabelPanel.SuspendLayout();
            createPanel.SuspendLayout();
            chooseModuleTypeLabelPanel.SuspendLayout();
            SuspendLayout();
            // 
            // welcomePanel
            // 
            welcomePanel.Controls.Add(welcomeLabelPanel);
            // Both panels fill the form. Only one is visible at a time, switched by the create and
            // back handlers.
            welcomePanel.Dock = DockStyle.Fill;
            welcomePanel.Location = new Point(0, 0);
            welcomePanel.Name = "welcomePanel";
            welcomePanel.Size = new Size(398, 269);
            welcomePanel.TabIndex = 0;
            // 
            // welcomeLabelPanel
            // 
            welcomeLabelPanel.Controls.Add(welcomeRightLabel);
            // welcomeRightLabel is added before welcomeLeftLabel. The left-docked label is
            // therefore laid out first, and the Fill label takes the remaining 398 − 198 = 200
            // pixels.
            welcomeLabelPanel.Controls.Add(welcomeLeftLabel);
            welcomeLabelPanel.Location = new Point(0, 52);
            welcomeLabelPanel.Name = "welcomeLabelPanel";
            welcomeLabelPanel.Size = new Size(398, 25);
            welcomeLabelPanel.TabIndex = 0;
            // 
            // welcomeRightLabel
            // 
            welcomeRightLabel.CustomBackColor = Color.Empty;
            welcomeRightLabel.CustomForeColor = Color.Empty;
            welcomeRightLabel.CustomShadowColor = Color.Empty;
            welcomeRightLabel.Dock = DockStyle.Fill;
            welcomeRightLabel.Location = new Point(198, 0);
            welcomeRightLabel.Name = "welcomeRightLabel";
            welcomeRightLabel.ShowToolTip = false;
            welcomeRightLabel.Size = new Size(200, 25);
            welcomeRightLabel.TabIndex = 1;
            welcomeRightLabel.Text = "welcomeRightLabel";
            welcomeRightLabel.TextAlign = ContentAlignment.MiddleLeft;
            welcomeRightLabel.TextAlignment = StringAlignment.Near;
            welcomeRightLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // welcomeLeftLabel
            // 
            welcomeLeftLabel.CustomBackColor = Color.Empty;
            welcomeLeftLabel.CustomForeColor = Color.Empty;
            welcomeLeftLabel.CustomShadowColor = Color.Empty;
            welcomeLeftLabel.Dock = DockStyle.Left;
            welcomeLeftLabel.Location = new Point(0, 0);
            welcomeLeftLabel.Name = "welcomeLeftLabel";
            welcomeLeftLabel.ShowToolTip = false;
            welcomeLeftLabel.Size = new Size(198, 25);
            welcomeLeftLabel.TabIndex = 0;
            welcomeLeftLabel.Text = "welcomeLeftLabel";
            welcomeLeftLabel.TextAlign = ContentAlignment.MiddleRight;
            welcomeLeftLabel.TextAlignment = StringAlignment.Far;
            welcomeLeftLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // createPanel
            // 
            createPanel.Controls.Add(chooseModuleTypeLabelPanel);
            createPanel.Dock = DockStyle.Fill;
            createPanel.Location = new Point(0, 0);
            createPanel.Name = "createPanel";
            createPanel.Size = new Size(398, 269);
            createPanel.TabIndex = 1;
            // The create panel starts hidden, so the welcome panel is what the dialog first shows.
            createPanel.Visible = false;
            // 
            // chooseModuleTypeLabelPanel
            // 
            chooseModuleTypeLabelPanel.Controls.Add(chooseCenterLabel);
            chooseModuleTypeLabelPanel.Controls.Add(chooseRightLabel);
            chooseModuleTypeLabelPanel.Controls.Add(chooseLeftLabel);
            chooseModuleTypeLabelPanel.Location = new Point(0, 52);
            chooseModuleTypeLabelPanel.Name = "chooseModuleTypeLabelPanel";
            chooseModuleTypeLabelPanel.Size = new Size(398, 25);
            chooseModuleTypeLabelPanel.TabIndex = 0;
            // 
            // chooseCenterLabel
            // 
            chooseCenterLabel.CustomBackColor = Color.Empty;
            chooseCenterLabel.CustomForeColor = Color.Empty;
            chooseCenterLabel.CustomShadowColor = Color.Empty;
            chooseCenterLabel.Dock = DockStyle.Fill;
            chooseCenterLabel.Location = new Point(147, 0);
            chooseCenterLabel.Name = "chooseCenterLabel";
            chooseCenterLabel.ShowToolTip = false;
            chooseCenterLabel.Size = new Size(75, 25);
            chooseCenterLabel.TabIndex = 2;
            chooseCenterLabel.Text = "EvoCode";
            chooseCenterLabel.TextAlign = ContentAlignment.MiddleCenter;
            chooseCenterLabel.TextAlignment = StringAlignment.Center;
            chooseCenterLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // chooseRightLabel
            // 
            chooseRightLabel.CustomBackColor = Color.Empty;
            chooseRightLabel.CustomForeColor = Color.Empty;
            chooseRightLabel.CustomShadowColor = Color.Empty;
            chooseRightLabel.Dock = DockStyle.Right;
            chooseRightLabel.Location = new Point(222, 0);
            chooseRightLabel.Name = "chooseRightLabel";
            chooseRightLabel.ShowToolTip = false;
            chooseRightLabel.Size = new Size(176, 25);
            chooseRightLabel.TabIndex = 1;
            chooseRightLabel.Text = "advancedLabel2";
            chooseRightLabel.TextAlign = ContentAlignment.MiddleLeft;
            chooseRightLabel.TextAlignment = StringAlignment.Near;
            chooseRightLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // chooseLeftLabel
            // 
            chooseLeftLabel.CustomBackColor = Color.Empty;
            chooseLeftLabel.CustomForeColor = Color.Empty;
            chooseLeftLabel.CustomShadowColor = Color.Empty;
            chooseLeftLabel.Dock = DockStyle.Left;
            chooseLeftLabel.Location = new Point(0, 0);
            chooseLeftLabel.Name = "chooseLeftLabel";
            chooseLeftLabel.ShowToolTip = false;
            chooseLeftLabel.Size = new Size(147, 25);
            chooseLeftLabel.TabIndex = 0;
            chooseLeftLabel.Text = "advancedLabel1";
            chooseLeftLabel.TextAlign = ContentAlignment.MiddleRight;
            chooseLeftLabel.TextAlignment = StringAlignment.Far;
            chooseLeftLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // EvoCodeWelcomeScreen
            // 
            AutoScaleDimensions = new SizeF(7F, 18F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(401, 270);
            // createPanel is added before welcomePanel. Each starts with its own Visible setting,
            // and only the welcome panel is visible at first.
            Controls.Add(createPanel);
            Controls.Add(welcomePanel);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Name = "EvoCodeWelcomeScreen";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "EvoCodeWelcomeScreen";
            // Layout is resumed in the reverse order of nesting with no immediate re-layout. The
            // form's own ResumeLayout lays out the whole tree once.
            welcomePanel.ResumeLayout(false);
            welcomeLabelPanel.ResumeLayout(false);
            createPanel.ResumeLayout(false);
            chooseModuleTypeLabelPanel.ResumeLayout(false);
            ResumeLayout(false);

        }

        #endregion

    }
}
