using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using dock = Docking2;

namespace RssManagement
{
    public partial class WorkspaceForm
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private IContainer components = null;

        private Docking2.ChartEventSource dockManager;

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkspaceForm));
            dockManager = new Docking2.ChartEventSource();
            SuspendLayout();
            // 
            // dockManager
            // 
            dockManager.Dock = DockStyle.Fill;
            dockManager.DocumentMode = dock.DockMode.FillDocumentContainer;
            dockManager.StyleMode = dock.DockStyleMode.VsNet2005;
            dockManager.BackgroundImageLayout = ImageLayout.Center;
            dockManager.Location = new Point(0, 25);
            dockManager.Name = "dockManager";
            dockManager.Size = new Size(609, 407);

            {
                var DockingManagerLightColorScheme = new Docking2.DockTheme();


                var CaptionNormalStateColorScheme = new Docking2.DockGroupTheme();
                {
                    var CaptionNormalFocusedState = new dock.ColorPair();
                    {
                        var Start = SystemColors.ControlLight;
                        var End = SystemColors.ControlLight;

                        CaptionNormalFocusedState.StartColor = Start;
                        CaptionNormalFocusedState.EndColor = End;
                    }

                    CaptionNormalStateColorScheme.Focused = CaptionNormalFocusedState;


                    var CaptionNormalUnFocusedState = new Docking2.ColorSet();
                    {
                        var Start = SystemColors.Control;
                        var End = SystemColors.Control;
                        var Text = SystemColors.ControlDarkDark;

                        CaptionNormalUnFocusedState.StartColor = Start;
                        CaptionNormalUnFocusedState.EndColor = End;
                        CaptionNormalUnFocusedState.TextColor = Text;
                    }

                    CaptionNormalStateColorScheme.Unfocused = CaptionNormalUnFocusedState;


                    DockingManagerLightColorScheme.Group = CaptionNormalStateColorScheme;
                }


                var TabColorScheme = new Docking2.TabTheme();


                var CaptionMouseOverStateColorScheme = new Docking2.TabStateTheme();
                {
                    var CaptionMouseOverFocusedState = new Docking2.ColorSet();
                    {
                        var Start = SystemColors.ControlLightLight;
                        var End = SystemColors.ControlLightLight;
                        var Text = SystemColors.ControlText;

                        CaptionMouseOverFocusedState.StartColor = Start;
                        CaptionMouseOverFocusedState.EndColor = End;
                        CaptionMouseOverFocusedState.TextColor = Text;
                    }

                    CaptionMouseOverStateColorScheme.Selected = CaptionMouseOverFocusedState;


                    var CaptionMouseOverUnFocusedState = new dock.ColorPair();
                    {
                        var Start = SystemColors.Control;
                        var End = SystemColors.Control;

                        CaptionMouseOverUnFocusedState.StartColor = Start;
                        CaptionMouseOverUnFocusedState.EndColor = End;
                    }

                    CaptionMouseOverStateColorScheme.Normal = CaptionMouseOverUnFocusedState;


                    var CaptionMouseOverHoverState = new Docking2.ColorSet();
                    {
                        var Start = SystemColors.ControlLight;
                        var End = SystemColors.ControlLight;
                        var Text = SystemColors.ControlText;

                        CaptionMouseOverHoverState.StartColor = Start;
                        CaptionMouseOverHoverState.EndColor = End;
                        CaptionMouseOverHoverState.TextColor = Text;
                    }

                    CaptionMouseOverStateColorScheme.Hot = CaptionMouseOverHoverState;


                    TabColorScheme.States = CaptionMouseOverStateColorScheme;
                }


                var DockIndicatorColorScheme = new Docking2.CaptionTheme();
                {
                    var DockIndicatorActive = new Docking2.ColorSet();
                    {
                        var Start = SystemColors.ActiveCaption;
                        var End = SystemColors.GradientActiveCaption;
                        var Text = SystemColors.ActiveCaptionText;

                        DockIndicatorActive.StartColor = Start;
                        DockIndicatorActive.EndColor = End;
                        DockIndicatorActive.TextColor = Text;
                        DockIndicatorActive.GradientMode = LinearGradientMode.Vertical;
                    }

                    DockIndicatorColorScheme.Active = DockIndicatorActive;


                    var DockIndicatorInactive = new Docking2.ColorSet();
                    {
                        var Start = SystemColors.Control;
                        var End = SystemColors.Control;
                        var Text = SystemColors.ControlText;

                        DockIndicatorInactive.StartColor = Start;
                        DockIndicatorInactive.EndColor = End;
                        DockIndicatorInactive.TextColor = Text;
                    }

                    DockIndicatorColorScheme.Selected = DockIndicatorInactive;


                    var DockIndicatorHover = new dock.ColorPair();
                    {
                        var Start = SystemColors.ControlLight;
                        var End = SystemColors.ControlLight;

                        DockIndicatorHover.StartColor = Start;
                        DockIndicatorHover.EndColor = End;
                    }

                    DockIndicatorColorScheme.Normal = DockIndicatorHover;


                    var DockIndicatorDocumentSelection = new Docking2.ColorSet();
                    {
                        var Start = SystemColors.InactiveCaption;
                        var End = SystemColors.GradientInactiveCaption;
                        var Text = SystemColors.InactiveCaptionText;

                        DockIndicatorDocumentSelection.StartColor = Start;
                        DockIndicatorDocumentSelection.EndColor = End;
                        DockIndicatorDocumentSelection.TextColor = Text;
                        DockIndicatorDocumentSelection.GradientMode = LinearGradientMode.Vertical;
                    }

                    DockIndicatorColorScheme.Highlighted = DockIndicatorDocumentSelection;


                    var DockIndicatorBorder = new Docking2.ColorSet();
                    {
                        var Start = Color.Transparent;
                        var End = Color.Transparent;
                        var Text = SystemColors.ControlDarkDark;

                        DockIndicatorBorder.StartColor = Start;
                        DockIndicatorBorder.EndColor = End;
                        DockIndicatorBorder.TextColor = Text;
                    }

                    DockIndicatorColorScheme.Hot = DockIndicatorBorder;


                    TabColorScheme.Caption = DockIndicatorColorScheme;
                }


                DockingManagerLightColorScheme.Tabs = TabColorScheme;


                dockManager.Theme = DockingManagerLightColorScheme;
            }
            dockManager.TabIndex = 54;
            // 
            // WorkSpaceForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            ClientSize = new Size(609, 432);
            Controls.Add(dockManager);
            StartPosition = FormStartPosition.Manual;
            Name = "WorkSpaceForm";
            Text = "WorkSpaceForm";
            ResumeLayout(false);
        }

        #endregion
    }
}
