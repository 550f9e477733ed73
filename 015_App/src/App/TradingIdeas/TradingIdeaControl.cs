using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using System.Drawing;
using OrderEntry;
using cf;
using cr;
using Panels;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.CompositeElement;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.CompositeElement.User;
using com.TalnoNor.Trading.controls.element;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using LorbeVik.Cache.Instruments;
using cx;
using ce;
using AppSettings;
using Localization;
using Theming;
using RssManagement;
using Calendar;

namespace App.TradingIdeas
{
    [ControlName("TradingIdeaControl")]
    public class TradingIdeaControl : UserControl, ICollapsibleItem, IUIThemeable, ILocalizable, IContentControl, ITypedItem<InstrumentTypeEnum>
    {
        private static Color backgroundAlt;
        private static Color backgroundHover;
        private static Color backgroundHoverColor;
        private static Pen borderPen;
        private static Color AttForeColor;
        private static Color HoverExtColor;
        private static Color DefaultExtForeColor;

        private readonly string guid;
        private bool collapsed;
        private bool canRemoveCollapsed;
        private int expandedY;
        private readonly ICollapsibleHost parentInsideControl;
        private ChartControl tradingIdeaInfo;
        private CommentControl tradingIdeaPanel;
        private TradingIdeaAdvancedOrderEntry tradingIdeaButton;
        private AttachmentLink tradingIdeaLink;
        private AttachmentLink tradingIdeaAttachment;
        private readonly AppContext2.AppContext mainApp;
        private bool requireUpdateEvents;
        private readonly bool canRemoveExpanded;
        private bool mouseOverControl;
        private TradingSignal tradingIdea;

        private System.ComponentModel.IContainer components = null;
        private CreatorPictureBox ideaCreatorPictureBox;
        private AdvancedLabel labelTitle;
        private AdvancedLabel labelName;
        private AdvancedLabel labelCompanyName;
        private AdvancedLabel labelSymbol;
        private PictureBox buySellPictureBox;
        private AdvancedLabel labelComment;
        private LifeTimeLabel labelLifetime;
        private AdvancedPanel panelSeparator;
        private AdvancedButton btnRemoveIdea;

        public string Guid => guid;
        public event Action<ICollapsibleItem> CollapsedStateChanged;

        public bool Collapsed
        {
            get => collapsed;
            set
            {
                try
                {
                    PanelLayout.RedrawEnabled = false;
                    User32.LockWindowUpdate(this);

                    if (collapsed == value) return;

                    collapsed = value;
                    SetContentToState();
                    Height = collapsed ? CollapsedHeight : ExpandedHeight;
                    UpdateControls();

                    CollapsedStateChanged?.Invoke(this);
                    parentInsideControl?.UpdateHeigh(this, true);
                }
                catch
                {
                }
                finally
                {
                    User32.UnlockWindowUpdate(this);
                    parentInsideControl?.InvalidateParent();
                    PanelLayout.RedrawEnabled = true;
                }
            }
        }

        public int CollapsedHeight => 110;

        public int ExpandedHeight
        {
            get
            {
                int controlHeight = 0;
                if (tradingIdeaAttachment != null || tradingIdeaLink != null) controlHeight = tradingIdeaAttachment != null ? tradingIdeaAttachment.Height : tradingIdeaLink.Height;
                return expandedY + (tradingIdeaPanel != null ? tradingIdeaPanel.Height : 0) +
                       tradingIdeaButtonsY + controlHeight;
            }
        }

        public bool CanRemoveExpanded => canRemoveExpanded;
        public bool CanRemoveCollapsed { get => canRemoveCollapsed;
            set
            {
                canRemoveCollapsed = value;
                if (tradingIdeaButton != null && canRemoveCollapsed) tradingIdeaButton.IsIdeaRemoved = canRemoveCollapsed;
                if (tradingIdea != null) tradingIdea.mustUpdated = Utils.DateTimeNow();
                requireUpdateEvents = true;
            }
        }

        private int tradingIdeaButtonsY
        {
            get { return !canRemoveExpanded ? tradingIdeaButton != null && tradingIdeaButton.IsProductAllowed ? 210 : 150 : 66; }
        }

        private bool isMouseOverControl
        {
            get => mouseOverControl;
            set
            {
                mouseOverControl = value;
                this.BackColor = mouseOverControl ? backgroundHoverColor : calcBackGroundColor();
            }
        }

        public TradingSignal Idea
        {
            get => tradingIdea;
            set
            {
                tradingIdea = value;
                var picUrl = mainApp.Terminal.DCache.AccountCache.GetAllAccounts().Where(x => x.Login == tradingIdea.LoginAnalyst);
                if (picUrl.Count() != 1) return;
                var account = picUrl.First();
                labelTitle.Text = tradingIdea.TitleIdeas();
                labelName.Text = account.AccountFirstLastName();
                labelCompanyName.Text = account.CompanyName();
                labelSymbol.Text = tradingIdea.TradingInstrument() != null ? tradingIdea.TradingInstrument().DisplayName : "";
                labelComment.Text = tradingIdea.Comment();
                this.BackColor = calcBackGroundColor();

                var picture = account.UserPictureIconCol_218_0();

                if (picture != null)
                {
                    ideaCreatorPictureBox.Image = picture;
                }
                else
                {
                    var icon = Localizer.GetIcon("resources.Icon.ico");
                    if (icon != null) ideaCreatorPictureBox.Image = icon.ToBitmap();
                }

                setBuySellIcon();
                Tick();
                requireUpdateEvents = true;
                UpdateControls();
            }
        }

        public InstrumentTypeEnum Type => (Idea.TradingInstrument().CFD) ? InstrumentTypeEnum.CFD : Idea.TradingInstrument().InstrType;

        internal TradingIdeaControl(ICollapsibleHost parentInsideControl, AppContext2.AppContext app)
        {
            collapsed = true;
            expandedY = 300;
            guid = UniqueId.Create();
            DoubleBuffered = true;
            ResizeRedraw = true;
            mainApp = app;
            canRemoveExpanded = mainApp.Terminal.HasPermission("FUNCTION_TRADING_IDEAS_ANALYST");
            initParameter();
            this.labelTitle.WordWrap = false;
            this.labelName.WordWrap = false;
            this.labelCompanyName.WordWrap = false;
            this.labelSymbol.WordWrap = false;

            btnRemoveIdea.Visible = false;
            btnRemoveIdea.Click += btnRemoveIdea_Click;
            this.parentInsideControl = parentInsideControl;
            this.Height = CollapsedHeight;
            ThemeChanged();
            Localize();
            UpdateControls();

            this.Click += OnActiveChanged;
            this.MouseEnter += TradingIdeaControl_MouseLeave;
            this.MouseLeave += TradingIdeaControl_MouseLeave;
        }

        static TradingIdeaControl()
        {
            ThemeManager.Current2().AddThemeChangedHandler(new ThemeChangedHandler(addBackgroundColor));
            addBackgroundColor();
        }

        private void SetContentToState()
        {
            if (collapsed) HideDetails();
            else ShowDetails();
            ThemeChanged();
        }

        private void ShowDetails()
        {
            labelComment.Visible = false;
            btnRemoveIdea.Visible = canRemoveExpanded;

            this.BackColor = backgroundAlt;

            SuspendLayout();

            // TradingIdeaInfo - start
            tradingIdeaInfo = new ChartControl(mainApp);
            tradingIdeaInfo.Location = new Point(7, 60);
            tradingIdeaInfo.Size = new Size(this.Width - 23, 195);
            tradingIdeaInfo.AccountChanged += tradingIdeaButton_Changed_Account;
            this.Controls.Add(tradingIdeaInfo);
            // TradingIdeaInfo - end

            int attacX = tradingIdeaInfo.Left;
            int tradingButtonsY;
            if (!string.IsNullOrEmpty(tradingIdea.IdeaAttachmentName))
            {
                tradingIdeaAttachment = new AttachmentLink();
                string path = ImageExtensions.GetDownloadedFilePath(tradingIdea.IdeaAttachmentName);
                if (!string.IsNullOrEmpty(path))
                {
                    tradingIdeaAttachment.ImagePath = path;
                }
                else
                {
                    DownloadAndLoad(tradingIdea.IdeaAttachmentName, SetAttachmentPath);
                }
                tradingIdeaAttachment.SetSizes(68, 20, 115, 19);
                tradingIdeaAttachment.LinkClicked += TradingIdeaAttachment_LinkClicked;
                tradingIdeaAttachment.Location = new Point(attacX, tradingIdeaInfo.Bottom - 30);
                tradingIdeaAttachment.Text = Localizer.GetString("panel.tradingIdeasV2.Attachment");
                tradingIdeaAttachment.BackColor = backgroundAlt;
                attacX = tradingIdeaAttachment.Right + 3;
                this.Controls.Add(tradingIdeaAttachment);
            }
            if (!string.IsNullOrEmpty(tradingIdea.IdeaLink))
            {
                tradingIdeaLink = new AttachmentLink();
                string path = ImageExtensions.GetDownloadedFilePath(tradingIdea.IdeaLink);
                if (!string.IsNullOrEmpty(path))
                {
                    tradingIdeaLink.ImagePath = path;
                }
                else
                {
                    DownloadAndLoad(tradingIdea.IdeaLink, SetScreenPath);
                }
                tradingIdeaLink.SetSizes(45, 20, 93, 19);
                tradingIdeaLink.LinkClicked += TradingIdeaLink_LinkClicked;
                tradingIdeaLink.BackColor = backgroundAlt;
                tradingIdeaLink.Location = new Point(attacX, tradingIdeaInfo.Bottom - 30);
                tradingIdeaLink.Text = Localizer.GetString("panel.tradingIdeasV2.Screen");
                this.Controls.Add(tradingIdeaLink);
            }
            if (tradingIdeaAttachment != null || tradingIdeaLink != null)
            {
                tradingButtonsY = tradingIdeaInfo.Bottom + 23;
            }
            else
            {
                tradingButtonsY = tradingIdeaInfo.Bottom;
            }

            // TradingIdeaPanel - start
            tradingIdeaPanel = new CommentControl(this.tradingIdea);
            tradingIdeaPanel.Location = new Point(7, tradingButtonsY);
            tradingIdeaPanel.Size = new Size(this.Width - 23, 100);
            tradingIdeaPanel.SetExecutedChagedEvent += tradingIdeaPanel_ExecutedChanged;
            this.Controls.Add(tradingIdeaPanel);
            // TradingIdeaPanel - end

            // Buttons - start
            tradingIdeaButton = new TradingIdeaAdvancedOrderEntry(mainApp);
            tradingIdeaButton.Location = new Point(7, tradingIdeaPanel.Bottom + 5);
            tradingIdeaButton.Size = new Size(this.Width - 23, tradingIdeaButtonsY);

            this.Controls.Add(tradingIdeaButton);
            // Buttons - end

            panelSeparator.Height = 9;

            ResumeLayout(false);

            tradingIdea.InitView(false,false);
            tradingIdeaPanel.Signal = tradingIdea;
            tradingIdeaInfo.IdeaSignal = tradingIdea;
            tradingIdeaButton.Idea = tradingIdea;
            this.Size = new Size(this.Width, tradingIdeaButton.Bottom + 5);
        }

        private void HideDetails()
        {
            if (tradingIdeaInfo != null)
            {
                try
                {
                    this.Controls.Remove(tradingIdeaInfo);
                    tradingIdeaInfo.AccountChanged -= tradingIdeaButton_Changed_Account;
                    tradingIdeaInfo.Dispose();
                    tradingIdeaInfo = null;
                }
                catch
                {
                }
            }

            if (tradingIdeaLink != null)
            {
                try
                {
                    this.Controls.Remove(tradingIdeaLink);
                    tradingIdeaLink.LinkClicked -= TradingIdeaLink_LinkClicked;
                    tradingIdeaLink.Dispose();
                    tradingIdeaLink = null;
                }
                catch
                {
                }
            }

            if (tradingIdeaAttachment != null)
            {
                try
                {
                    this.Controls.Remove(tradingIdeaAttachment);
                    tradingIdeaAttachment.LinkClicked -= TradingIdeaAttachment_LinkClicked;
                    tradingIdeaAttachment.Dispose();
                    tradingIdeaAttachment = null;
                }
                catch
                {
                }
            }

            if (tradingIdeaPanel != null)
            {
                try
                {
                    this.Controls.Remove(tradingIdeaPanel);
                    tradingIdeaPanel.Dispose();
                    tradingIdeaPanel = null;
                }
                catch
                {
                }
            }

            if (tradingIdeaButton != null)
            {
                try
                {
                    this.Controls.Remove(tradingIdeaButton);
                    tradingIdeaButton.Dispose();
                    tradingIdeaButton = null;
                }
                catch
                {
                }
            }

            panelSeparator.Height = 0;

            btnRemoveIdea.Visible = false;
            labelComment.Visible = true;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (isMouseOverControl && borderPen != null)
            {
                Rectangle rect = e.ClipRectangle;
                rect.Width -= (int)borderPen.Width;
                rect.Height -= (int)borderPen.Width;

                e.Graphics.DrawRectangle(borderPen, this.ClientRectangle);
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            e.Control.Click += OnActiveChanged;
            e.Control.MouseEnter += ChildControl_MouseEnter;
            e.Control.MouseLeave += TradingIdeaControl_MouseLeave;
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            e.Control.Click -= OnActiveChanged;
            e.Control.MouseEnter -= ChildControl_MouseEnter;
            e.Control.MouseLeave -= TradingIdeaControl_MouseLeave;
            base.OnControlRemoved(e);
        }

        private void OnActiveChanged(object sender, EventArgs e)
        {
            if (Collapsed) Collapsed = !Collapsed;
        }

        private void ChildControl_MouseEnter(object sender, EventArgs e)
        {
            if (Collapsed) isMouseOverControl = true;
        }

        private void TradingIdeaControl_MouseLeave(object sender, EventArgs e)
        {
            if (this.Parent != null && Collapsed)
            {
                Rectangle bounds = this.Parent.RectangleToScreen(this.Bounds);
                bool contains = bounds.Contains(Cursor.Position);
                if (!contains) isMouseOverControl = false;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (Collapsed) isMouseOverControl = false;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            if (Collapsed) isMouseOverControl = true;
        }

        private void TradingIdeaLink_LinkClicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(tradingIdeaLink.ImagePath) && IsViewableFile(tradingIdeaLink.ImagePath)) Process.Start(tradingIdeaLink.ImagePath);
        }

        private void TradingIdeaAttachment_LinkClicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(tradingIdeaAttachment.ImagePath) && IsViewableFile(tradingIdeaAttachment.ImagePath))
                Process.Start(tradingIdeaAttachment.ImagePath);
        }

        private static bool IsViewableFile(string path)
        {
            string ext = Path.GetExtension(path);
            if (string.IsNullOrEmpty(ext)) return false;
            if (string.Equals(ext, ".pdf", StringComparison.OrdinalIgnoreCase)) return true;
            return System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders()
                .Any(c => !string.IsNullOrEmpty(c.FilenameExtension) && c.FilenameExtension.Split(';')
                    .Any(p => string.Equals(Path.GetExtension(p.Trim()), ext, StringComparison.OrdinalIgnoreCase)));
        }

        public void SetAttachmentPath(string path)
        {
            if (tradingIdeaAttachment != null && !this.IsDisposed && this.IsHandleCreated)
                this.Invoke(new Action(() =>
                {
                    tradingIdeaAttachment.ImagePath = path;
                }));
        }
        public void SetScreenPath(string path)
        {
            if (tradingIdeaLink != null && !this.IsDisposed && this.IsHandleCreated)
                this.Invoke(new Action(() =>
                {
                    tradingIdeaLink.ImagePath = path;
                }));
        }


        public async void DownloadAndLoad(string url, Action<string> action)
        {
            if (string.IsNullOrEmpty(url)) return;

            string extension = url.Split('.').LastOrDefault();
            var tempFilePath = GetTempFilePath(extension);
            var task = Task.Factory.StartNew(() => DownloadFile(url, tempFilePath, null, FileKind.ExternalFile));
            string path = await task;
            if (!string.IsNullOrEmpty(path))
            {
                ImageExtensions.SaveDownloadedFile(url, path);
            }
            else
            {
                Utils.ExceptionLog($"File{url} wasn't loaded", EventSourceCode.Bitmap_Log);
            }
            action?.Invoke(path);
        }

        private static string GetTempFilePath(string ext)
        {
            string path = System.IO.Path.GetTempPath();
            string fileName = System.IO.Path.ChangeExtension(System.IO.Path.GetRandomFileName(), ext);

            return System.IO.Path.Combine(path, fileName);
        }

        private string DownloadFile(string url, string path, WaitCallback downloadHandler, FileKind evType)
        {
            if (FileDownloader.Download(url, path, downloadHandler, evType)) return path;
            return String.Empty;
        }

        private void tradingIdeaPanel_ExecutedChanged()
        {
            parentInsideControl?.UpdateHeigh(this, !collapsed);
            Height = collapsed ? CollapsedHeight : ExpandedHeight;
            UpdateControls();
        }
        private void tradingIdeaButton_Changed_Account(Account account)
        {
            tradingIdeaButton?.SetAccount(account.ToString());
        }
        private void btnRemoveIdea_Click(object sender, EventArgs e)
        {
            if (Utils.ShowMessageBoxes)
            {
                string messageText = Localizer.GetString("panel.tradingIdeasV2.Confirmation.WantToDelete");
                string caption = Localizer.GetString("oeIdeas.confirmOrderDelete");
                if (AdvancedMessageBox.ShowWithNextCheck(messageText, caption, MessageBoxButtons.YesNo, ref Utils.ShowMessageBoxes, AdvancedMessageBoxIcon.Question, null, true, null) !=
                    DialogResult.Yes)
                    return;
            }
            mainApp.Terminal.DCache.AccountCache.RemoveOwn(this.tradingIdea);
        }

        private void setBuySellIcon()
        {
            bool yellowBackground = ThemeManager.Current2().CurrentTheme == ThemeCode.Night;
            bool sell = tradingIdea != null && tradingIdea.LocalIdeaId != 10000;

            if (sell)
            {
                labelSymbol.CustomForeColor = yellowBackground
                    ? Color.FromArgb(226, 0, 0)
                    : Color.FromArgb(186, 6, 6);
            }
            else
            {
                labelSymbol.CustomForeColor = yellowBackground
                    ? Color.FromArgb(51, 157, 230)
                    : Color.FromArgb(51, 157, 230);
            }

            buySellPictureBox.Image = sell
                ? ThemeManager.Current2().ThemePalette.GetBitmap("v_trading_ideas.symbol_sell.png", false)
                : ThemeManager.Current2().ThemePalette.GetBitmap("v_trading_ideas.symbol_buy.png", false);
        }

        public void UpdateControls()
        {
            try
            {
                int controlWidth = 490;
                int collapsedLeftMargin = 14;

                if (tradingIdea != null && tradingIdea.IsUnread())
                {
                    labelComment.Font = labelCompanyName.Font = labelSymbol.Font = ThemeManager.Current2().ThemePalette.Font_12px_bold;
                    labelLifetime.Font = ThemeManager.Current2().ThemePalette.Font_10px_bold;
                    labelTitle.Font = labelName.Font = ThemeManager.Current2().ThemePalette.Font_14px_bold;
                }
                else
                {
                    labelComment.Font = labelCompanyName.Font = labelSymbol.Font = ThemeManager.Current2().ThemePalette.Font_12px_regular;
                    labelTitle.Font = labelName.Font = ThemeManager.Current2().ThemePalette.Font_14px_regular;
                    labelLifetime.Font = ThemeManager.Current2().ThemePalette.Font_10px_regular;
                }

                if (parentInsideControl != null && parentInsideControl is Control)
                {
                    this.Width = ((Control)parentInsideControl).Width;
                }

                //ideaCreatorPictureBox
                if (this.Width < controlWidth)
                {
                    ideaCreatorPictureBox.Location = new Point(7, ideaCreatorPictureBox.Location.Y);
                }
                else
                {
                    ideaCreatorPictureBox.Location = new Point(this.Width / 2 - controlWidth / 2, ideaCreatorPictureBox.Location.Y);
                }

                //labelTitle, labelName, labelCompanyName, labelComment
                int titleX = (this.Width < controlWidth) ? 54 : (this.Width / 2 - controlWidth / 2) + 47;
                var tempLabel = labelTitle;
                var  tempLabel2 = labelName;
                    labelCompanyName.Left = labelComment.Left = tempLabel2.Left = tempLabel.Left = titleX;

                //buySellPictureBox
                int symbolX;
                if (this.Width > controlWidth)
                {
                    symbolX = ((this.Width - controlWidth) / 2) + controlWidth - buySellPictureBox.Width;
                }
                else
                {
                    symbolX = 7 + this.Width - collapsedLeftMargin - buySellPictureBox.Width;
                }

                if (symbolX < 75)
                {
                    symbolX = 75;
                }

                buySellPictureBox.Location = new Point(symbolX, buySellPictureBox.Location.Y);

                //labelSymbol
                
                int buyX = symbolX;
                if (buyX < 55)
                {
                    buyX = 55;
                }

                int labelSymbolWidth = CalcTextWeidth(labelSymbol);
                labelSymbol.Width = labelSymbolWidth;
                labelSymbol.Location = new Point(buyX - labelSymbol.Width, labelSymbol.Location.Y);

                //labelTitle
                labelTitle.Width = (this.Width >= controlWidth) ? buyX - labelTitle.Location.X : this.Width - (labelSymbolWidth + 80);

                //labelName, labelCompanyName, labelComment
                labelName.Width = labelCompanyName.Width = labelComment.Width = (this.Width < controlWidth) ? this.Width - 60 : controlWidth - 47;

                //labelLifetime
                labelLifetime.Location = new Point(((collapsed) ? titleX : ((this.Width < labelLifetime.Width + 5) ? 54 : (this.Width - controlWidth) / 2 + controlWidth / 2 - (labelLifetime.Width + 5) / 2)), this.Height - panelSeparator.Height - 23);
                if (tradingIdea != null)
                {
                    btnRemoveIdea.Location = new Point(labelLifetime.Location.X + labelLifetime.Width + 5,
                        this.Height - panelSeparator.Height - 26);
                    btnRemoveIdea.Width = 60;
                }

                if (collapsed) return;

                //TradingIdeaInfo
                if (tradingIdeaInfo != null)
                {
                    if (this.Width > controlWidth)
                    {
                        tradingIdeaInfo.Width = controlWidth;
                        tradingIdeaInfo.Location = new Point(this.Width / 2 - controlWidth / 2,
                            tradingIdeaInfo.Location.Y);
                    }
                    else
                    {
                        tradingIdeaInfo.Width = this.Width - collapsedLeftMargin;
                        tradingIdeaInfo.Location = new Point(7, tradingIdeaInfo.Location.Y);
                    }

                    tradingIdeaInfo.LayoutChildren();
                }

                //TradingIdeaAttachment TradingIdeaLink
                if (tradingIdeaAttachment != null && tradingIdeaInfo != null)
                {
                    tradingIdeaAttachment.Location = new Point(tradingIdeaInfo.Left, tradingIdeaInfo.Bottom);
                }

                if (tradingIdeaLink != null && tradingIdeaInfo != null)
                {
                    int attacX = tradingIdeaAttachment != null ? (tradingIdeaAttachment.Right + 3) : tradingIdeaInfo.Left;
                    tradingIdeaLink.Location = new Point(attacX, tradingIdeaInfo.Bottom);
                }

                //TradingIdeaPanel
                if (tradingIdeaPanel != null)
                {
                    int down = tradingIdeaInfo.Bottom;
                    if ((tradingIdeaLink != null || tradingIdeaAttachment != null))
                    {
                        down = tradingIdeaLink != null ? tradingIdeaLink.Bottom : tradingIdeaAttachment.Bottom;
                    }

                    if (this.Width > controlWidth)
                    {
                        tradingIdeaPanel.Width = controlWidth;
                        tradingIdeaPanel.Location = new Point((this.Width / 2 - controlWidth / 2), down);
                    }
                    else
                    {
                        tradingIdeaPanel.Width = this.Width - collapsedLeftMargin;
                        tradingIdeaPanel.Location = new Point(7, tradingIdeaPanel.Location.Y);
                    }

                    tradingIdeaPanel.RefreshContent();
                }

                if (tradingIdeaButton != null)
                {
                    tradingIdeaButton.Location = new Point(7, ExpandedHeight - tradingIdeaButtonsY - 30);
                    tradingIdeaButton.Size = new Size(this.Width - 23, tradingIdeaButtonsY);
                    tradingIdeaButton.Width = (this.Width - 23);

                    tradingIdeaButton.UpdateControls();
                }

                ideaCreatorPictureBox.Invalidate();
            }
            catch
            {
            }
            finally
            {
                requireUpdateEvents = false;
            }
        }

        private int CalcTextWeidth(AdvancedLabel label)
        {
            using (Graphics graphics = this.CreateGraphics())
            {
                SizeF textSize = graphics.MeasureString(label.Text, label.Font);

                return (int)Math.Ceiling(textSize.Width);
            }
        }

        public void SetShowLots(bool showLots)
        {
            tradingIdeaButton?.RefreshLots(showLots);
        }

        public virtual void Tick()
        {
            tradingIdeaButton?.Tick();
            if (tradingIdea == null) return;

            TimeSpan diffTime = tradingIdea.mustUpdated - Utils.DateTimeNow();
            if (diffTime > TimeSpan.Zero && !canRemoveCollapsed)
            {
                labelLifetime.Time = diffTime;
            }
            else
            {
                labelLifetime.Time = TimeSpan.Zero;
            }

            if (requireUpdateEvents) UpdateControls();
        }

        private void panel3_MouseClick(object sender, MouseEventArgs e)
        {
            if (!Collapsed) Collapsed = !Collapsed;
        }

        private void panel3_MouseLeave(object sender, EventArgs e)
        {

            panelSeparator.BackColor = ThemeManager.Current2().ThemePalette.RiskDetailsPanelBackgroundDefaultColor;
        }

        private void panel3_MouseEnter(object sender, EventArgs e)
        {
            panelSeparator.BackColor = ThemeManager.Current2().ThemePalette.RiskDetailsPanelBackgroundHoverColor;
        }

        public void ThemeChanged()
        {
            labelTitle.CustomForeColor = ThemeManager.Current2().ThemePalette.TradingIdeas_TradingIdeaControl_TitleForeColor;
            labelName.CustomForeColor = ThemeManager.Current2().ThemePalette.TradingIdeas_TradingIdeaControl_NameForeColor;
            labelCompanyName.CustomForeColor = ThemeManager.Current2().ThemePalette.TradingIdeas_TradingIdeaControl_CompanyForeColor;
            setBuySellIcon();

            panelSeparator.BackColor = ThemeManager.Current2().ThemePalette.RiskDetailsPanelBackgroundDefaultColor;
            panelSeparator.BackgroundImage =
                (Image)ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.icon_arrow_up_default.png", false);

            this.BackColor = calcBackGroundColor();
            labelLifetime.ForeBrush = ThemeManager.Current2().ThemePalette.TradingIdeas_TradingIdeaControl_LifeTimeForegroundBrush;
            labelLifetime.ExpiredBrush = ThemeManager.Current2().ThemePalette.TradingIdeas_TradingIdeaControl_LifeTimeExpiredBrush;

            labelLifetime.BackgroundBrush = ThemeManager.Current2().ThemePalette.ContentBackGroundColorBrush;

            tradingIdeaInfo?.ThemeChanged();
            tradingIdeaPanel?.ThemeChanged();
            tradingIdeaButton?.ThemeChanged();
            if (tradingIdeaAttachment != null)
            {
                bool isPdf = Path.GetExtension(tradingIdea.IdeaAttachmentName).ToLower() == ".pdf";

                var defaultImage =
                    isPdf
                    ? ThemeManager.Current2().ThemePalette.GetBitmap("v_trading_ideas.pdf_icon_default.png", false)
                    : ThemeManager.Current2().ThemePalette.GetBitmap("v_trading_ideas.jpeg_icon_default.png", false);

                var hoverImage =
                    isPdf
                    ? ThemeManager.Current2().ThemePalette.GetBitmap("v_trading_ideas.pdf_icon_hover.png", false)
                    : ThemeManager.Current2().ThemePalette.GetBitmap("v_trading_ideas.jpeg_icon_hover.png", false);

                tradingIdeaAttachment.SetDefaultAndHoverImage(defaultImage, hoverImage);
                tradingIdeaAttachment.Font = ThemeManager.Current2().ThemePalette.Font_10_25px_regular;
                tradingIdeaAttachment.LinkDefaultForeColor = AttForeColor;
                tradingIdeaAttachment.SetLinkHoverAndNormalColors(DefaultExtForeColor, HoverExtColor);
            }

            if (tradingIdeaLink != null)
            {
                var defaultImage = ThemeManager.Current2().ThemePalette.GetBitmap("v_trading_ideas.jpeg_icon_default.png", false);
                var hoverImage = ThemeManager.Current2().ThemePalette.GetBitmap("v_trading_ideas.jpeg_icon_hover.png", false);

                tradingIdeaLink.SetDefaultAndHoverImage(defaultImage, hoverImage);
                tradingIdeaLink.Font = ThemeManager.Current2().ThemePalette.Font_10_25px_regular;
                tradingIdeaLink.LinkDefaultForeColor = AttForeColor;
                tradingIdeaLink.SetLinkHoverAndNormalColors(DefaultExtForeColor, HoverExtColor);
            }
        }

        private static void addBackgroundColor()
        {
            backgroundAlt = ThemeManager.Current2().ThemePalette.ContentBackGroundColor;
            backgroundHover = ThemeManager.Current2().ThemePalette.TradingIdeas_TradingIdeaControl_NotSeenBackgroundColor;
            backgroundHoverColor = ThemeManager.Current2().ThemePalette.TradingIdeas_TradingIdeaControl_HoverBackColor;
            borderPen?.Dispose();
            borderPen = new Pen(ThemeManager.Current2().ThemePalette.ContentBackGroundColor, 2f);
            AttForeColor = ThemeManager.Current2().ThemePalette.TradingIdeas_TradingIdeaControl_AttachmentForeColor;
            HoverExtColor = ThemeManager.Current2().ThemePalette.TradingIdeas_TradingIdeaControl_AttachmentExtHoverForeColor;
            DefaultExtForeColor = ThemeManager.Current2().ThemePalette.TradingIdeas_TradingIdeaControl_AttachmentExtDefaultForeColor;
        }

        public void Localize()
        {
            tradingIdeaInfo?.Localize();
            labelLifetime?.UpdateByCulture();
            tradingIdeaPanel?.Localize();
            tradingIdeaButton?.Localize();
            if (tradingIdeaLink != null)
            {
                tradingIdeaLink.Text = Localizer.GetString("panel.tradingIdeasV2.Screen");
            }
            if (tradingIdeaAttachment != null)
            {
                tradingIdeaAttachment.Text = Localizer.GetString("panel.tradingIdeasV2.Attachment");
            }
            if (btnRemoveIdea != null) btnRemoveIdea.Text = Localizer.GetString("panel.tradingIdeasV2.DeleteIdea");
            requireUpdateEvents = true;
        }

        private Color calcBackGroundColor()
        {
            return tradingIdea != null && tradingIdea.IsUnread() && !ApplicationState.IsSuspended()
                ? backgroundHover
                : backgroundAlt;
        }

        private void dispose()
        {
            try
            {
                tradingIdeaInfo?.Dispose();
                tradingIdeaPanel?.Dispose();
                tradingIdeaButton?.Dispose();
            }
            catch
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            dispose();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void initParameter()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TradingIdeaControl));
            this.labelTitle = new AdvancedLabel();
            this.labelName = new AdvancedLabel();
            this.labelCompanyName = new AdvancedLabel();
            this.labelSymbol = new AdvancedLabel();
            this.buySellPictureBox = new PictureBox();
            this.labelComment = new AdvancedLabel();
            this.labelLifetime = new LifeTimeLabel();
            this.panelSeparator = new AdvancedPanel();
            this.ideaCreatorPictureBox = new CreatorPictureBox();
            this.btnRemoveIdea = new AdvancedButton();
            ((System.ComponentModel.ISupportInitialize)(this.buySellPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ideaCreatorPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.CustomBackColor = Color.Empty;
            this.labelTitle.CustomForeColor = Color.Empty;
            this.labelTitle.CustomShadowColor = Color.Empty;
            this.labelTitle.Location = new Point(54, 5);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.PreferSystemRenderingHint = false;
            this.labelTitle.ShowToolTip = false;
            this.labelTitle.Size = new Size(300, 20);
            this.labelTitle.TabIndex = 1;
            this.labelTitle.Text = "Dow Jones Industrial Average Long Term Trading Idea";
            this.labelTitle.TextAlign = ContentAlignment.MiddleLeft;
            this.labelTitle.TextAlignment = StringAlignment.Near;
            this.labelTitle.TextLineAlignment = StringAlignment.Center;
            // 
            // labelName
            // 
            this.labelName.CustomBackColor = Color.Empty;
            this.labelName.CustomForeColor = Color.Empty;
            this.labelName.CustomShadowColor = Color.Empty;
            this.labelName.Location = new Point(54, 25);
            this.labelName.Name = "labelName";
            this.labelName.PreferSystemRenderingHint = false;
            this.labelName.ShowToolTip = false;
            this.labelName.Size = new Size(200, 15);
            this.labelName.TabIndex = 2;
            this.labelName.Text = "Sam Example";
            this.labelName.TextAlign = ContentAlignment.MiddleLeft;
            this.labelName.TextAlignment = StringAlignment.Near;
            this.labelName.TextLineAlignment = StringAlignment.Center;
            // 
            // labelCompanyName
            // 
            this.labelCompanyName.CustomBackColor = Color.Empty;
            this.labelCompanyName.CustomForeColor = Color.Empty;
            this.labelCompanyName.CustomShadowColor = Color.Empty;
            this.labelCompanyName.Location = new Point(54, 40);
            this.labelCompanyName.Name = "labelCompanyName";
            this.labelCompanyName.PreferSystemRenderingHint = false;
            this.labelCompanyName.ShowToolTip = false;
            this.labelCompanyName.Size = new Size(200, 15);
            this.labelCompanyName.TabIndex = 5;
            this.labelCompanyName.Text = "Company name";
            this.labelCompanyName.TextAlign = ContentAlignment.MiddleLeft;
            this.labelCompanyName.TextAlignment = StringAlignment.Near;
            this.labelCompanyName.TextLineAlignment = StringAlignment.Center;
            // 
            // labelSymbol
            // 
            this.labelSymbol.CustomBackColor = Color.Empty;
            this.labelSymbol.CustomForeColor = Color.Empty;
            this.labelSymbol.CustomShadowColor = Color.Empty;
            this.labelSymbol.Location = new Point(386, 5);
            this.labelSymbol.Name = "labelSymbol";
            this.labelSymbol.PreferSystemRenderingHint = false;
            this.labelSymbol.ShowToolTip = false;
            this.labelSymbol.Size = new Size(80, 20);
            this.labelSymbol.TabIndex = 6;
            this.labelSymbol.Text = "EUR/USD";
            this.labelSymbol.TextAlign = ContentAlignment.MiddleRight;
            this.labelSymbol.TextAlignment = StringAlignment.Far;
            this.labelSymbol.TextLineAlignment = StringAlignment.Center;
            // 
            // buySellPictureBox
            // 
            this.buySellPictureBox.Location = new Point(348, 8);
            this.buySellPictureBox.Name = "buySellPictureBox";
            this.buySellPictureBox.Size = new Size(14, 16);
            this.buySellPictureBox.TabIndex = 7;
            this.buySellPictureBox.TabStop = false;
            // 
            // labelComment
            // 
            this.labelComment.CustomBackColor = Color.Empty;
            this.labelComment.CustomForeColor = Color.Empty;
            this.labelComment.CustomShadowColor = Color.Empty;
            this.labelComment.Location = new Point(54, 60);
            this.labelComment.Name = "labelComment";
            this.labelComment.PreferSystemRenderingHint = false;
            this.labelComment.ShowToolTip = false;
            this.labelComment.Size = new Size(400, 25);
            this.labelComment.TabIndex = 8;
            this.labelComment.Text = "";
            this.labelComment.TextAlign = ContentAlignment.MiddleLeft;
            this.labelComment.TextAlignment = StringAlignment.Near;
            this.labelComment.TextLineAlignment = StringAlignment.Center;
            // 
            // labelLifetime
            // 
            this.labelLifetime.Location = new Point(54, 88);
            this.labelLifetime.Name = "labelLifeTime";
            this.labelLifetime.Size = new Size(109, 15);
            this.labelLifetime.TabIndex = 9;
            // 
            // panelSeparator
            // 
            this.panelSeparator.Dock = DockStyle.Bottom;
            this.panelSeparator.Name = "collapsePanel";
            this.panelSeparator.BackgroundImageLayout = ImageLayout.Center;
            this.panelSeparator.Height = 0;
            this.panelSeparator.TabIndex = 11;
            this.panelSeparator.MouseEnter += panel3_MouseEnter;
            this.panelSeparator.MouseLeave += panel3_MouseLeave;
            this.panelSeparator.MouseClick += panel3_MouseClick;
            // 
            // ideaCreatorPictureBox
            // 
            this.ideaCreatorPictureBox.Image = (Image)resources.GetObject("ideaCreatorPictureBox.Image");
            this.ideaCreatorPictureBox.Location = new Point(7, 12);
            this.ideaCreatorPictureBox.Name = "ideaCreatorPictureBox";
            this.ideaCreatorPictureBox.Size = new Size(40, 40);
            this.ideaCreatorPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            this.ideaCreatorPictureBox.TabIndex = 0;
            this.ideaCreatorPictureBox.TabStop = false;
            // 
            // btnRemoveIdea
            // 
            this.btnRemoveIdea.Location = new Point(7, 7);
            this.btnRemoveIdea.Name = "btnRemoveIdea";
            this.btnRemoveIdea.Size = new Size(60, 18);
            this.btnRemoveIdea.TabIndex = 0;
            this.btnRemoveIdea.TabStop = false;
            // 
            // TradingIdeaControl
            // 
            this.Controls.Add(this.panelSeparator);
            this.Controls.Add(this.labelLifetime);
            this.Controls.Add(this.labelComment);
            this.Controls.Add(this.buySellPictureBox);
            this.Controls.Add(this.labelSymbol);
            this.Controls.Add(this.labelCompanyName);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.ideaCreatorPictureBox);
            this.Controls.Add(this.btnRemoveIdea);
            this.Name = "TradingIdeaControl";
            this.Size = new Size(475, 111);
            ((System.ComponentModel.ISupportInitialize)(this.buySellPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ideaCreatorPictureBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
