/*
 * Shows a single floating summary panel that is rebuilt each time it opens and refreshed on the
 * main window's timer. ShowAt closes any panel already held in the static instance, then builds a
 * new one while workspace layout is suspended. It hooks RefreshTotal to the GuiTick6 event, then
 * places and shows the panel. Closing clears the instance and removes the hook, and losing focus
 * closes the panel unless the account lookup form is owned by it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using com.TalnoNor.Trading.cache;
using AccountLookup;
using RssManagement;
using Screens;
using PanelFormBase = App.Panels.ApplicationPanelBase;

namespace App.Panels // 命名空间
{
public partial class TotalPanel : PanelFormBase // 汇总信息弹出窗口
{                  
    /// <summary>
    /// True only while a panel exists and is visible, so RefreshTotal does nothing on ticks once
    /// the instance is cleared or hidden.
    /// </summary>
    public static bool IsOpen { get { return instance != null && instance.Visible; } }

    private TotalPanel(global::Charting.AppContext FApp) : base(FApp)
    {
        IsInitializing = true;
        MinimizeBox = false;
        MaximizeBox = false;
        SaveAsDefaultVisible = false;
        AllowMaximize = false;
        AllowMinimize = false;
        MoreButtonVisible = false;
        AllowDock = false;
        AllowFloat = false;
        PinAtMaximizePosition = true;
        SetPanelMode(null);  // 将面板模式设置为null
        populate(); // 填充数据
        // Stores the fixed setup above as the defaults when no saved settings exist yet.
        if (!HasSavedSettings) { SaveDeafaultSettings(true); }
        IsPinned = false;
        ShowInTaskbar = false;
        IsInitializing = false;
        Width = 446;
    }

    public static void ShowAt(Point location, Form owner)
    {

        if (instance != null) { instance.ClosePanel(CloseReason.None); } // 调用 ClosePanel 方法关闭之前的面板         

        // Layout stays suspended only while the panel is constructed and is resumed before the
        // panel is positioned and shown.
        TalnoNor.Workspaces.WorkspaceManager.Instance.IsLayoutSuspended = true;  //设置为本地操作

        instance = new TotalPanel(global::Charting.AppContext.Instance);    //创建一个新的实例

        //订阅主窗口的定时刷新事件  定时更新此窗口的视图

        MainForm.Instance.GuiTick6 += RefreshTotal;

        TalnoNor.Workspaces.WorkspaceManager.Instance.IsLayoutSuspended = false; // 取消本地变化状态
        instance.Location = location; // 设置新面板的位置  用户打开的窗口会更加靠近用户的光标location位置
        instance.Show(owner);         // 显示新面板，并传递所有者窗口
    }

    public static void RefreshTotal()
    {
        if (IsOpen)
        {
            instance.UpdateTotal();
        }
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        instance = null;   // 置为空引用
        MainForm.Instance.GuiTick6 -= RefreshTotal;
    }

    protected override void OnDeactivate(EventArgs e)
    {
        // The panel stays open while focus moves to an account lookup form it owns, so choosing an
        // account does not close it.
        if (!closeOnDeactivate || AccountLookupComboBox<Account>.AccountLookupForm.Instance.Owner == this)
        {
            return;
        }
        base.OnDeactivate(e);
        if (instance != null)
        {
            instance.ClosePanel(CloseReason.None);
        }
    }

    /// <summary>
    /// Closing on deactivation starts switched on for the class.
    /// </summary>
    static TotalPanel() { closeOnDeactivate = true; }
}
}
