/*
 * Shows one trading idea as a rounded card in a list: the collapsed card has a header with creator
 * picture, title, author, company, symbol with a buy or sell mark, a comment line and a lifetime
 * bar. Expanding it builds a chart, optional file and screenshot attachments, a comment panel and
 * an order entry below the header; collapsing disposes them again, so the expanded height is
 * always computed from whichever children exist. UpdateControls does all positioning from the
 * current width and is re-run through the layoutDirty flag on the next UpdateLifeTime call. Height
 * changes are reported to the parent height coordinator, and theme colours and border pens are
 * static fields shared by every card.
 */
namespace TradingIdeas2
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading;
  using System.Threading.Tasks;
  using System.Drawing;
  using System.Windows.Forms;
  using System.ComponentModel;
  using System.Drawing.Drawing2D;
  using App.Panels;
  using Attachments;
  using OrderEntry2;
  using RssManagement;
  using Core2;
  using Resources;
  using Controls2;
  using Instruments2;
  using j;
  using cl;
  using KAkB;
  using __nea952cebd9d84b68f296905b;
  using com.TalnoNor.Trading.cache;
  using com.TalnoNor.Trading.controls.AdvancedStyle;
  using com.TalnoNor.Trading.controls.element;
  using com.TalnoNor.Trading.util;
  using LorbeVik.Cache.Instruments;
  using TradingIdeaInfo = global::TradingIdeas.TradingSignal;
  using TradingStrategy = global::TradingIdeas.TradingIdea;
  using EventKind = OrderTypes.QuoteField2;
  // The workspace hold the card takes while it changes its layout (AllowRedraw: the background refresh of the panels'
  // items waits meanwhile); the bare name is panels' unrelated totals form.
  using TotalPanel = TalnoNor.Workspaces.WorkspaceManager;
  using Items;
  using ICollapsibleItem = Collapsible.ICollapsible;
  using IItemListControl = Collapsible.IHeightCoordinator;
  
  
  [ScreenName("TradingIdeaControl")]
  public partial class TradingIdeaControl : UserControl, ICollapsibleItem, IThemeable, ILocalizable, CellBase, ITypedItem<InstrumentTypeEnum>, IFlatControl
  {
    public string Guid
    {
      get
      {
        return guid;
      }
    }
    
    /// <summary>
    /// True only for an unread idea; a card with no idea gets no shadow.
    /// </summary>
    public bool IsDropShadow
    {
      get
      {
        return (Idea?.IsUnread ?? false);
      }
    }
    
    public event Action<ICollapsibleItem> CollapsedStateChanged;
    
    public int Radius
    {
      get
      {
        return radius;
      }
      set
      {
        radius = value;
      }
    }
    
    /// <summary>
    /// Layout and drawing are suspended around the whole change. The early return on an unchanged
    /// value still runs the finally block, so every suspend is paired with a resume. The expanded
    /// children must be created or removed before the new height is read, because ExpandedHeight
    /// adds up their heights. Exceptions are swallowed, and the card and the workspace are
    /// repainted either way.
    /// </summary>
    public bool Collapsed
    {
      get
      {
        return collapsed;
      }
      set
      {
        try
        {
          TotalPanel.AllowRedraw = false;
          LiveStreams.LayoutDrawingExtensions.SuspendLayoutAndDrawing(this);
          if (collapsed == value) return;
          collapsed = value;
          UpdateCollapsedState();
          this.Height = (collapsed ? CollapsedHeight : ExpandedHeight);
          UpdateControls();
          CollapsedStateChanged?.Invoke(this);
          parentInsideControl?.UpdateHeigh(this, !Collapsed);
        }
        catch
        {
        }
        finally
        {
          LiveStreams.LayoutDrawingExtensions.ResumeLayoutAndDrawing(this);
          parentInsideControl?.InvalidateParent();
          TotalPanel.AllowRedraw = true;
        }
      }
    }
    
    /// <summary>
    /// Fixed height of the header-only card; the constructor and InitializeComponent both start the
    /// card at this height.
    /// </summary>
    public int CollapsedHeight
    {
      get
      {
        return 150;
      }
    }
    
    /// <summary>
    /// Sums the base 281 pixels, the comment panel, the order entry and one attachment row; the
    /// file attachment's height wins when both attachments exist. Example: a 100 pixel comment, a
    /// 152 pixel order entry and a 20 pixel attachment give 281 + 100 + 152 + 20 = 553. When
    /// collapsed, the children are null and the sum is 281 plus the bare order entry base.
    /// </summary>
    public int ExpandedHeight
    {
      get
      {
        int num = 0;
        if (((fileAttachment != null) || (screenAttachment != null)))
          num = ((fileAttachment != null) ? fileAttachment.Height : screenAttachment.Height);
        return (((baseExpandedHeight + (commentControl != null ? commentControl.Height : 0)) + OrderEntryHeight) + num);
      }
    }
    
    public bool CanRemoveExpanded
    {
      get
      {
        return canRemoveExpanded;
      }
    }
    
    /// <summary>
    /// Besides storing the flag, it lets the order entry check for idea removal and sets the idea's
    /// expiry to the current server time. As a result, UpdateLifeTime shows a zero lifetime from
    /// then on, and the layout is redone on its next call.
    /// </summary>
    public bool CanRemoveCollapsed
    {
      get
      {
        return canRemoveCollapsed;
      }
      set
      {
        canRemoveCollapsed = value;
        if (((orderEntry != null) && canRemoveCollapsed))
          orderEntry.ValidateIdeaRemoval = canRemoveCollapsed;
        
        if ((idea != null))
          idea.ExpirationTime = Utils.ServerTime;
        
        layoutDirty = true;
      }
    }
    
    /// <summary>
    /// Uses a base of 93 pixels when the user may remove ideas. Otherwise the base is 185 with
    /// pending orders or 152 without. The order entry's reserved height is added, plus 33 when it
    /// has leverages and 25 when a position is open. Example: no remove right, pending orders,
    /// leverages, an open position and no reserved height give 185 + 33 + 25 = 243.
    /// </summary>
    private int OrderEntryHeight
    {
      get
      {
        int num = 93;
        int num2 = (orderEntry?.HasLeverages == true ? 33 : 0);
        int num3 = ((orderEntry != null) && orderEntry.HasPendingOrders ? 185 : 152);
        return (((((canRemoveExpanded ? num : num3) + (orderEntry?.ReservedHeight ?? 0)) + num2) + ((orderEntry != null) && orderEntry.IsPositionOpen ? 25 : 0)));
      }
    }

    /// <summary>
    /// Repaints only on a real change, because OnPaint chooses the border pen from this flag.
    /// </summary>
    private bool IsHovered
    {
      get
      {
        return hovered;
      }
      set
      {
        if ((value == hovered)) return;
        hovered = value;
        Invalidate();
      }
    }
    
    /// <summary>
    /// Resolves the idea's strategy from the quote cache by StrategyId. Labels, colours and the
    /// logo are filled only when exactly one strategy matches; otherwise the idea is stored but the
    /// card keeps its previous texts.
    /// </summary>
    public TradingIdeaInfo Idea
    {
      get
      {
        return idea;
      }
      set
      {
        idea = value;
        IEnumerable<TradingStrategy> enumerable = global::Charting.UserSession.Current.DCache.quoteCache.Strategies.Where((TradingStrategy x) => x.Id == idea.StrategyId);
        if (enumerable.Count() != 1)
          return;
        
        TradingStrategy strategy = enumerable.First();
        labelTitle.Text = idea.Remarks;
        labelName.Text = strategy.GetAuthorName();
        labelCompanyName.Text = strategy.GetCompanyName();
        labelSymbol.Text = idea.Instrument != null ? idea.Instrument.DisplayName : "";
        labelComment.Text = idea.Description;
        this.BackColor = GetBackgroundColor();
        Image image = strategy.GetLogo();
        // A strategy without a logo falls back to the application icon resource; if that is also
        // missing, the designer image stays.
        if (image != null)
          ideaCreatorPictureBox.Image = image;
        else
        {
          Icon icon = Localizer.GetIcon("resources.Icon.ico");
          if ((icon != null))
            ideaCreatorPictureBox.Image = icon.ToBitmap();
          
        }
        
        UpdateSideIndicator();
        UpdateLifeTime();
        RefreshGraphics();
        layoutDirty = true;
        UpdateControls();
      }
    }
    
    /// <summary>
    /// CFD instruments report CFD whatever their InstrType; this reads Idea.Instrument without a
    /// null check.
    /// </summary>
    public InstrumentTypeEnum Type
    {
      get
      {
        if (Idea.Instrument.IsCfd)
          return InstrumentTypeEnum.CFD;
        
        return Idea.Instrument.InstrType;
      }
    }
  
    /// <summary>
    /// The card starts collapsed, with a corner radius of 20 and a 281 pixel expanded base. The
    /// remove-in-expanded right comes from a session function check and fixes both the order entry
    /// base height and the card width margin. InitializeComponent must run before the labels and
    /// the remove button are touched.
    /// </summary>
    internal TradingIdeaControl(IItemListControl parentInsideControl, Charting.AppContext app)
    {
      radius = 20;
      collapsed = true;
      baseExpandedHeight = 281;
      guid = GuidFactory.NewGuid();
      this.DoubleBuffered = true;
      this.ResizeRedraw = true;
      appContext = app;
      canRemoveExpanded = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_TRADING_IDEAS_ANALYST");
      InitializeComponent();
      labelTitle.WordWrap = false;
      labelName.WordWrap = false;
      labelCompanyName.WordWrap = false;
      labelSymbol.WordWrap = false;
      btnRemoveIdea.Visible = false;
      btnRemoveIdea.Click += OnRemoveIdeaClick;
      this.parentInsideControl = parentInsideControl;
      this.Height = CollapsedHeight;
      ThemeChanged();
      Localize();
      UpdateControls();
      this.Click += OnItemClick;
      this.MouseEnter += OnMouseEnterLeave;
      this.MouseLeave += OnMouseEnterLeave;
    }
    
    /// <summary>
    /// Runs once per type: shared colours and pens are loaded and reloaded on every theme change,
    /// before any instance's ThemeChanged runs its own part.
    /// </summary>
    static TradingIdeaControl()
    {
      ThemeManager.Instance.AddThemeChangedHandler(new ThemeChangedHandler(LoadThemeColors));
      LoadThemeColors();
    }
    
    /// <summary>
    /// ThemeChanged runs after the children change so that newly created attachments get their
    /// icons, fonts and colours.
    /// </summary>
    private void UpdateCollapsedState()
    {
      if (Collapsed)
        RemoveExpandedControls();
      else
        CreateExpandedControls();
      
      ThemeChanged();
    }
    
    /// <summary>
    /// Builds the children top to bottom: the chart at (7, 72), attachments side by side starting
    /// 30 pixels above the chart's bottom with the file first, the comment panel under the chart
    /// (23 pixels lower when any attachment exists), and the order entry 5 pixels under the
    /// comment. An attachment whose path is not cached yet is downloaded in the background and gets
    /// its path through SetAttachmentPath or SetScreenPath. Signals are assigned only after
    /// ResumeLayout, and UpdateControls later places the children again by width.
    /// </summary>
    private void CreateExpandedControls()
    {
      labelComment.Visible = false;
      btnRemoveIdea.Visible = canRemoveExpanded;
      this.BackColor = backgroundColor;
      this.SuspendLayout();
      chartControl = new TradingIdeaChartControl(appContext);
      chartControl.Location = new Point(7, 72);
      chartControl.Size = new Size((Width - 25), 149);
      chartControl.AccountSelected += new Action<Account>(OnAccountChanged);
      this.Controls.Add(chartControl);
      // Running x position, so that the screenshot attachment sits 3 pixels to the right of the
      // file attachment when both exist.
      int num = chartControl.Left;
      if (!string.IsNullOrEmpty(Idea.StrategyDescription))
      {
        fileAttachment = new AttachmentControl();
        string text = AttachmentCache.GetPath(Idea.StrategyDescription);
        if (!string.IsNullOrEmpty(text))
        {
          fileAttachment.AttachmentPath = text;
        }
        else
        {
          DownloadFile(Idea.StrategyDescription, SetAttachmentPath);
        }
        fileAttachment.LayoutControls(68, 20, 115, 19);
        fileAttachment.ButtonActivated += OnAttachmentActivated;
        fileAttachment.Location = new Point(num, (chartControl.Bottom - 30));
        fileAttachment.Text = Charting.Localization2.Translate("panel.tradingIdeasV2.Attachment");
        fileAttachment.BackColor = backgroundColor;
        num = (fileAttachment.Right + 3);
        this.Controls.Add(fileAttachment);
      }
      if (!string.IsNullOrEmpty(Idea.Path))
      {
        screenAttachment = new AttachmentControl();
        string text2 = AttachmentCache.GetPath(Idea.Path);
        if (!string.IsNullOrEmpty(text2))
        {
          screenAttachment.AttachmentPath = text2;
        }
        else
        {
          DownloadFile(Idea.Path, SetScreenPath);
        }
        screenAttachment.LayoutControls(45, 20, 93, 19);
        screenAttachment.ButtonActivated += OnScreenActivated;
        screenAttachment.BackColor = backgroundColor;
        screenAttachment.Location = new Point(num, (chartControl.Bottom - 30));
        screenAttachment.Text = Charting.Localization2.Translate("panel.tradingIdeasV2.Screen");
        this.Controls.Add(screenAttachment);
      }
      int num2 = (((fileAttachment != null) || (screenAttachment != null)) ? (chartControl.Bottom + 23) : chartControl.Bottom);
      commentControl = new TradingIdeaCommentControl(Idea);
      commentControl.Location = new Point(7, num2);
      commentControl.Size = new Size((Width - 23), 100);
      commentControl.HeightChanged += OnResizeRequested;
      this.Controls.Add(commentControl);
      orderEntry = new TradingIdeaAdvancedOrderEntry(appContext);
      // The order entry starts with the chart's account; later changes arrive through
      // OnAccountChanged.
      orderEntry.SetAccount(chartControl.Account);
      orderEntry.Location = new Point(7, (commentControl.Bottom + 5));
      orderEntry.Size = new Size((Width - 23), OrderEntryHeight);
      orderEntry.DataTelroNexteChanged +=  delegate(object sender, EventArgs e)
      {
        OnResizeRequested();
      };
      orderEntry.QuantityTypeChanged += OnResizeRequested;
      this.Controls.Add(orderEntry);
      // A 10 pixel docked strip at the bottom acts as the collapse handle; it is 0 high while
      // collapsed.
      collapsePanel.Height = 10;
      this.ResumeLayout(false);
      Idea.SetSeen(false, false);
      commentControl.Signal = Idea;
      chartControl.Signal = Idea;
      orderEntry.TradingIdea = Idea;
      this.Size = new Size(this.Width, (orderEntry.Bottom + 5));
    }
    
    /// <summary>
    /// Each child is removed, unhooked, disposed and set to null one by one. The nulls matter
    /// because ExpandedHeight, UpdateControls, ThemeChanged and the attachment callbacks decide
    /// what exists by null checks. A failure on one child is swallowed and does not stop the
    /// others.
    /// </summary>
    private void RemoveExpandedControls()
    {
      if ((chartControl != null))
      {
        try
        {
          this.Controls.Remove(chartControl);
          chartControl.AccountSelected -= new Action<Account>(OnAccountChanged);
          chartControl.Dispose();
          chartControl = null;
        }
        catch
        {
        }
        
      }
      
      if ((screenAttachment != null))
      {
        try
        {
          this.Controls.Remove(screenAttachment);
          screenAttachment.ButtonActivated -= OnScreenActivated;
          screenAttachment.Dispose();
          screenAttachment = null;
        }
        catch
        {
        }
      }
      
      if ((fileAttachment != null))
      {
        try
        {
          this.Controls.Remove(fileAttachment);
          fileAttachment.ButtonActivated -= OnAttachmentActivated;
          fileAttachment.Dispose();
          fileAttachment = null;
        }
        catch
        {
        }
      }
      
      if ((commentControl != null))
      {
        try
        {
          this.Controls.Remove(commentControl);
          commentControl.Dispose();
          commentControl = null;
        }
        catch
        {
        }
      }
      
      if ((orderEntry != null))
      {
        try
        {
          this.Controls.Remove(orderEntry);
          orderEntry.Dispose();
          orderEntry = null;
        }
        catch
        {
        }
      }
      
      collapsePanel.Height = 0;
      labelComment.Visible = true;
      btnRemoveIdea.Visible = false;
    }
    
    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);
      this.Invalidate();
    }
    
    /// <summary>
    /// Draws the border inside a rectangle inset by one pixel with a radius 5 smaller than Radius
    /// (15 at the default 20). With Inset alignment, the stroke stays inside the region clipped by
    /// UpdateRegion. Nothing is drawn while the pens are not loaded.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Pen pen = (IsHovered ? hoverBorderPen : defaultBorderPen);
      if ((pen == null))
        return;
      
      using (GraphicsPath graphicsPath = AppHost.AppContext2.CreateRoundedPath(new Rectangle(1, 1, (Width - 2), (Height - 2)), (Radius - 5), AppHost.TextAnchor.All, false))
      {
        pen.Alignment = PenAlignment.Inset;
        e.Graphics.DrawPath(pen, graphicsPath);
      }
    }
    
    /// <summary>
    /// Every child, including those built on expand, forwards clicks and hover to the card, so a
    /// click anywhere expands it and the border stays highlighted over the children.
    /// </summary>
    protected override void OnControlAdded(ControlEventArgs e)
    {
      base.OnControlAdded(e);
      e.Control.Click += OnItemClick;
      e.Control.MouseEnter += OnChildMouseEnter;
      e.Control.MouseLeave += OnMouseEnterLeave;
    }
    
    protected override void OnControlRemoved(ControlEventArgs e)
    {
      e.Control.Click -= OnItemClick;
      e.Control.MouseEnter -= OnChildMouseEnter;
      e.Control.MouseLeave -= OnMouseEnterLeave;
      base.OnControlRemoved(e);
    }
    
    /// <summary>
    /// A collapsed card expands on any click. An expanded card collapses only on mouse clicks above
    /// the bottom of the company label, so clicks in the chart or order entry do nothing. The click
    /// point is converted from the sender's coordinates through screen coordinates into the card's
    /// own, because the sender may be a child.
    /// </summary>
    private void OnItemClick(object sender, EventArgs e)
    {
      if (Collapsed)
      {
        Collapsed = !Collapsed;
        return;
      }
      
      MouseEventArgs mouseEventArgs = (e as MouseEventArgs);
      if ((mouseEventArgs != null))
      {
        Point point = this.PointToClient(((Control)sender).PointToScreen(mouseEventArgs.Location));
        if ((point.Y < labelCompanyName.Bottom))
          Collapsed = !Collapsed;
        
      }
    }
    
    private void OnChildMouseEnter(object sender, EventArgs e)
    {
      IsHovered = true;
    }
    
    /// <summary>
    /// Leaving a child to enter the card or another child fires a leave too; the hover is cleared
    /// only when the cursor is really outside the card's bounds, measured in screen coordinates
    /// through the parent.
    /// </summary>
    private void OnMouseEnterLeave(object sender, EventArgs e)
    {
      if ((this.Parent != null))
      {
        if (!this.Parent.RectangleToScreen(this.Bounds).Contains(Cursor.Position))
          IsHovered = false;
        
      }
    }
    
    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      if ((this.Parent != null))
      {
        if (!this.Parent.RectangleToScreen(this.Bounds).Contains(Cursor.Position))
          IsHovered = false;
        
      }
    }
    
    protected override void OnMouseEnter(EventArgs e)
    {
      base.OnMouseEnter(e);
      IsHovered = true;
    }
    
    /// <summary>
    /// Opens the downloaded file with its associated program; a download that has not arrived yet
    /// or has failed leaves the path empty, and nothing happens.
    /// </summary>
    private void OnScreenActivated(object sender, EventArgs e)
    {
      if (!string.IsNullOrEmpty(screenAttachment.AttachmentPath))
        System.Diagnostics.Process.Start(screenAttachment.AttachmentPath);
      
    }
    
    private void OnAttachmentActivated(object sender, EventArgs e)
    {
      if (!string.IsNullOrEmpty(fileAttachment.AttachmentPath))
        System.Diagnostics.Process.Start(fileAttachment.AttachmentPath);
      
    }
    
    /// <summary>
    /// May be called from the background download, so the assignment is marshalled to the UI
    /// thread. It is skipped when the card has collapsed meanwhile and the attachment is gone, or
    /// when the card has no live handle.
    /// </summary>
    public void SetAttachmentPath(string path)
    {
      if (fileAttachment != null && !this.IsDisposed && this.IsHandleCreated)
        this.Invoke(new Action(() => fileAttachment.AttachmentPath = path));
    }
    
    public void SetScreenPath(string path)
    {
      if (screenAttachment != null && !this.IsDisposed && this.IsHandleCreated)
        this.Invoke(new Action(() => screenAttachment.AttachmentPath = path));
    }
    
    /// <summary>
    /// Takes the text after the last dot of the url as the temp file extension; a url with no dot
    /// uses the whole url. The download runs on a task and returns an empty string on failure. Only
    /// successful paths are cached, so a later expand retries failed ones. The callback is invoked
    /// in both cases, with an empty path on failure.
    /// </summary>
    public async void DownloadFile(string url, Action<string> action)
    {
      if (string.IsNullOrEmpty(url))
        return;
      
      string extension = url.Split('.').LastOrDefault();
      string tempFilePath = GetTempFilePath(extension);
      string path = await Task.Factory.StartNew(() => Download(url, tempFilePath, null, EventKind.FileDownload));
      if (!string.IsNullOrEmpty(path))
        AttachmentCache.AddPath(url, path);
      else
        Utils.Log("File " + url + " wasn't loaded", EventCategory.Error);
      
      action?.Invoke(path);
    }
    
    /// <summary>
    /// Creates a random name in the temp folder with the given extension; for example, a pdf
    /// extension gives a name ending in .pdf.
    /// </summary>
    private static string GetTempFilePath(string ext)
    {
      string tempPath = System.IO.Path.GetTempPath();
      string path = System.IO.Path.ChangeExtension(System.IO.Path.GetRandomFileName(), ext);
      return System.IO.Path.Combine(tempPath, path);
    }
    
    private string Download(string url, string path, WaitCallback downloadHandler, EventKind evType)
    {
      if (WebLoader.Load(url, path, downloadHandler, evType))
        return path;
      
      return string.Empty;
    }
    
    /// <summary>
    /// Triggered when the comment panel or the order entry changes size. The parent coordinator is
    /// told first, then the card's height and the layout are recomputed from the children's current
    /// heights.
    /// </summary>
    private void OnResizeRequested()
    {
      parentInsideControl?.UpdateHeigh(this, !Collapsed);
      this.Height = (collapsed ? CollapsedHeight : ExpandedHeight);
      UpdateControls();
    }
    
    private void OnAccountChanged(Account account)
    {
      orderEntry?.SetAccount(account);
    }
    
    /// <summary>
    /// The confirmation flag is passed by reference, so the dialog can change whether later
    /// removals ask again. A confirmed or unasked removal is sent to the quote cache, and the card
    /// itself is not removed here.
    /// </summary>
    private void OnRemoveIdeaClick(object sender, EventArgs e)
    {
      if (Utils.ConfirmIdeaDeletion)
      {
        string text = Charting.Localization2.Translate("panel.tradingIdeasV2.Confirmation.WantToDelete");
        string text2 = Charting.Localization2.Translate("oeIdeas.confirmOrderDelete");
        if (AdvancedMessageBox.ShowMessage(text, text2, MessageBoxButtons.YesNo, ref Utils.ConfirmIdeaDeletion, AdvancedMessageBoxIcon.Question, null, true) != DialogResult.Yes)
          return;
        
      }
      
      global::Charting.UserSession.Current.DCache.quoteCache.SendSignalRemoval(idea);
    }
    
    /// <summary>
    /// Any Side other than 10000 gets the sell colour and image; a card without an idea shows buy.
    /// </summary>
    private void UpdateSideIndicator()
    {
      bool flag = ((Idea != null) && (Idea.Side != 10000));
      labelSymbol.CustomForeColor = (flag ? AppContext2.Instance.ThemeColors.Colors.TradingIdeas_SellIconColor : AppContext2.Instance.ThemeColors.Colors.TradingIdeas_BuyIconColor);
      buySellPictureBox.Image = (flag ? AppContext2.Instance.ThemeColors.GetBitmap("v_trading_ideas.symbol_sell.png", false) : AppContext2.Instance.ThemeColors.GetBitmap("v_trading_ideas.symbol_buy.png", false));
    }
    
    /// <summary>
    /// Unread ideas get the unread fonts. The card width follows the parent, minus 17 with the
    /// remove right or 31 without. Everything is then placed relative to an inner width of Width -
    /// 33; for a 400 pixel card that is 367, the left edge is 200 - 183 + 1 = 18, the text starts
    /// at 65 and the buy/sell mark at 383 - 14 + 3 = 372. Exceptions are swallowed, and layoutDirty
    /// is cleared in every case.
    /// </summary>
    public void UpdateControls()
    {
      try
      {
        if (((Idea != null) && Idea.IsUnread))
        {
          labelComment.Font = labelCompanyName.Font = labelSymbol.Font = AppContext2.Instance.GetFonts().UnreadFont();
          labelLifeTime.Font = AppContext2.Instance.GetFonts().LifeTimeFont();
          labelName.Font = labelTitle.Font = AppContext2.Instance.GetFonts().UnreadTitleFont();
        }
        else
        {
          labelComment.Font = labelCompanyName.Font = labelSymbol.Font = AppContext2.Instance.GetFonts().GetRegularFont();
          labelName.Font = labelTitle.Font = AppContext2.Instance.GetFonts().RegularTitleFont();
          labelLifeTime.Font = AppContext2.Instance.GetFonts().LifeTimeFont();
        }

        Control obj = (parentInsideControl as Control);
        if ((obj != null))
        {
          if (canRemoveExpanded)
            this.Width = (obj.Width - 17);
          else
            this.Width = (obj.Width - 31);
        }

        int num = 14;
        var num2 = Width - 33;
        int num3 = 16;
        if (this.Width > num2)
          num3 = (Width / 2 - num2 / 2) + 1;
        
        ideaCreatorPictureBox.Location = new Point(num3, ideaCreatorPictureBox.Location.Y);
        int num4 = num3 + 47;
        labelTitle.Left = labelName.Left = labelCompanyName.Left = num4;
        int num7;
        if (this.Width > num2)
          num7 = (((Width - num2) / 2) + num2) - buySellPictureBox.Width + 3;
        else
          num7 = (8 + Width - num) - buySellPictureBox.Width;
        
        // Keeps the buy/sell mark at x 75 or more, so a very narrow card still leaves room for the
        // header texts.
        if (num7 < 75)
          num7 = 75;
        
        buySellPictureBox.Location = new Point(num7, buySellPictureBox.Location.Y);
        int num10 = num7;
        if (num10 < 55)
          num10 = 55;
        
        // The symbol label is right-aligned against the mark at its full text width. When it has
        // to be shortened to fit between the text column and the mark, it switches to near
        // alignment so the start of the symbol stays visible.
        int num8 = MeasureTextWidth(labelSymbol);
        labelSymbol.Width = Math.Min(num8, num10 - num4 - 1);
        labelSymbol.TextAlignment = ((labelSymbol.Width < num8) ? StringAlignment.Near : StringAlignment.Far);
        labelSymbol.Location = new Point((num10 - labelSymbol.Width) - 2, labelSymbol.Location.Y);
        labelComment.Location = new Point(num3, labelComment.Top);
        labelTitle.Width = ((this.Width >= num2) ? (num10 - labelTitle.Location.X) : (this.Width - (num8 + 80)));
        labelComment.Width = ((this.Width > num2) ? (num2 - 9) : (this.Width - 17));
        labelName.Width = labelCompanyName.Width = labelComment.Width - ideaCreatorPictureBox.Width - 16;
        // Keeps the lifetime bar 18 pixels above the collapse strip; collapsed, with a 12 pixel
        // label, it sits at 150 - 0 - 18 - 12 = 120.
        labelLifeTime.Location = new Point(num3, ((Height - collapsePanel.Height) - 18) - labelLifeTime.Height);
        if ((idea != null))
        {
          btnRemoveIdea.Width = num2;
          btnRemoveIdea.Location = new Point(num3, labelLifeTime.Top - 14 - btnRemoveIdea.Height);
        }

        // Everything below this point exists only while expanded.
        if (collapsed) return;

        if ((chartControl != null))
        {
          if (Width > num2)
          {
            chartControl.Width = num2;
            chartControl.Location = new Point(Width / 2 - (num2 - 1) / 2, chartControl.Location.Y);
          }
          else
          {
            chartControl.Width = (Width - num);
            chartControl.Location = new Point(2, chartControl.Location.Y);
          }
          chartControl.ResizeLayout();
        }
        
        if ((fileAttachment != null) && (chartControl != null))
          fileAttachment.Location = new Point(num3, chartControl.Bottom);
        
        if (((screenAttachment != null) && (chartControl != null)))
        {
          int num13 = ((fileAttachment != null) ? (fileAttachment.Right + 3) : num3);
          screenAttachment.Location = new Point(num13, chartControl.Bottom);
        }
        
        // Reads chartControl.Bottom, so it assumes the chart exists whenever the comment panel
        // does, as CreateExpandedControls ensures.
        if ((commentControl != null))
        {
          int num14 = chartControl.Bottom + 3;
          if ((screenAttachment != null) || (fileAttachment != null))
            num14 = ((screenAttachment != null) ? screenAttachment.Bottom : fileAttachment.Bottom);
          
          if (Width > num2)
          {
            commentControl.Width = num2;
            commentControl.Location = new Point(num3, num14);
          }
          else
          {
            commentControl.Width = (Width - num);
            commentControl.Location = new Point(7, commentControl.Location.Y);
          }
          commentControl.UpdateLayout();
        }
        
        if ((orderEntry != null))
        {
          orderEntry.Size = new Size(num2, OrderEntryHeight);
          // Anchors the order entry 54 pixels above the bottom of the expanded height rather than
          // below the comment panel.
          orderEntry.Location = new Point(num3, (ExpandedHeight - OrderEntryHeight) - 54);
          orderEntry.UpdateControls();
        }

        ideaCreatorPictureBox.Invalidate();
      }
      catch
      {
      }
      finally
      {
        layoutDirty = false;
      }
    }
    
    /// <summary>
    /// Rounds the measured width up so that the label is never narrower than its text.
    /// </summary>
    private int MeasureTextWidth(AdvancedLabel label)
    {
      int result;
      using (Graphics graphics = this.CreateGraphics())
        result = (int)Math.Ceiling(graphics.MeasureString(label.Text, label.Font).Width);
      
      return result;
    }
    
    public void SetShowLots(bool showLots)
    {
      orderEntry?.RefreshLots(showLots);
    }
    
    /// <summary>
    /// Ticks the order entry, then shows the time left until the idea's expiry. The lifetime is
    /// zero once it has expired or when removal while collapsed is allowed. Any layout marked dirty
    /// by the setters or Localize is applied here.
    /// </summary>
    public void UpdateLifeTime()
    {
      if (orderEntry != null)
        orderEntry.Tick();
      
      if ((idea == null))
        return;
      
      TimeSpan timeSpan = idea.ExpirationTime - Utils.ServerTime;
      if ((timeSpan > TimeSpan.Zero) && !canRemoveCollapsed)
        labelLifeTime.RemainingTime = timeSpan;
      else
        labelLifeTime.RemainingTime = TimeSpan.Zero;
      
      if (layoutDirty)
        UpdateControls();
      
    }
    
    public void RefreshGraphics()
    {
      orderEntry?.UpdateGraphics();
    }
    
    /// <summary>
    /// The bottom strip only collapses; expanding goes through OnItemClick.
    /// </summary>
    private void OnCollapsePanelClick(object sender, MouseEventArgs e)
    {
      if (!Collapsed)
        Collapsed = !Collapsed;
      
    }
    
    private void OnCollapsePanelMouseLeave(object sender, EventArgs e)
    {
      collapsePanel.BackColor = AppContext2.Instance.ThemeColors.Colors.RiskDetailsPanelBackgroundDefaultColor;
    }
    
    private void OnCollapsePanelMouseEnter(object sender, EventArgs e)
    {
      collapsePanel.BackColor = AppContext2.Instance.ThemeColors.Colors.RiskDetailsPanelBackgroundHoverColor;
    }
    
    /// <summary>
    /// Reloads the shared colours before reading them, then recolours labels, strip, background and
    /// lifetime bar, and passes the change on to the expanded children. The file attachment gets
    /// PDF icons when the strategy description path ends in .pdf in any case, and JPEG icons
    /// otherwise; the screenshot attachment always gets JPEG icons.
    /// </summary>
    public void ThemeChanged()
    {
      LoadThemeColors();
      labelTitle.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TradingIdeas_TradingIdeaControl_TitleForeColor;
      labelName.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TradingIdeas_TradingIdeaControl_NameForeColor;
      labelCompanyName.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TradingIdeas_TradingIdeaControl_CompanyForeColor;
      labelComment.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.TradingIdeas_Comment_TextColor;
      UpdateSideIndicator();
      collapsePanel.BackColor = AppContext2.Instance.ThemeColors.Colors.RiskDetailsPanelBackgroundDefaultColor;
      collapsePanel.BackgroundImage = AppContext2.Instance.ThemeColors.GetBitmap("common_icons.icon_arrow_up_default.png", false);
      this.BackColor = GetBackgroundColor();
      labelLifeTime.BackgroundBrush = AppContext2.Instance.ThemeColors.Brushes.ProgressBarBackgroundBrush;
      labelLifeTime.ProgressBrush = AppContext2.Instance.ThemeColors.Brushes.ProgressBarFillBrush;
      labelLifeTime.ForegroundBrush = AppContext2.Instance.ThemeColors.Brushes.TradingIdeaLifeTimeForeBrush;
      chartControl?.ThemeChanged();
      commentControl?.ThemeChanged();
      orderEntry?.ThemeChanged();
      if (fileAttachment != null)
      {
        bool flag = string.Equals(System.IO.Path.GetExtension(Idea.StrategyDescription), ".pdf", StringComparison.OrdinalIgnoreCase);
        Bitmap normalImage = (flag ? AppContext2.Instance.ThemeColors.GetBitmap("v_trading_ideas.pdf_icon_default.png", false) : AppContext2.Instance.ThemeColors.GetBitmap("v_trading_ideas.jpeg_icon_default.png", false));
        Bitmap hoverImage = (flag ? AppContext2.Instance.ThemeColors.GetBitmap("v_trading_ideas.pdf_icon_hover.png", false) : AppContext2.Instance.ThemeColors.GetBitmap("v_trading_ideas.jpeg_icon_hover.png", false));
        fileAttachment.SetImages(normalImage, hoverImage);
        fileAttachment.Font = AppContext2.Instance.GetFonts().AttachmentFont();
        fileAttachment.TitleForeColor = attachmentForeColor;
        fileAttachment.SetForeColors(attachmentExtDefaultForeColor, attachmentExtHoverForeColor);
      }
      if ((screenAttachment != null))
      {
        Bitmap normalImage2 = AppContext2.Instance.ThemeColors.GetBitmap("v_trading_ideas.jpeg_icon_default.png", false);
        Bitmap hoverImage2 = AppContext2.Instance.ThemeColors.GetBitmap("v_trading_ideas.jpeg_icon_hover.png", false);
        screenAttachment.SetImages(normalImage2, hoverImage2);
        screenAttachment.Font = AppContext2.Instance.GetFonts().AttachmentFont();
        screenAttachment.TitleForeColor = attachmentForeColor;
        screenAttachment.SetForeColors(attachmentExtDefaultForeColor, attachmentExtHoverForeColor);
      }
      
    }
    
    /// <summary>
    /// Static: these fields are shared by every card, so one theme change updates all of them, and
    /// new pens replace the old ones.
    /// </summary>
    private static void LoadThemeColors()
    {
      backgroundColor = AppContext2.Instance.ThemeColors.Colors.TradingIdeas_TradingIdeaControl_BackgroundColor;
      notSeenBackgroundColor = AppContext2.Instance.ThemeColors.Colors.TradingIdeas_TradingIdeaControl_NotSeenBackgroundColor;
      defaultBorderPen = BrushFactory.CreatePen(AppContext2.Instance.ThemeColors.Colors.TradingIdeas_TradingIdeaControl_DefaultBorderColor);
      hoverBorderPen = BrushFactory.CreatePen(AppContext2.Instance.ThemeColors.Colors.TradingIdeas_TradingIdeaControl_HoverBorderColor);
      attachmentForeColor = AppContext2.Instance.ThemeColors.Colors.TradingIdeas_TradingIdeaControl_AttachmentForeColor;
      attachmentExtHoverForeColor = AppContext2.Instance.ThemeColors.Colors.TradingIdeas_TradingIdeaControl_AttachmentExtHoverForeColor;
      attachmentExtDefaultForeColor = AppContext2.Instance.ThemeColors.Colors.TradingIdeas_TradingIdeaControl_AttachmentExtDefaultForeColor;
    }
    
    /// <summary>
    /// Translated texts change widths, so layoutDirty makes the next UpdateLifeTime call lay the
    /// card out again.
    /// </summary>
    public void Localize()
    {
      chartControl?.Localize();
      labelLifeTime?.Invalidate();
      commentControl?.Localize();
      orderEntry?.Localize();
      if ((screenAttachment != null))
        screenAttachment.Text = Charting.Localization2.Translate("panel.tradingIdeasV2.Screen");
      
      if ((fileAttachment != null))
        fileAttachment.Text = Charting.Localization2.Translate("panel.tradingIdeasV2.Attachment");
      
      if ((btnRemoveIdea != null))
        btnRemoveIdea.Text = Charting.Localization2.Translate("panel.tradingIdeasV2.DeleteIdea");
      
      layoutDirty = true;
    }
    
    /// <summary>
    /// The unread colour is used only for an unread idea when unread highlighting is not disabled
    /// in the idea settings.
    /// </summary>
    private Color GetBackgroundColor()
    {
      if (((Idea == null) || !Idea.IsUnread || IdeaSettings.IsUnreadHighlightDisabled()))
        return backgroundColor;
      
      return notSeenBackgroundColor;
    }
    
    /// <summary>
    /// Clips the card to a rounded rectangle with the full Radius, so that the corners outside the
    /// painted border are transparent; it is redone on every size change.
    /// </summary>
    private void UpdateRegion()
    {
      using (GraphicsPath graphicsPath = AppHost.AppContext2.CreateRoundedPath(ClientRectangle, Radius, AppHost.TextAnchor.All, false))
        this.Region = new Region(graphicsPath);
      
      Invalidate();
    }
    
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      UpdateRegion();
    }
    
    /// <summary>
    /// Disposes the chart, comment panel and order entry; a failure is swallowed so that Dispose
    /// can go on to the base class.
    /// </summary>
    private void DisposeChildControls()
    {
      try
      {
        chartControl?.Dispose();
        commentControl?.Dispose();
        orderEntry?.Dispose();
      }
      catch
      {
      }
    }
    
    protected override void Dispose(bool disposing)
    {
      DisposeChildControls();
      if (disposing && (components != null))
        components.Dispose();
      
      base.Dispose(disposing);
    }
    
    /// <summary>
    /// Builds the header controls with placeholder texts that the Idea setter replaces. The
    /// collapse strip is docked to the bottom at 0 height, and the card starts at 414 by 150.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(TradingIdeaControl));
      labelTitle = new AdvancedLabel();
      labelName = new AdvancedLabel();
      labelCompanyName = new AdvancedLabel();
      labelSymbol = new AdvancedLabel();
      buySellPictureBox = new AdvancedPictureBox();
      labelComment = new AdvancedLabel();
      labelLifeTime = new LifeTimeLabel();
      collapsePanel = new FlatPanel();
      ideaCreatorPictureBox = new OvalPictureBox();
      btnRemoveIdea = new AdvancedButton();
      ((ISupportInitialize)buySellPictureBox).BeginInit();
      ((ISupportInitialize)ideaCreatorPictureBox).BeginInit();
      SuspendLayout();
      labelTitle.CustomBackColor = Color.Empty;
      labelTitle.CustomForeColor = Color.Empty;
      labelTitle.CustomShadowColor = Color.Empty;
      labelTitle.Location = new Point(54, 16);
      labelTitle.Name = "labelTitle";
      labelTitle.ShowToolTip = false;
      labelTitle.Size = new Size(300, 16);
      labelTitle.TabIndex = 1;
      labelTitle.Text = "Dow Jones Industrial Average Long Term Trading Idea";
      labelTitle.TextAlign = ContentAlignment.MiddleLeft;
      labelTitle.TextAlignment = StringAlignment.Near;
      labelTitle.TextLineAlignment = StringAlignment.Center;
      labelName.CustomBackColor = Color.Empty;
      labelName.CustomForeColor = Color.Empty;
      labelName.CustomShadowColor = Color.Empty;
      labelName.Location = new Point(54, labelTitle.Bottom);
      labelName.Name = "labelName";
      labelName.ShowToolTip = false;
      labelName.Size = new Size(200, 14);
      labelName.TabIndex = 2;
      labelName.Text = "John Sample";
      labelName.TextAlign = ContentAlignment.MiddleLeft;
      labelName.TextAlignment = StringAlignment.Near;
      labelName.TextLineAlignment = StringAlignment.Center;
      labelCompanyName.CustomBackColor = Color.Empty;
      labelCompanyName.CustomForeColor = Color.Empty;
      labelCompanyName.CustomShadowColor = Color.Empty;
      labelCompanyName.Location = new Point(54, labelName.Bottom);
      labelCompanyName.Name = "labelCompanyName";
      labelCompanyName.ShowToolTip = false;
      labelCompanyName.Size = new Size(200, 14);
      labelCompanyName.TabIndex = 5;
      labelCompanyName.Text = "Company name";
      labelCompanyName.TextAlign = ContentAlignment.MiddleLeft;
      labelCompanyName.TextAlignment = StringAlignment.Near;
      labelCompanyName.TextLineAlignment = StringAlignment.Center;
      labelSymbol.CustomBackColor = Color.Empty;
      labelSymbol.CustomForeColor = Color.Empty;
      labelSymbol.CustomShadowColor = Color.Empty;
      labelSymbol.Location = new Point(384, 17);
      labelSymbol.Name = "labelSymbol";
      labelSymbol.ShowToolTip = false;
      labelSymbol.Size = new Size(80, 14);
      labelSymbol.TabIndex = 6;
      labelSymbol.Text = "EUR/USD";
      labelSymbol.TextAlign = ContentAlignment.MiddleRight;
      labelSymbol.TextAlignment = StringAlignment.Far;
      labelSymbol.TextLineAlignment = StringAlignment.Center;
      buySellPictureBox.Location = new Point(348, 17);
      buySellPictureBox.Name = "buySellPictureBox";
      buySellPictureBox.Size = new Size(14, 15);
      buySellPictureBox.TabIndex = 7;
      buySellPictureBox.TabStop = false;
      labelComment.CustomBackColor = Color.Empty;
      labelComment.CustomShadowColor = Color.Empty;
      labelComment.Location = new Point(8, 72);
      labelComment.Name = "labelComment";
      labelComment.ShowToolTip = false;
      labelComment.Size = new Size(200, 42);
      labelComment.TabIndex = 8;
      labelComment.Text = "";
      labelComment.TextAlign = ContentAlignment.MiddleCenter;
      labelComment.TextAlignment = StringAlignment.Near;
      labelComment.TextLineAlignment = StringAlignment.Near;
      labelLifeTime.Location = new Point(54, 88);
      labelLifeTime.Name = "labelLifeTime";
      labelLifeTime.Size = new Size(109, 12);
      labelLifeTime.TabIndex = 9;
      collapsePanel.Dock = DockStyle.Bottom;
      collapsePanel.Name = "collapsePanel";
      collapsePanel.BackgroundImageLayout = ImageLayout.Center;
      collapsePanel.Height = 0;
      collapsePanel.TabIndex = 11;
      collapsePanel.MouseEnter += OnCollapsePanelMouseEnter;
      collapsePanel.MouseLeave += OnCollapsePanelMouseLeave;
      collapsePanel.MouseClick += OnCollapsePanelClick;
      ideaCreatorPictureBox.Image = (Image)componentResourceManager.GetObject("ideaCreatorPictureBox.Image");
      ideaCreatorPictureBox.Location = new Point(16, 17);
      ideaCreatorPictureBox.Name = "ideaCreatorPictureBox";
      ideaCreatorPictureBox.Size = new Size(40, 40);
      ideaCreatorPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
      ideaCreatorPictureBox.TabIndex = 0;
      ideaCreatorPictureBox.TabStop = false;
      btnRemoveIdea.Location = new Point(7, 7);
      btnRemoveIdea.Name = "btnRemoveIdea";
      btnRemoveIdea.Size = new Size(60, 25);
      btnRemoveIdea.TabIndex = 0;
      btnRemoveIdea.TabStop = false;
      btnRemoveIdea.Style = AdvancedButtonStyle.ToolBar;
      Controls.Add(collapsePanel);
      Controls.Add(labelLifeTime);
      Controls.Add(labelComment);
      Controls.Add(buySellPictureBox);
      Controls.Add(labelSymbol);
      Controls.Add(labelCompanyName);
      Controls.Add(labelName);
      Controls.Add(labelTitle);
      Controls.Add(ideaCreatorPictureBox);
      Controls.Add(btnRemoveIdea);
      Name = "TradingIdeaControl";
      Size = new Size(414, 150);
      ((ISupportInitialize)buySellPictureBox).EndInit();
      ((ISupportInitialize)ideaCreatorPictureBox).EndInit();
      ResumeLayout(false);
    }
  }
}
