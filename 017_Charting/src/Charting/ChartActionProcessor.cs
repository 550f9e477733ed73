/*
 * Turns chart commands (tool modes, zoom and scroll, scale settings, renderer toggles, indicator
 * and overlay management, trading actions and settings screens) into changes on one
 * AdvancedChartControl. It also reports, for each command, the menu key, icon names, payload and
 * checked, enabled and visible flags that menus and toolbars show. Every command first passes
 * ChartCommand, which maps the panel's own command names onto the chart's.
 * ProcessAdvancedChartAction then asks GetAdvancedChartActionState whether the command may run
 * before acting. Mode commands (eraser, selection, rect zoom, drawing tools, trading tool) are
 * kept exclusive by DefaultTool, which switches them off through recursive calls that raise no
 * StateChanged. The static BuildContextMenu methods build WinForms menus from the same states,
 * keep the owner in the strip's Tag and route clicks back into ProcessAdvancedChartAction.
 */
namespace Charting {
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using Runtime.Script.Charts.Drawings;
using Charting.Caching;
using App.Charting;
using ChartObject = Indicators.ScriptIndicator;
using ChartMenuItem = Menus.MenuItem;
using DrawingTool = Charting.ChartDrawing;
using InfoWindow = Charting.DataBoxWindow;
using ChartOverlay = Charting.InstrumentChartController;
using IndicatorPlate2 = Charting.AdvancedChartBaseIndicatorRenderer;
using PreviousCloseLine = Charting.HighLowOverlay;
using TimeToNextBarLine = Charting.TimeToNextBarIndicator;
using VwapIndicator = Charting.VwapRenderer;
using EraserTool = App.CumulativeCharts.EraserTool;
using SelectionTool = App.CumulativeCharts.RectangleSelectTool;
using Position = OrderTypes.Position2;
using Indicator = Indicators.ScriptIndicator;
using ProtectedIndicator = Indicators.ScriptIndicator;
using HistoryType = Charting.ChartSeriesKind;
using ChartMouseEvent = Charting.ZoomRequest;
using PlateIndicatorHost = Charting.IndicatorPlate;
using DrawingAutoscale = Charting.ChartToolManager;
using VisualTradingAction = ChartStyles.VisualTradingAction;
using ScriptLookupMode = Resources.ScriptLookupMode;

public partial class ChartActionProcessor : IAdvancedChartActions, IDisposable{
/// <summary>
/// True while rect zoom is switched off because zoom-in reached its limit; the next zoom-out clears
/// it and turns rect zoom back on, and the ZoomByRect state hands it out as its Payload.
/// </summary>
private bool rectZoomSuspended;
/// <summary>
/// The chart whose commands this processor runs.
/// </summary>
private AdvancedChartControl chart;
/// <summary>
/// Linked charts still waiting for their reload in a Refresh chain.
/// </summary>
private List<AdvancedChartControl> pendingCharts;
/// <summary>
/// Link key of the group RefreshLinkedCharts is reloading; set at its start and reset to null in
/// its finally block.
/// </summary>
private string activeLinkKey;
/// <summary>
/// Read once per process, at type initialization, from the translation resources under this key in
/// English; only the exact text true turns it on, and then Refresh reloads just this chart even
/// when it has a link key.
/// </summary>
private static bool disableRefreshAllCharts = Localization2.TranslateIn("ChartPanel.DisableRefreshAllCharts", "en") == "true";
/// <summary>
/// Link keys whose group reload is under way, shared by every processor in the process; a Refresh
/// on a chart whose key is listed here starts no second reload of that group.
/// </summary>
private static List<string> refreshingKeys = new List<string>();

/// <summary>
/// The explicit cast throws InvalidCastException when the control is not an AdvancedChartControl,
/// so a processor can only be made for that kind of chart.
/// </summary>
public ChartActionProcessor(ChartControl chart) {
pendingCharts = new List<AdvancedChartControl>();
this.chart = (AdvancedChartControl)chart;
}
/// <summary>
/// Runs one command on the chart and returns whether something changed; many cases act without
/// setting anyAction, so true comes mainly from mode switches, zoom, scroll, refresh, export and
/// the cases that set it. Pass recursive true for inner calls: they skip the cancel and
/// reset-to-default steps and raise no StateChanged.
/// </summary>
public bool ProcessAdvancedChartAction(ChartAction action, bool recursive = false)
{
// Collects the result across cases; in DefaultTool it ORs the result of every step, so one mode
// that was on is enough to make it true.
bool anyAction = false;
try
{
if (action == null)
return false;

// 检查该操作当前是否允许执行
ChartActionState state = GetAdvancedChartActionState(action);
// Only IsEnabled stops the action here; IsVisible does not. The state is asked for with the action
// as given, before ChartCommand, so DisabledActions entries are matched against the caller's own
// type.
if (state == null || !state.IsEnabled)
return false;
// From here the action carries the chart's own type and details; for example Drawing with Pointer
// becomes DefaultTool with null details.
action = ChartCommand(action);

// A bool in Details is the wanted on/off value for the toggle cases that read it (Eraser,
// Selection, ZoomByRect); without one those cases flip their current value.
bool? checkedEnabled = null;
if (action.Details is bool)
checkedEnabled = (bool)action.Details;
// Set only when Details is a drawing tool itself; DeleteTool, CloneTool and ToolProperties read
// it.
DrawingTool tool = action.Details as DrawingTool;

// Sending an active mode again turns it off: for the eraser, selection, rect zoom, drawing tool
// and trading tool actions whose state is checked, DefaultTool runs instead, switching every mode
// off, and the method returns true without running the action itself.
if (IsCanceAction(action) && !recursive &&
GetAdvancedChartActionState(action).IsChecked)
{
ProcessAdvancedChartAction(ChartAction.Create(Charting.ChartActionType.DefaultTool, true, true), true);
return true;
}

// Every other type except the four listed first ends whatever mode is on. Example: picking the
// Line tool while the eraser is on runs DefaultTool, which turns the eraser off, and then the Line
// tool is set. Recursive calls skip this so DefaultTool's own inner calls do not loop back here.
if (action.ActionType != Charting.ChartActionType.DefaultTool &&
action.ActionType != Charting.ChartActionType.Zoom &&
action.ActionType != Charting.ChartActionType.SnapToCandle &&
action.ActionType != Charting.ChartActionType.InfoWindowDisplayMode &&
!GetAdvancedChartActionState(ChartAction.Create(Charting.ChartActionType.DefaultTool, null, true)).IsChecked &&
!recursive)
{
ProcessAdvancedChartAction(ChartAction.Create(Charting.ChartActionType.DefaultTool, true, true), true);
}

// enabled holds the new on/off value in the toggle cases; ht gathers the arguments handed to
// ShowScreen in the screen cases.
bool enabled = false;
Hashtable ht = new Hashtable();
switch (action.ActionType)
{
case Charting.ChartActionType.DefaultTool:
{
// SnapMode details let the caller keep the trading tool: any value other than All skips switching
// it off. Bool details, as the cancel path sends, fall back to All.
SnapMode mode = SnapMode.All;
if (action.Details is SnapMode) {
mode = (SnapMode)action.Details;
}
// Each mode is switched off through a recursive call with false details, so each case sets its
// mode off rather than flipping it, and none of them runs the cancel step or raises StateChanged.
anyAction |= ProcessAdvancedChartAction(ChartAction.Create(Charting.ChartActionType.ZoomByRect, false, true), true);
anyAction |= ProcessAdvancedChartAction(ChartAction.Create(Charting.ChartActionType.Eraser, false, true), true);
anyAction |= ProcessAdvancedChartAction(ChartAction.Create(Charting.ChartActionType.Selection, false, true), true);
if (mode == SnapMode.All)
anyAction |= ProcessAdvancedChartAction(ChartAction.Create(Charting.ChartActionType.TradingTool, false, true), true);
// The tool creator, the main window's moving tool and the orders renderer are reset as well; their
// bool results join the OR.
anyAction |= chart.ToolCreator.Cancel();
anyAction |= chart.MainWindow.ToolManager.CancelMoving();
anyAction |= chart.OrdersRenderer.Deactivate();
}
break;
// Needs the main window and InfoOverlay; without them nothing changes and anyAction stays false.
case Charting.ChartActionType.Eraser:
if (chart != null && chart.MainWindow != null && chart.InfoOverlay != null)
{
EraserTool eraser = chart.InfoOverlay;
// An explicit value wins, otherwise the eraser toggles. anyAction is true only on a real change:
// eraser on with Details false gives enabled false and true; eraser off with Details false gives
// false.
enabled = checkedEnabled.HasValue ? checkedEnabled.Value : !eraser.Enabled;
anyAction = eraser.Enabled != enabled;
eraser.Enabled = enabled;
}
break;
// Always flips; Details is not read, and this type is exempt from the reset to DefaultTool, so an
// active mode stays on.
case Charting.ChartActionType.SnapToCandle:
if (chart != null)
chart.SnapModeEnabled = !chart.SnapModeEnabled;
break;
case Charting.ChartActionType.StayDrawingMode:
if (chart != null)
{
chart.StayInDrawingMode = !chart.StayInDrawingMode;
}
break;
case Charting.ChartActionType.Selection:
if (chart != null && chart.MainWindow != null && chart.ClickOverlay != null)
{
SelectionTool selection = chart.ClickOverlay;
// Same rule as the eraser, on ClickOverlay.
enabled = checkedEnabled.HasValue ? checkedEnabled.Value : !selection.Enabled;
anyAction = selection.Enabled != enabled;
selection.Enabled = enabled;
}
break;
case Charting.ChartActionType.InstrumentsLookup:
if (chart != null)
{
// The lookup screen's result is read as text; a non-empty string makes the result true, null or an
// empty string false.
anyAction = !string.IsNullOrEmpty(chart.TerminalScreens.ShowScreen(ScreenType.InstrumentLookup, null) as string);
}
break;
case Charting.ChartActionType.ObjectManager:
if (chart != null)
{
// An enum in Details is passed on under the key objectManagerType; anything else opens the screen
// without arguments.
if (action.Details is Enum) {
chart.TerminalScreens.ShowScreen(ScreenType.ObjectManager, new Hashtable() { { "objectManagerType", action.Details } });
}
else {
chart.TerminalScreens.ShowScreen(ScreenType.ObjectManager, null);
}
}
break;
case Charting.ChartActionType.LayerManager:
// LayerManager and Properties both open the panel settings screen.
case Charting.ChartActionType.Properties:
chart.TerminalScreens.ShowScreen(ScreenType.PanelSettings, null);
break;
case Charting.ChartActionType.DeleteTool:
// Every window's tool manager is asked to remove the tool, whether or not it holds it.
if (tool != null)
{
for (int i = 0; i < chart.Layout.Windows.Count; i++) {
chart.Layout.Windows[i].ToolManager.RemoveTool(tool);
}
}
break;
case Charting.ChartActionType.DeleteAllTools:
if (chart != null) {
for (int i = 0; i < chart.Layout.Windows.Count; i++) {
chart.Layout.Windows[i].ToolManager.RemoveAllTools();
}
}
break;
case Charting.ChartActionType.DeleteSelectedTools:
for (int i = 0; i < chart.Layout.Windows.Count; i++) {
chart.Layout.Windows[i].ToolManager.RemoveSelectedTools();
}
break;
case Charting.ChartActionType.LockSelectedTools:
{
// The selection is copied into a new list before the loop. If any selected tool is unlocked, all
// get locked; only when all are locked are they all unlocked. Example: three selected, one
// unlocked, gives three locked.
List<DrawingTool> tools = new List<DrawingTool>(chart.SelectedDrawingTools);
bool lockTools = tools.Any(t => !t.IsLocked);
for (int i = 0; i < tools.Count; i++) {
tools[i].Model.DrawingState = lockTools ? ChartTools.DrawingState.LockedLocation : ChartTools.DrawingState.UnlockedLocation;
}
}
break;
case Charting.ChartActionType.DeleteToolsByType:
if (chart != null && action.Details is DataCacheToolToolType) {
for (int i = 0; i < chart.Layout.Windows.Count; i++) {
chart.Layout.Windows[i].ToolManager.RemoveToolsOfType((DataCacheToolToolType)action.Details);
}
}
break;
case Charting.ChartActionType.CloneTool:
if (tool != null)
{
for (int i = 0; i < chart.Layout.Windows.Count; i++) {
if (chart.Layout.Windows[i].ToolManager.ContainsTool(tool)) {
chart.Layout.Windows[i].ToolManager.IsFrozen = !chart.Layout.Windows[i].ToolManager.IsFrozen;
}
}
}
break;
case Charting.ChartActionType.ToolColor:
{
// Details must be a Color here (and an int for ToolWidth), else the cast throws and the catch logs
// it. Only tools whose property list has a Color item get the new color.
Color color = (Color)action.Details;
foreach (DrawingTool selectedTool in chart.SelectedDrawingTools)
{
if (PropertyItem.Find(selectedTool.Properties, "Color") != null)
selectedTool.Model.Color = color;
}
}
break;
case Charting.ChartActionType.ToolWidth:
{
// Same as ToolColor, for tools that list a Width property.
int width = (int)action.Details;
foreach (DrawingTool selectedTool in chart.SelectedDrawingTools)
{
if (PropertyItem.Find(selectedTool.Properties, "Width") != null)
selectedTool.Model.LineWidth = width;
}
}
break;
case Charting.ChartActionType.ToolProperties:
// Without a tool in Details the first selected tool is used; with none selected nothing opens.
if (tool == null) {
tool = chart.SelectedDrawingTools.FirstOrDefault();
}
if (tool != null)
{
// The ChartCurrentTF item is added to the list the tool returns, and the list goes to the
// properties screen with the tool as caller, a redraw callback and permission to reset to
// defaults.
ArrayList properties = tool.Properties;
if (chart != null)
{
PropertyItem tfi = new PropertyItem("ChartCurrentTF", chart.CurrentTimeFrame, 207, "property.Visibility");
properties.Add(tfi);
}
ht["Properties"] = properties;
ht["caller"] = tool;
ht["refreshHandler"] = new RefreshHandler(chart.RequestRedraw);
ht["allowResetToDefault"] = true;
chart.TerminalScreens.ShowScreen(ScreenType.Properties, ht);
}
break;
// Details must be the info window itself; the cast throws for anything else.
case Charting.ChartActionType.InfoWindowHide:
((InfoWindow)action.Details).DisplayMode = InfoWindow.InfoWindowDisplayMode.Hidden;
break;
case Charting.ChartActionType.InfoWindowShortMode:
((InfoWindow)action.Details).ShortMode = !((InfoWindow)action.Details).ShortMode;
break;
case Charting.ChartActionType.InfoWindowSettings:
ht["PanelSettingsDefaultPage"] = 8;
chart.TerminalScreens.ShowScreen(ScreenType.PanelSettings, ht);
break;
case Charting.ChartActionType.PlateOverlayVisible:
((ChartOverlay)action.Details).Renderer.Visible = !((ChartOverlay)action.Details).Renderer.Visible;
break;
case Charting.ChartActionType.PlateOverlayRemove:
chart.RemoveOverlay((ChartOverlay)action.Details);
break;
case Charting.ChartActionType.PlateOverlaySettings:
ht["overlay"] = (ChartOverlay)action.Details;
chart.TerminalScreens.ShowScreen(ScreenType.OverlaySettings, ht);
break;
case Charting.ChartActionType.PlateIndicatorVisible:
((IndicatorPlate2)action.Details).Visible = !((IndicatorPlate2)action.Details).Visible;
break;
case Charting.ChartActionType.PlateIndicatorRemove:
chart.RemoveIndicator((IndicatorPlate2)action.Details, true, true, false);
break;
case Charting.ChartActionType.PlateIndicatorDuplicate:
try
{
// A fresh module is looked up by the existing indicator's name, given the existing indicator's
// properties through callBack, and added with the existing plate's visibility. Failures are logged
// inside this case and the switch carries on to break.
Indicator im = UserSession.Current.GetIndicatorModule(((PlateIndicatorHost)action.Details).Indicator.Name) as Indicator;
if (im != null)
{
PlateIndicatorHost i = (PlateIndicatorHost)action.Details;
im.callBack(i.Indicator.Properties);
chart.AddIndicator(im, true, i.Visible, true, false);
}
}
catch (Exception ex)
{
Utils.LogException(ex);
}
break;
case Charting.ChartActionType.PlateIndicatorEdit:
if (chart != null && action.Details is PlateIndicatorHost) {
// Opens the script editor on the indicator's file path; the state for this action disables it for
// scripts under the program's folder.
ht["fileName"] = ((ProtectedIndicator)((PlateIndicatorHost)action.Details).Indicator).FilePath;
chart.TerminalScreens.ShowScreen(ScreenType.ScriptEditor, ht);
anyAction = true;
}
break;
case Charting.ChartActionType.PlateIndicatorSettings:
{
IndicatorPlate2 g = action.Details as IndicatorPlate2;
g.UpdateIndicatorProperties();
ArrayList properties = g.Properties;
if (chart != null)
{
PropertyItem tfi = new PropertyItem("ChartCurrentTF", chart.CurrentTimeFrame, 207, "property.Visibility");
properties.Add(tfi);
}
ht["Properties"] = properties;
ht["caller"] = g;
ht["allowResetToDefault"] = true;
chart.TerminalScreens.ShowScreen(ScreenType.Properties, ht);
// After ShowScreen the windows are laid out again; if the settings need a recalculation, the
// indicator is marked not calculated and ExportService.CompleteAndRefresh is queued on the thread
// pool with the indicator as its state.
chart.LayoutWindowsContainers();
if (g.NeedRecalc)
{
((PlateIndicatorHost)action.Details).Indicator.SetCalculated(false);
ThreadPool.QueueUserWorkItem(new WaitCallback(ExportService.CompleteAndRefresh), ((PlateIndicatorHost)action.Details).Indicator);
}
}
break;
// The trading cases cast the terminal screens to IVisualTradingHost and pass Details, cast to the
// order or position type, with the matching visual trading action; Details of another type throws
// and is logged by the catch.
case Charting.ChartActionType.CancelOrderItem:
((ChartStyles.IVisualTradingHost)chart.TerminalScreens).VisualTrading((OrderTypes.ProtectiveOrder)action.Details, VisualTradingAction.ORDER_CANCEL, null);
break;
case Charting.ChartActionType.CancelByAccount:
((ChartStyles.IVisualTradingHost)chart.TerminalScreens).VisualTrading((OrderTypes.ProtectiveOrder)action.Details, VisualTradingAction.CancelByAccount, null);
break;
case Charting.ChartActionType.Breakeven:
((ChartStyles.IVisualTradingHost)chart.TerminalScreens).VisualTrading((Position)action.Details, VisualTradingAction.Breakeven, null);
break;
case Charting.ChartActionType.CancelByInstrument:
((ChartStyles.IVisualTradingHost)chart.TerminalScreens).VisualTrading((OrderTypes.ProtectiveOrder)action.Details, VisualTradingAction.CancelByInstrument, null);
break;
case Charting.ChartActionType.ClosePosition:
((ChartStyles.IVisualTradingHost)chart.TerminalScreens).VisualTrading((OrderTypes.ProtectiveOrder)action.Details, VisualTradingAction.PositionClose, null);
break;
case Charting.ChartActionType.CloseAll:
((ChartStyles.IVisualTradingHost)chart.TerminalScreens).VisualTrading((OrderTypes.ProtectiveOrder)action.Details, VisualTradingAction.CloseAll, null);
break;
case Charting.ChartActionType.ModifyOrder:
case Charting.ChartActionType.ModifyPosition:
((ChartStyles.IVisualTradingHost)chart.TerminalScreens).VisualTrading((OrderTypes.ProtectiveOrder)action.Details, VisualTradingAction.ORDER_PENDING_PRICE_MODIFY, null);
break;
case Charting.ChartActionType.ExecuteAsMarket:
((ChartStyles.IVisualTradingHost)chart.TerminalScreens).VisualTrading((OrderTypes.ProtectiveOrder)action.Details, VisualTradingAction.ORDER_MOBILE_TO_MARKET, null);
break;
case Charting.ChartActionType.ZoomByRect:
// Explicit value or toggle, like the eraser; DefaultTool sends false here to turn rect zoom off.
enabled = checkedEnabled.HasValue ? checkedEnabled.Value : !chart.ZoomSelection.Enabled;
anyAction = chart.ZoomSelection.Enabled != enabled;
chart.ZoomSelection.Enabled = enabled;
break;
case Charting.ChartActionType.DrawingTool:
if (action.Details is DataCacheToolToolType)
{
// Hands the tool type to the tool creator; Details of any other kind, such as a tool group, do
// nothing.
DataCacheToolToolType toolType = (DataCacheToolToolType)action.Details;
if (chart != null) {
chart.ToolCreator.Reset(toolType);
}
}
break;
case Charting.ChartActionType.DrawingType:
if (action.Details is AdvancedChartDrawingType) {
// Any Details other than a drawing type makes the method return false at once; the finally block
// still redraws and raises StateChanged.
chart.CommandExecutor.ExecuteCommand(new ChartItemCommand(ChartPropertyKey.DrawingType), (AdvancedChartDrawingType)action.Details);
}
else {
return false;
}
break;
case Charting.ChartActionType.EditBars:
if (action.Details is AdvancedChartEditBarsEnum) {
chart.BarSelection.ApplyEditAction((AdvancedChartEditBarsEnum)action.Details);
}
else {
return false;
}
break;
case Charting.ChartActionType.TimeFrame:
if (action.Details is Charting3.TimeFrameInfo) {
Charting3.TimeFrameInfo timeFrame = (Charting3.TimeFrameInfo)action.Details;
if (chart != null) {
Charting3.TimeFrameInfo newTimeFrame = timeFrame;
// CopyWith is called on the current time frame with the chosen period, data type and additional
// key, and the result is applied through the Selection command; without a TimeFrameInfo the time
// frame editor opens.
newTimeFrame = chart.CurrentTimeFrame.CopyWith(timeFrame.Period, timeFrame.ChartDataType, timeFrame.AdditionalKey);
chart.CommandExecutor.ExecuteCommand(new ChartItemCommand(ChartPropertyKey.Selection), newTimeFrame);
}
}
else if (chart != null) {
chart.TerminalScreens.ShowScreen(ScreenType.TimeFrameEditor, null);
}
break;
case Charting.ChartActionType.ScrollChart:
if (chart != null && chart.MainWindow != null && action.Details is ChartActionArgs scroll) {
// Dragging the time scale to the right shows older bars: the last bar shown moves left by a
// thirtieth of the visible bars (at least one bar) per step.
double step = Math.Max(1d, Math.Round(chart.MainWindow.VisibleBarCount / 30d));
// Worked numbers: 90 visible bars give a step of 3, so LastBar 500 dragged right becomes 497; 10
// bars give round(0.33) = 0, raised to 1. Math.Round rounds halves to even, so 45 bars give 1.5 →
// 2 and 75 bars give 2.5 → 2.
chart.CheckAndSeti1(chart.MainWindow.LastBar + (scroll.Direction == ChartDragDirection.Right ? -step : step), false, null, null, false, true);
anyAction = true;
}
break;
case Charting.ChartActionType.ScrollToNextBar:
if (chart != null) {
chart.CheckAndSeti1(chart.MainWindow.LastBar + 1d, false, null, null, false, false);
}
break;
case Charting.ChartActionType.Zoom:
if (chart != null)
{
// Details must be a ChartMouseEvent; zoom buttons and the wheel reach here through ChartCommand,
// which builds one from a drag direction.
ChartMouseEvent mouseEvent = action.Details as ChartMouseEvent;
if (mouseEvent != null)
{
switch (mouseEvent.Type)
{
case AlertFlags.ZoomIn:
{
if (mouseEvent.MouseLocation != Point.Empty) {
// Zoom about the cursor: the bar under the cursor's x is read before and after ZoomIn, and LastBar
// moves by the difference so the first bar is under the cursor again. Example: bar 480 before and
// 490 after lowers LastBar by 10.
decimal timeBefore = chart.MainWindow.Scale.PixelToTime(mouseEvent.MouseLocation.X);
double barBefore = Math.Round(chart.MainWindow.Scale.TimeToBar(timeBefore));
chart.MainWindow.ZoomIn();
decimal timeAfter = chart.MainWindow.Scale.PixelToTime(mouseEvent.MouseLocation.X);
double barAfter = Math.Round(chart.MainWindow.Scale.TimeToBar(timeAfter));
chart.CheckAndSeti1(chart.MainWindow.LastBar + (barBefore - barAfter), true, null, null, false, false);
}
else {
// Without a mouse location (Point.Empty) the zoom keeps LastBar where it was.
chart.MainWindow.ZoomIn();
chart.CheckAndSeti1(chart.MainWindow.LastBar, false, null, null, false, false);
}
// When zoom-in hits its limit while rect zoom is on, the rect zoom button's action runs
// non-recursively; as its state is checked, the cancel step turns rect zoom off through
// DefaultTool, and rectZoomSuspended remembers it for the next zoom-out.
ChartActionState rectState = GetAdvancedChartActionState(ChartAction.Create(Charting.ChartActionType.Zoom, new ChartMouseEvent(AlertFlags.ZoomByRect), true));
if (!chart.MainWindow.CanZoomIn && rectState.IsChecked) {
ProcessAdvancedChartAction(ChartAction.Create(Charting.ChartActionType.Zoom, new ChartMouseEvent(AlertFlags.ZoomByRect), true), false);
rectZoomSuspended = true;
}
// Invalidate is called only when the chart has a navigator; every path also ends in RequestRedraw
// in the finally block.
if (chart.Navigator != null) {
chart.Invalidate();
}
anyAction = true;
}
break;
case AlertFlags.ZoomOut:
{
if (mouseEvent.MouseLocation != Point.Empty) {
decimal timeBefore = chart.MainWindow.Scale.PixelToTime(mouseEvent.MouseLocation.X);
double barBefore = Math.Round(chart.MainWindow.Scale.TimeToBar(timeBefore));
chart.MainWindow.ZoomOut();
decimal timeAfter = chart.MainWindow.Scale.PixelToTime(mouseEvent.MouseLocation.X);
double barAfter = Math.Round(chart.MainWindow.Scale.TimeToBar(timeAfter));
chart.CheckAndSeti1(chart.MainWindow.LastBar + (barBefore - barAfter), true, null, null, false, false);
}
else {
chart.MainWindow.ZoomOut();
chart.CheckAndSeti1(chart.MainWindow.LastBar, false, null, null, false, false);
}
if (chart.Navigator != null) {
chart.Invalidate();
}
// If zoom-in had suspended rect zoom, the same action runs again; rect zoom is off by now, so it
// passes the cancel step and, if the window can zoom in, turns rect zoom back on.
if (rectZoomSuspended) {
rectZoomSuspended = false;
ProcessAdvancedChartAction(ChartAction.Create(Charting.ChartActionType.Zoom, new ChartMouseEvent(AlertFlags.ZoomByRect), true), false);
}
anyAction = true;
}
break;
// Rect zoom button: with zoom-in at its limit nothing happens; otherwise DefaultTool runs when
// rect zoom is on, else ZoomByRect runs with null details, which flips it on.
case AlertFlags.ZoomByRect:
if (chart.MainWindow.CanZoomIn) {
if (chart.ZoomSelection.Enabled) {
anyAction = ProcessAdvancedChartAction(ChartAction.Create(Charting.ChartActionType.DefaultTool, true, true), false);
}
else {
anyAction = ProcessAdvancedChartAction(ChartAction.Create(Charting.ChartActionType.ZoomByRect, null, true), false);
if (chart.Navigator != null) {
chart.Invalidate();
}
}
}
break;
default:
anyAction = false;
break;
}
}
}
break;
case Charting.ChartActionType.AutoScale:
{
// AutoScale and ManualScale set the window's flag instead of flipping it, so repeating either
// changes nothing; Details must be the ChartWindow.
ChartWindow window = action.Details as ChartWindow;
if (window != null) {
window.AutoScale = true;
}
}
break;
case Charting.ChartActionType.ManualScale:
{
ChartWindow window = action.Details as ChartWindow;
if (window != null) {
window.AutoScale = false;
}
}
break;
case Charting.ChartActionType.RecenterChart:
{
ChartWindow window = action.Details as ChartWindow;
if (window != null) {
window.Recenter = !window.Recenter;
}
}
break;
case Charting.ChartActionType.FitIndicators:
{
ChartWindow window = action.Details as ChartWindow;
if (window != null && chart != null) {
// The Fit cases flip whether each source takes part in autoscaling: this window's indicators here,
// the chart-wide orders, day high/low and alerts renderers below.
window.AutoscaleOptions.FitIndicators = !window.AutoscaleOptions.FitIndicators;
}
}
break;
case Charting.ChartActionType.FitOrdersPositions:
if (chart != null) {
chart.OrdersRenderer.FitOrdersPositions = !chart.OrdersRenderer.FitOrdersPositions;
}
break;
case Charting.ChartActionType.FitDay:
if (chart != null) {
chart.HighLowRenderer.UseInAutoscale = !chart.HighLowRenderer.UseInAutoscale;
}
break;
case Charting.ChartActionType.FitDrawings:
{
ChartWindow window = action.Details as ChartWindow;
if (window != null) {
// Flips UseInAutoscale on the window's drawings autoscale renderer, when the window has one.
DrawingAutoscale drawings = window.GetRenderer<DrawingAutoscale>();
if (drawings != null) {
drawings.UseInAutoscale = !drawings.UseInAutoscale;
}
}
}
break;
case Charting.ChartActionType.FitAlerts:
if (chart != null) {
chart.OrdersRenderer.FitAlerts = !chart.OrdersRenderer.FitAlerts;
}
break;
case Charting.ChartActionType.ScaleType:
{
// Details is a three-item array: the new DataMode, the scale settings and the window; ChartCommand
// builds it for YAxisScale from the chart's ScaleSettings and MainWindow.
DataMode scaleType = (DataMode)((object[])action.Details)[0];
CashItemSettings settings = (CashItemSettings)((object[])action.Details)[1];
ChartWindow window = (ChartWindow)((object[])action.Details)[2];
DataMode previousType = settings.ScaleType;
settings.ScaleType = scaleType;
// Only a manually scaled window keeps its own Maximum and Minimum, so only then are they
// converted; an auto-scaled window gets its limits from CalculateMinMax below. Linear has no
// converter, so from or to stays null for it: Linear to Logarithmic chains from null to LogScale.
if (!window.AutoScale && previousType != scaleType) {
ValueConverter from = null;
if (previousType == DataMode.Relative) {
from = settings.RelativeScale;
}
else if (previousType == DataMode.Logarithmic) {
from = settings.LogScale;
}
ValueConverter to = null;
if (settings.ScaleType == DataMode.Relative) {
to = settings.RelativeScale;
}
else if (settings.ScaleType == DataMode.Logarithmic) {
to = settings.LogScale;
}
// Both limits go through the same from/to chain.
window.Maximum = ValueConverter.ChainConvert(window.Maximum, from, to);
window.Minimum = ValueConverter.ChainConvert(window.Minimum, from, to);
}
if (chart != null) {
chart.CalculateMinMax();
}
}
break;
case Charting.ChartActionType.InvertScale:
{
ChartWindow window = action.Details as ChartWindow;
// Inverts only windows that have a Scale; the state reads Inverted under the same test.
if (window?.Scale != null) {
window.Inverted = !window.Inverted;
}
}
break;
case Charting.ChartActionType.SelectOverlay:
{
ChartOverlay overlay = action.Details as ChartOverlay;
if (overlay != null && chart != null) {
chart.SelectedOverlay = overlay;
}
}
break;
case Charting.ChartActionType.HistorySource:
if (action.Details is AvailabilityQuery) {
// Applies the query's Kind as the chart's series kind through the SeriesKind command.
chart.CommandExecutor.ExecuteCommand(new ChartItemCommand(ChartPropertyKey.SeriesKind), ((AvailabilityQuery)action.Details).Kind);
}
break;
case Charting.ChartActionType.Indicators:
if (chart != null && action.Details is ScreenType) {
// The lookup screen opens in indicator mode and returns a name; a non-empty name is looked up as
// an indicator module and added. Bool true in Details, which ChartCommand sends for
// RemoveAllTools, removes every indicator instead.
string indicatorName = chart.TerminalScreens.ShowScreen((ScreenType)action.Details, new Hashtable() { { "ScriptLookupMode", ScriptLookupMode.Indicators } }) as string;
if (!string.IsNullOrEmpty(indicatorName)) {
Indicator indicator = UserSession.Current.GetIndicatorModule(indicatorName) as Indicator;
if (indicator != null) {
chart.AddIndicator(indicator, false, true, true, false);
}
}
}
else if (action.Details is bool && (bool)action.Details && chart != null) {
chart.RemoveAllIndicators(true, false);
}
break;
case Charting.ChartActionType.View:
if (action.Details is CursorMode && chart != null) {
ChartIndicatorBase chartObject;
switch ((CursorMode)action.Details) {
case CursorMode.DrawingToolbar:
case CursorMode.Toolbar:
case CursorMode.OrderEntry:
// Toolbar kinds are shown through the toolbar screen with isSet true; the state asks the same
// screen with isSet false whether they are shown.
chart.TerminalScreens.ShowScreen(ScreenType.Toolbar, new Hashtable() { { "isSet", true }, { "toolBarType", (CursorMode)action.Details } });
break;
case CursorMode.PreviousCloseLine:
// First needs a PreviousCloseLine in the price window. Without one it throws, and the catch logs
// the error.
chartObject = chart.Layout.MainWindow.Renderers.First(x => x is PreviousCloseLine);
(chartObject as PreviousCloseLine).ShowPrevCloseLine = !(chartObject as PreviousCloseLine).ShowPrevCloseLine;
break;
case CursorMode.TimeToNextBar:
// First throws when the price window has no such renderer, as in the previous close case above.
chartObject = chart.Layout.MainWindow.Renderers.First(x => x is TimeToNextBarLine);
chartObject.Visible = !chartObject.Visible;
break;
case CursorMode.DayHighLow:
// DayHighLow flips the visibility of the whole previous close renderer; the settlement cases below
// flip single flags on it.
chartObject = chart.Layout.MainWindow.Renderers.First(x => x is PreviousCloseLine);
chartObject.Visible = !chartObject.Visible;
break;
case CursorMode.InfoWindow:
// The info window is the chart's ChartSession; nothing happens when it is null.
chartObject = chart?.ChartSession;
if (chartObject != null) {
chartObject.Visible = !chartObject.Visible;
}
break;
case CursorMode.VolumeBars:
chart.VolumeRenderer.Visible = !chart.VolumeRenderer.Visible;
break;
case CursorMode.TimeGrid:
chart.TimeScaleSettings.GridVisible = !chart.TimeScaleSettings.GridVisible;
break;
case CursorMode.PriceGrid:
chart.PriceScaleSettings.GridVisible = !chart.PriceScaleSettings.GridVisible;
break;
case CursorMode.Crosshair:
// Both crosshair lines take the negation of the horizontal one, so they end up equal: horizontal
// on and vertical off gives both off.
chart.GridRenderer.ShowHorizontal = chart.GridRenderer.ShowVertical = !chart.GridRenderer.ShowHorizontal;
break;
case CursorMode.SettlementPrice:
chartObject = chart.Layout.MainWindow.Renderers.First(x => x is PreviousCloseLine);
(chartObject as PreviousCloseLine).ShowSettlementPrice = !(chartObject as PreviousCloseLine).ShowSettlementPrice;
break;
case CursorMode.PrevSettlementPrice:
chartObject = chart.Layout.MainWindow.Renderers.First(x => x is PreviousCloseLine);
(chartObject as PreviousCloseLine).ShowPrevSettlementPrice = !(chartObject as PreviousCloseLine).ShowPrevSettlementPrice;
break;
case CursorMode.Dividends:
chart.TimeLabelRenderer.Visible = !chart.TimeLabelRenderer.Visible;
break;
}
}
break;
case Charting.ChartActionType.Overlays:
if (chart != null && action.Details is ScreenType) {
// ScreenType Details opens the overlay lookup whatever screen type was given; bool true removes
// every overlay.
chart.TerminalScreens.ShowScreen(ScreenType.OverlayLookup, null);
}
else if (action.Details is bool && (bool)action.Details && chart != null) {
chart.RemoveAllOverlays();
}
break;
case Charting.ChartActionType.TimeSeparators:
if (action.Details is IndicatorKind) {
// Each IndicatorKind flips its own separator on the time scaler; other kinds and a null scaler
// change nothing.
var timeScale = chart.TimeScaler;
if (timeScale != null) {
switch ((IndicatorKind)action.Details) {
case IndicatorKind.Day:
timeScale.ShowDaySeparator = !timeScale.ShowDaySeparator;
break;
case IndicatorKind.Week:
timeScale.ShowWeekSeparator = !timeScale.ShowWeekSeparator;
break;
case IndicatorKind.Month:
timeScale.ShowMonthSeparator = !timeScale.ShowMonthSeparator;
break;
case IndicatorKind.Year:
timeScale.ShowYearSeparator = !timeScale.ShowYearSeparator;
break;
}
}
}
break;
case Charting.ChartActionType.ShowEmptyBars:
if (chart != null) {
// The command receives the negation of ScaleSettings.ShouldRecalc, the value the state shows as
// checked.
chart.CommandExecutor.ExecuteCommand(new ChartItemCommand(ChartPropertyKey.ExtendedMode), !chart.ScaleSettings.ShouldRecalc);
}
break;
case Charting.ChartActionType.ShowAllSessions:
if (chart != null) {
chart.CommandExecutor.ExecuteCommand(new ChartItemCommand(ChartPropertyKey.SkipGaps), !chart.ShowAllSessions);
}
break;
case Charting.ChartActionType.Refresh:
if (chart != null) {
// Charts without a link key, or every chart when the setting is on, reload alone. A linked chart
// reloads its whole group unless that group's reload is running, in which case only the result is
// set.
if (disableRefreshAllCharts || string.IsNullOrEmpty(chart.LinkKey)) {
chart.ReloadChart(true, false, false);
}
else if (!refreshingKeys.Contains(chart.LinkKey)) {
RefreshLinkedCharts();
}
anyAction = true;
}
break;
case Charting.ChartActionType.VolumeModeSelection:
{
// Flips one volume mode; the state disables the only checked mode, so through menus at least one
// mode stays checked.
VolumeMode volumeMode = (VolumeMode)action.Details;
chart.VolumeSettings.Modes[volumeMode].IsChecked = !chart.VolumeSettings.Modes[volumeMode].IsChecked;
anyAction = true;
}
break;
case Charting.ChartActionType.NewOrder:
if (chart != null) {
chart.TerminalScreens.ShowScreen(ScreenType.Panel, new Hashtable() { { "panelName", "NAME_ORDERCOMPOSIT_PANEL" } });
}
break;
case Charting.ChartActionType.TradingTool:
if (chart != null) {
// Details becomes the tradingFlag argument; DefaultTool sends false here.
if (action.Details != null) {
chart.TerminalScreens.ShowScreen(ScreenType.TradingTool, new Hashtable() { { "tradingFlag", action.Details } });
}
else {
chart.TerminalScreens.ShowScreen(ScreenType.TradingTool, null);
}
}
break;
case Charting.ChartActionType.RecalculateBarPattern:
chart.DragRenderer.CalculateData();
break;
case Charting.ChartActionType.TimeAndSalesAnalysis:
if (chart != null) {
chart.TerminalScreens.ShowScreen(ScreenType.Toolbar, new Hashtable() { { "isSet", true }, { "toolBarType", CursorMode.TimeAndSales } });
}
break;
case Charting.ChartActionType.PriceStatistic:
if (chart != null) {
chart.TerminalScreens.ShowScreen(ScreenType.Toolbar, new Hashtable() { { "isSet", true }, { "toolBarType", CursorMode.PriceStatistic } });
}
break;
case Charting.ChartActionType.VolumeProfile:
if (chart != null) {
// Turning volume profile on while none of its three parts is visible shows the right-hand one.
chart.VolumeProfileActive = !chart.VolumeProfileActive;
if (chart.VolumeProfileActive && !chart.LeftVolumeProfile.Visible && !chart.RightVolumeProfile.Visible && !chart.FillVolumeProfile.Visible) {
chart.RightVolumeProfile.Visible = true;
}
}
break;
case Charting.ChartActionType.ExternalAction1:
case Charting.ChartActionType.ExternalAction2:
case Charting.ChartActionType.ExternalAction3:
// The action type is passed to ProcessAction as an int; a null chart or null screens do nothing.
chart?.TerminalScreens?.ProcessAction((int)action.ActionType);
break;
case Charting.ChartActionType.ExportData:
if (chart != null && chart.CurrentCashItem != null) {
// The chart's bars in the range of its own history request go to a CSV file in the program's
// export folder, with the program's export settings (made once, with every column).
ExportDataSettings settings = Utils.ExportSettings;
if (settings == null) {
settings = Utils.ExportSettings = new ExportDataSettings();
settings.FieldsOrder = settings.FieldsOrder;
settings.DirectoryName = AppConfig.ExportFolder;
}
// CreateDirectory does nothing when the folder already exists.
Directory.CreateDirectory(settings.DirectoryName);
ExportService.Enabled = true;
string error = null;
// On false the error text filled by the export is shown to the user.
anyAction = ExportService.ExportCashItem(chart.CurrentCashItem, chart.CreateHistoryParams(), settings, null, out int exported, ref error);
if (!anyAction) {
Utils.ShowError(error);
}
}
break;
case Charting.ChartActionType.VolumeBars:
if (chart != null) {
// hadAnalysis is read before the toggle: when no analysis renderer is left OnAnalysisHidden runs,
// and when this toggle makes the first one appear the current series is requested with false.
bool hadAnalysis = chart.HasAnalysisRenderers;
chart.VolumeRenderer.Visible = !chart.VolumeRenderer.Visible;
if (!chart.HasAnalysisRenderers) {
chart.OnAnalysisHidden();
}
if (!hadAnalysis && chart.HasAnalysisRenderers) {
chart.CurrentSeries.Request(false);
}
}
break;
case Charting.ChartActionType.Vwap:
case Charting.ChartActionType.VwapBands:
if (chart != null) {
VwapIndicator vwap = chart.CrosshairRenderer;
if (action.ActionType == Charting.ChartActionType.Vwap) {
vwap.Visible = !vwap.Visible;
if (vwap.Visible && vwap.VisibleLineCount == 0) {
vwap.SetLineEnabled(0, true);
}
}
else {
vwap.ShowLines = !vwap.ShowLines;
}
}
break;
case Charting.ChartActionType.BarStatistics:
if (chart != null) {
bool hadAnalysis = chart.HasAnalysisRenderers;
chart.OrderRenderer.Visible = !chart.OrderRenderer.Visible;
if (chart.OrderRenderer.Visible) {
chart.OrderRenderer.ScheduleCalculation();
// When the statistics block is wider than one bar at the current zoom a confirmation opens; its
// action sets the zoom to the step at index 9 of ZoomSteps.
if (chart.OrderRenderer.BarSize.Width > chart.MainWindow.BarWidth) {
chart.TerminalScreens.ShowScreen(ScreenType.Confirmation, new Hashtable() { { "message", Localization2.Translate("chart.barStatitics.ErrorScreen.message") },
{ "caption", Localization2.Translate("chart.barStatitics.ErrorScreen.caption") },
{ "yesText", Localization2.Translate("chart.barStatitics.ErrorScreen.yesText") },
{ "noText", Localization2.Translate("chart.barStatitics.ErrorScreen.noText") },
{ "action", new Action(() =>
{
chart.MainWindow.SetZoomScale(chart.MainWindow.ZoomSteps[9]);
}) } });
}
}
if (!chart.HasAnalysisRenderers) {
chart.OnAnalysisHidden();
}
if (!hadAnalysis && chart.HasAnalysisRenderers) {
chart.CurrentSeries.Request(false);
}
}
break;
// For the two period errors the confirmation's action switches to the time frame built from the
// values shown, through the chart's own processor and non-recursively.
case Charting.ChartActionType.Seasonality:
if (chart != null) {
chart.ChangeSymbolRenderer.Visible = !chart.ChangeSymbolRenderer.Visible;
}
if (chart.ChangeSymbolRenderer.Visible)
{
if (chart.ChangeSymbolRenderer.Error == SesonalityErrorEnum.WrongAgregation || chart.ChangeSymbolRenderer.Error == SesonalityErrorEnum.WrongPeriod)
{
chart.TerminalScreens.ShowScreen(ScreenType.Confirmation, new Hashtable() { { "message", Localization2.Translate("chart.sesonality.ErrorScreen.message") },
{ "caption", Localization2.Translate("chart.sesonality.ErrorScreen.caption") },
{ "yesText", Localization2.Translate("chart.sesonality.ErrorScreen.yesText") },
{ "noText", Localization2.Translate("chart.sesonality.ErrorScreen.noText") },
{ "action", new Action(() =>
{
chart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(Charting.ChartActionType.TimeFrame,
new Charting3.TimeFrameInfo(1440, -1, ChartDataType.Default, string.Empty), true), false);
}) } });
}
}
break;
case Charting.ChartActionType.BarPattern:
if (chart != null)
{
chart.DragRenderer.Visible = !chart.DragRenderer.Visible;
chart.DragRenderer.CalculateData();
// CalculateData runs right after the toggle; if the pattern is visible but still not calculated,
// the confirmation's action runs RecalculateBarPattern, whose state is enabled only while not
// calculated.
if (chart.DragRenderer.Visible && !chart.DragRenderer.IsCalculated)
{
chart.TerminalScreens.ShowScreen(ScreenType.Confirmation, new Hashtable() { { "message", Localization2.Translate("chart.barPattern.ErrorScreen.message") },
{ "caption", Localization2.Translate("chart.barPattern.ErrorScreen.caption") },
{ "yesText", Localization2.Translate("chart.barPattern.ErrorScreen.yesText") },
{ "noText", Localization2.Translate("chart.barPattern.ErrorScreen.noText") },
{ "action", new Action(() =>
{
ProcessAdvancedChartAction(ChartAction.Create(Charting.ChartActionType.RecalculateBarPattern, null, true), false);
}) } });
}
}
break;
case Charting.ChartActionType.PriceStatisticSettings:
if (chart != null) {
chart.TerminalScreens.ShowScreen(ScreenType.PanelSettings, new Hashtable() { { "PanelSettingsDefaultPage", 9 } });
}
break;
case Charting.ChartActionType.VolumeProfileSettings:
if (chart != null) {
chart.TerminalScreens.ShowScreen(ScreenType.PanelSettings, new Hashtable() { { "PanelSettingsDefaultPage", 10 } });
}
break;
case Charting.ChartActionType.VolumeBarsSettings:
if (chart != null) {
chart.TerminalScreens.ShowScreen(ScreenType.PanelSettings, new Hashtable() { { "PanelSettingsDefaultPage", 12 } });
}
break;
case Charting.ChartActionType.VwapSettings:
if (chart != null) {
chart.TerminalScreens.ShowScreen(ScreenType.PanelSettings, new Hashtable() { { "PanelSettingsDefaultPage", 18 } });
}
break;
case Charting.ChartActionType.BarStatisticsSettings:
if (chart != null) {
chart.TerminalScreens.ShowScreen(ScreenType.PanelSettings, new Hashtable() { { "PanelSettingsDefaultPage", 11 } });
}
break;
case Charting.ChartActionType.SeasonalitySettings:
if (chart != null) {
chart.TerminalScreens.ShowScreen(ScreenType.PanelSettings, new Hashtable() { { "PanelSettingsDefaultPage", 13 } });
}
break;
case Charting.ChartActionType.TimeAndSalesAnalysisSettings:
if (chart != null) {
chart.TerminalScreens.ShowScreen(ScreenType.PanelSettings, new Hashtable() { { "PanelSettingsDefaultPage", 14 } });
}
break;
case Charting.ChartActionType.BarPatternSettings:
if (chart != null) {
chart.TerminalScreens.ShowScreen(ScreenType.PanelSettings, new Hashtable() { { "PanelSettingsDefaultPage", 15 } });
}
break;
case Charting.ChartActionType.CancelStopLoss:
((ChartStyles.IVisualTradingHost)chart.TerminalScreens).VisualTrading((OrderTypes.ProtectiveOrder)action.Details, VisualTradingAction.CancelStopLoss, null);
break;
case Charting.ChartActionType.CancelTakeProfit:
((ChartStyles.IVisualTradingHost)chart.TerminalScreens).VisualTrading((OrderTypes.ProtectiveOrder)action.Details, VisualTradingAction.CancelTakeProfit, null);
break;
case Charting.ChartActionType.InfoWindowDisplayMode:
{
InfoWindow infoWindow = chart?.ChartSession;
// A mode in Details is set as given; without Details, Floated switches to Default and any other
// mode, Hidden included, to Floated.
if (action.Details != null) {
if (infoWindow != null) {
infoWindow.DisplayMode = (InfoWindow.InfoWindowDisplayMode)action.Details;
}
}
else if (infoWindow != null) {
if (infoWindow.DisplayMode == InfoWindow.InfoWindowDisplayMode.Floated) {
infoWindow.DisplayMode = InfoWindow.InfoWindowDisplayMode.Default;
}
else {
infoWindow.DisplayMode = InfoWindow.InfoWindowDisplayMode.Floated;
}
}
}
break;
case Charting.ChartActionType.InfoWindowDefaultLocation:
if (chart?.ChartSession != null) {
chart?.ChartSession.ResetLocation(chart.MainWindow);
}
break;
case Charting.ChartActionType.AnalysisSettings:
if (chart != null) {
chart.TerminalScreens.ShowScreen(ScreenType.PanelSettings, new Hashtable() { { "PanelSettingsDefaultPage", 19 } });
}
break;
case Charting.ChartActionType.CancelOrder:
break;
}
}
catch (Exception ex)
{
// Every failure, bad casts of Details included, is logged and swallowed; the result is then
// whatever anyAction held.
Utils.LogException(ex);
}
finally
{
// Runs on every path, returns inside the try included: the chart is redrawn, and only
// non-recursive calls raise StateChanged, so DefaultTool's inner steps add no events.
chart?.RequestRedraw();
if (!recursive)
RaiseStateChanged();
}

return anyAction;
}

/// <summary>
/// Reloads this chart, then every other chart in the open forms with the same link key. The key is
/// listed in refreshingKeys first and removed in finally, even when a reload throws, so a later
/// Refresh can run again.
/// </summary>
private void RefreshLinkedCharts()
{
activeLinkKey = chart.LinkKey;
// A key already listed means that group's reload is running; this call then does nothing.
if (!refreshingKeys.Contains(activeLinkKey)) {
refreshingKeys.Add(activeLinkKey);
}
else {
return;
}
try {
// This processor's own chart first, then every chart of the same link group in the open forms.
chart.ReloadChart(true, false, false);
// ToList takes a snapshot, so the loop does not run over Application.OpenForms itself while charts
// reload.
foreach (Form form in Application.OpenForms.OfType<Form>().ToList()) {
foreach (AdvancedChartControl other in FindCharts(form)) {
// The own chart reloaded above and is skipped; charts with another key or none are left alone.
if (other != chart && other.LinkKey == activeLinkKey) {
other.ReloadChart(true, false, false);
}
}
}
}
finally {
refreshingKeys.Remove(activeLinkKey);
activeLinkKey = null;
}
}

/// <summary>
/// Walks the control tree depth-first and yields every AdvancedChartControl found, including ones
/// nested inside another chart's controls; the parent itself is never yielded.
/// </summary>
private static IEnumerable<AdvancedChartControl> FindCharts(Control parent)
{
foreach (Control c in parent.Controls) {
if (c is AdvancedChartControl found) {
yield return found;
}
foreach (AdvancedChartControl inner in FindCharts(c)) {
yield return inner;
}
}
}

/// <summary>
/// Builds the display state of one action: menu, hint and button keys, icon names, payload and the
/// checked, enabled and visible flags. ProcessAdvancedChartAction calls it to decide whether an
/// action may run, the cancel logic reads IsChecked from it, and BuildContextMenu turns it into
/// menu items.
/// </summary>
public ChartActionState GetAdvancedChartActionState(ChartAction action)
{
if (action == null)
return null;

// Made fresh on each call; the cases below set only the fields they need, the rest keep the values
// a new ChartActionState has.
ChartActionState advancedChartActionState = new ChartActionState();

// 如果该操作已经被禁用，则直接返回
if (chart.DisabledActions.ContainsKey(action.ActionType))
{
// A null entry hides the action for every Details; an ArrayList entry hides it only for the
// Details values it lists. Other entries let the action through, and the check uses the
// untranslated type.
object obj = chart.DisabledActions[action.ActionType];
if (obj == null || obj is ArrayList && ((ArrayList)obj).Contains(action.Details))
{
advancedChartActionState.IsVisible = false;
return advancedChartActionState;
}
}
action = ChartCommand(action);
switch (action.ActionType)
{
case Charting.ChartActionType.ExportData:
advancedChartActionState.MenuKey = "panel.menu.export";
break;
case Charting.ChartActionType.DefaultTool:
advancedChartActionState.MenuKey = "chart.tools.default";
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_moving_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_moving_checked.png";
advancedChartActionState.Payload = "arrow_icon";
// Checked only when no drawing tool is being created and none of the four modes is checked; each
// mode's state is read through a nested call.
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool == null &&
!GetAdvancedChartActionState(ChartAction.Create(Charting.ChartActionType.ZoomByRect, null, true)).IsChecked &&
!GetAdvancedChartActionState(ChartAction.Create(Charting.ChartActionType.Eraser, null, true)).IsChecked &&
!GetAdvancedChartActionState(ChartAction.Create(Charting.ChartActionType.Selection, null, true)).IsChecked &&
!GetAdvancedChartActionState(ChartAction.Create(Charting.ChartActionType.TradingTool, null, true)).IsChecked;
break;
case Charting.ChartActionType.Eraser:
advancedChartActionState.MenuKey = "chart.tools.eraser";
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_erase_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_erase_checked.png";
if (chart != null && chart.MainWindow != null && chart.InfoOverlay != null)
{
advancedChartActionState.IsChecked = chart.InfoOverlay.Enabled;
}
else
{
advancedChartActionState.IsChecked = false;
}
break;
case Charting.ChartActionType.SnapToCandle:
advancedChartActionState.MenuKey = "chart.tools.snapToCandle";
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_snap_to_candle_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_snap_to_candle_checked.png";
advancedChartActionState.Payload = "snap_to_candle";
if (chart != null)
advancedChartActionState.IsChecked = chart.SnapModeEnabled;
else
advancedChartActionState.IsChecked = false;
break;
case Charting.ChartActionType.StayDrawingMode:
advancedChartActionState.MenuKey = "chart.tools.StayDrawingMode";
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_stay_in_drawind_mode_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_stay_in_drawind_mode_checked.png";
advancedChartActionState.Payload = "stay_in_drawing_mode";
if (chart != null)
{
advancedChartActionState.IsChecked = chart.StayInDrawingMode;
}
else
advancedChartActionState.IsChecked = false;
break;
case Charting.ChartActionType.Selection:
advancedChartActionState.MenuKey = "chart.tools.selection";
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_selection_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_selection_checked.png";
advancedChartActionState.Payload = "selection";
if (chart != null && chart.MainWindow != null && chart.ClickOverlay != null)
{
advancedChartActionState.IsChecked = chart.ClickOverlay.Enabled;
}
else
advancedChartActionState.IsChecked = false;
break;
case Charting.ChartActionType.InstrumentsLookup:
advancedChartActionState.MenuKey = "chart.instrumentsLookup";
break;
case Charting.ChartActionType.ObjectManager:
advancedChartActionState.MenuKey = "chart.menu.ObjectManager";
break;
case Charting.ChartActionType.LayerManager:
if (chart != null)
{
// Disabled while the chart is loading.
advancedChartActionState.IsEnabled = !chart.IsLoading;
}
advancedChartActionState.MenuKey = "chart.layerManager";
break;
case Charting.ChartActionType.DeleteTool:
advancedChartActionState.MenuKey = "chart.tool.delete";
// Delete is shown only while some drawing is selected; ToolProperties below follows the same rule.
advancedChartActionState.IsVisible = chart.SelectedDrawingTools.Count > 0;
break;
case Charting.ChartActionType.DeleteSelectedTools:
advancedChartActionState.MenuKey = "chart.tool.deleteSelected";
// ItemKeys carries the selection count as the argument of the localized text, which
// BuildContextMenu formats through Localizer.GetString.
advancedChartActionState.ItemKeys = new string[] { chart.SelectedDrawingTools.Count.ToString() };
advancedChartActionState.IsVisible = chart.SelectedDrawingTools.Count > 0;
break;
case Charting.ChartActionType.LockSelectedTools:
advancedChartActionState.MenuKey = "chart.tool.lockSelected";
advancedChartActionState.ItemKeys = new string[] { chart.SelectedDrawingTools.Count.ToString() };
advancedChartActionState.IsVisible = chart.SelectedDrawingTools.Count > 0;
// Checked when every selected tool is locked; with nothing selected Any is false, so it is checked
// but hidden.
advancedChartActionState.IsChecked = !chart.SelectedDrawingTools.Any(tool => !tool.IsLocked);
break;
case Charting.ChartActionType.DeleteAllTools:
if (chart != null)
{
// Enabled as soon as any window holds at least one tool.
advancedChartActionState.IsEnabled = false;
for (int i = 0; i < chart.Layout.Windows.Count; i++) {
if (chart.Layout.Windows[i].ToolManager.Tools.Count > 0)
{
advancedChartActionState.IsEnabled = true;
break;
}
}
}
advancedChartActionState.MenuKey = "chart.tool.deleteAll";
break;
case Charting.ChartActionType.DeleteToolsByType:
if (chart != null && action.Details is DataCacheToolToolType) {
DataCacheToolToolType toolType = (DataCacheToolToolType)action.Details;
// The key is the tool type's key followed by .deleteByType, and the item shows only when some
// window holds a tool of that type.
advancedChartActionState.MenuKey = GetToolTypeKey(toolType) + ".deleteByType";
if (chart != null) {
advancedChartActionState.IsVisible = false;
for (int i = 0; i < chart.Layout.Windows.Count; i++) {
if (chart.Layout.Windows[i].ToolManager.Tools.Where(x => x.Model.ToolType == toolType).Count() > 0) {
advancedChartActionState.IsVisible = true;
break;
}
}
}
}
else {
advancedChartActionState.MenuKey = "chart.tool.delete";
}
break;
case Charting.ChartActionType.CloneTool:
advancedChartActionState.MenuKey = "chart.tool.clone";
break;
case Charting.ChartActionType.ToolProperties:
advancedChartActionState.MenuKey = "chart.tool.properties";
advancedChartActionState.IsVisible = chart.SelectedDrawingTools.Count > 0;
break;
case Charting.ChartActionType.ToolColor:
{
advancedChartActionState.IsVisible = false;
List<DrawingTool> selectedTools = chart.SelectedDrawingTools;
if (selectedTools.Count > 0)
{
// Color and width read the first selected tool only; the Color value is stored as an ARGB int and
// becomes a Color for the payload.
PropertyItem tfi = PropertyItem.Find(selectedTools[0].Properties, "Color");
if (tfi != null && tfi.Value != null)
{
advancedChartActionState.IsVisible = true;
advancedChartActionState.Payload = Color.FromArgb((int)tfi.Value);
}
}
}
break;
case Charting.ChartActionType.ToolWidth:
{
advancedChartActionState.IsVisible = false;
List<DrawingTool> selectedTools = chart.SelectedDrawingTools;
if (selectedTools.Count > 0)
{
PropertyItem tfi = PropertyItem.Find(selectedTools[0].Properties, "Width");
if (tfi != null && tfi.Value != null)
{
advancedChartActionState.IsVisible = true;
advancedChartActionState.Payload = (int)tfi.Value;
}
}
}
break;
case Charting.ChartActionType.InfoWindowHide:
advancedChartActionState.MenuKey = "chart.menu.InfoWindowHide";
if (action.Details is InfoWindow) {
advancedChartActionState.IsChecked = ((InfoWindow)action.Details).DisplayMode == InfoWindow.InfoWindowDisplayMode.Hidden;
}
break;
case Charting.ChartActionType.InfoWindowShortMode:
advancedChartActionState.MenuKey = "chart.menu.InfoWindowShortMode";
if (action.Details is InfoWindow) {
advancedChartActionState.IsChecked = ((InfoWindow)action.Details).ShortMode;
}
break;
case Charting.ChartActionType.InfoWindowSettings:
advancedChartActionState.MenuKey = "chart.menu.InfoWindowSettings";
break;
case Charting.ChartActionType.PlateOverlayVisible:
advancedChartActionState.MenuKey = "chart.menu.PlateOverlayVisible";
advancedChartActionState.IsChecked = ((ChartOverlay)action.Details).Renderer.Visible;
break;
case Charting.ChartActionType.PlateOverlayRemove:
advancedChartActionState.MenuKey = "chart.menu.PlateOverlayRemove";
break;
case Charting.ChartActionType.PlateOverlaySettings:
advancedChartActionState.MenuKey = "chart.menu.PlateOverlaySettings";
break;
case Charting.ChartActionType.PlateIndicatorVisible:
advancedChartActionState.MenuKey = "chart.menu.PlateIndicatorVisible";
if (chart != null && action.Details is IndicatorPlate2) {
advancedChartActionState.IsChecked = ((IndicatorPlate2)action.Details).Visible;
}
break;
case Charting.ChartActionType.PlateIndicatorDuplicate:
// Details must be the indicator renderer; its AllowDublicate decides visibility.
advancedChartActionState.IsVisible = ((IndicatorPlate2)action.Details).AllowDublicate;
advancedChartActionState.MenuKey = "chart.menu.PlateIndicatorDublicate";
break;
case Charting.ChartActionType.PlateIndicatorRemove:
advancedChartActionState.MenuKey = "chart.menu.PlateIndicatorRemove";
break;
case Charting.ChartActionType.PlateIndicatorEdit:
advancedChartActionState.MenuKey = "chart.menu.PlateIndicatorEdit";
if (chart != null && action.Details is PlateIndicatorHost) {
// Visibility comes from the ScriptEditorAllowed query. Scripts whose file path starts with the
// running assembly's folder cannot be edited: the item then stays visible but disabled, with the
// NotAllowed tooltip key.
string currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
advancedChartActionState.IsVisible = (bool)chart.TerminalScreens.ShowScreen(ScreenType.ScriptEditorAllowed, new Hashtable());
advancedChartActionState.IsEnabled = !((ProtectedIndicator)((PlateIndicatorHost)action.Details).Indicator).FilePath.StartsWith(currentPath);
if (advancedChartActionState.IsVisible && !advancedChartActionState.IsEnabled)
advancedChartActionState.ButtonKey = "chart.menu.PlateIndicatorEdit.NotAllowed.ToolTip";
}
else {
advancedChartActionState.IsEnabled = advancedChartActionState.IsVisible = false;
}
break;
case Charting.ChartActionType.PlateIndicatorSettings:
advancedChartActionState.MenuKey = "chart.menu.PlateIndicatorSettings";
break;
case Charting.ChartActionType.CancelOrder:
advancedChartActionState.MenuKey = "chart.menu.cancelOrder";
// Enabled by the order validator's cancel check; Details that are not a ProtectiveOrder reach the
// check as null.
advancedChartActionState.IsEnabled = OrderValidator.CheckCancel(action.Details as OrderTypes.ProtectiveOrder, false, false, false).Allowed;
advancedChartActionState.IsVisible = true;
break;
case Charting.ChartActionType.CancelOrderItem:
// The key here is already translated text followed by the order's or position's description, or by
// nothing when Details is not a PositionBase.
advancedChartActionState.MenuKey = Localization2.Translate("chart.menu.cancelOrder") + " " +
(action.Details is OrderTypes.PositionBase orderOrPosition ? orderOrPosition.GetDescription(false) : string.Empty);
advancedChartActionState.IsEnabled = OrderValidator.CheckCancel(action.Details as OrderTypes.ProtectiveOrder, false, false, false).Allowed;
advancedChartActionState.IsVisible = true;
break;
case Charting.ChartActionType.CancelByAccount:
advancedChartActionState.MenuKey = "chart.menu.cancelByAccount";
advancedChartActionState.IsEnabled = TradingRules.CanCancelAll(false, true).Allowed;
advancedChartActionState.IsVisible = true;
break;
case Charting.ChartActionType.Breakeven:
{
Position position = action.Details as Position;
if (position != null)
{
// Enabled only for a position with a stop loss that may be modified; when not allowed, ButtonKey
// points at the warning text. Visibility needs the SL/TP function and a modifiable stop loss
// order.
bool allowed = position.HasSL && TradingRules.CanModifyPosition(position).Allowed;
advancedChartActionState.MenuKey = "chart.menu.breakevenPoint";
advancedChartActionState.ButtonKey = allowed ? null : "breakeven.slModificationPriceWarning";
advancedChartActionState.IsEnabled = allowed;
advancedChartActionState.IsVisible = UserSession.Current.IsFunctionAllowed("FUNCTION_SLTP") &&
OrderValidator.CheckModifyPrice(position.GetStopLossOrder()).Allowed;
}
else
{
advancedChartActionState.IsVisible = false;
}
}
break;
case Charting.ChartActionType.CancelByInstrument:
advancedChartActionState.MenuKey = "chart.menu.cancelByInstrument";
advancedChartActionState.IsEnabled = TradingRules.CanCancelAll(false, true).Allowed;
advancedChartActionState.IsVisible = true;
break;
case Charting.ChartActionType.ClosePosition:
advancedChartActionState.MenuKey = "chart.menu.close";
advancedChartActionState.IsEnabled = TradingRules.CanClosePosition((Position)action.Details, false, false, false).Allowed;
advancedChartActionState.IsVisible = true;
break;
case Charting.ChartActionType.CloseAll:
advancedChartActionState.MenuKey = "chart.menu.closeall";
// Enabled only outside read-only mode, without the TERMINAL_HTML function and when cancelling all
// is allowed; hidden when FIFO positions are on.
advancedChartActionState.IsEnabled = !Utils.IsReadOnlyMode &&
!UserSession.Current.IsFunctionAllowed("TERMINAL_HTML") &&
TradingRules.CanCancelAll(true, false).Allowed;
advancedChartActionState.IsVisible = !UserSession.Current.IsFunctionAllowed("FUNCTION_FIFO_POSITIONS");
break;
case Charting.ChartActionType.ModifyOrder:
{
advancedChartActionState.MenuKey = "chart.menu.modify";
// ModifyOrder takes a position or, failing that, a ProtectiveOrder; ModifyPosition below needs a
// position and is disabled otherwise.
Position position = action.Details as Position;
if (position != null)
advancedChartActionState.IsEnabled = TradingRules.CanModifyPosition(position).Allowed;
else
advancedChartActionState.IsEnabled = OrderValidator.CheckModifyPrice((OrderTypes.ProtectiveOrder)action.Details).Allowed;
advancedChartActionState.IsVisible = true;
}
break;
case Charting.ChartActionType.ModifyPosition:
{
advancedChartActionState.MenuKey = "chart.menu.modify";
Position position = action.Details as Position;
advancedChartActionState.IsEnabled = position != null && TradingRules.CanModifyPosition(position).Allowed;
advancedChartActionState.IsVisible = true;
}
break;
case Charting.ChartActionType.ExecuteAsMarket:
advancedChartActionState.MenuKey = "panel.orders.menu.ExecuteAsMarket";
advancedChartActionState.IsEnabled = OrderValidator.CheckChangeToMarket((OrderTypes.ProtectiveOrder)action.Details).Allowed;
advancedChartActionState.IsVisible = true;
break;
case Charting.ChartActionType.ZoomByRect:
advancedChartActionState.ButtonKey = "chart.tools.ScalingByRect";
// Payload carries rectZoomSuspended so buttons can read whether the zoom limit switched rect zoom
// off.
advancedChartActionState.IsChecked = chart.ZoomSelection.Enabled;
advancedChartActionState.Payload = rectZoomSuspended;
break;
case Charting.ChartActionType.DrawingTool:
if (action.Details is DataCacheToolToolType) {
DataCacheToolToolType xw = (DataCacheToolToolType)action.Details;
// For a single tool type the key comes from GetToolTypeKey, each case sets icon names and a
// toolbar payload, and the item is checked when the tool creator's current tool has that type.
advancedChartActionState.MenuKey = GetToolTypeKey(xw);
switch (xw)
{
case DataCacheToolToolType.Line:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_line_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_line_checked.png";
advancedChartActionState.Payload = "lines_group.line";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.Line;
break;
case DataCacheToolToolType.LineArrow:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_arrow_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_arrow_default.png";
advancedChartActionState.Payload = "icons_group.narrow_arrow";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.LineArrow;
break;
case DataCacheToolToolType.HorizontalLine:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_horizontal_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_horizontal_checked.png";
advancedChartActionState.Payload = "lines_group.horizontal_line";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.HorizontalLine;
break;
case DataCacheToolToolType.VerticalLine:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_vertical_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_vertical_checked.png";
advancedChartActionState.Payload = "lines_group.vertical_line";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.VerticalLine;
break;
case DataCacheToolToolType.Triangle:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_triangle_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_triangle_checked.png";
advancedChartActionState.Payload = "figure_group.triangle";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.Triangle;
break;
case DataCacheToolToolType.Rectangle:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_rectangle_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_rectangle_checked.png";
advancedChartActionState.Payload = "figure_group.rectangle";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.Rectangle;
break;
case DataCacheToolToolType.Polygon:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_poligon_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_poligon_checked.png";
advancedChartActionState.Payload = "figure_group.poligon";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.Polygon;
break;
case DataCacheToolToolType.Circle:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_circle_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_circle_checked.png";
advancedChartActionState.Payload = "figure_group.circle";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.Circle;
break;
case DataCacheToolToolType.Ellipse:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_ellipse_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_ellipse_checked.png";
advancedChartActionState.Payload = "figure_group.elipse";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.Ellipse;
break;
case DataCacheToolToolType.AndrewsPitchFork:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_andrew_pitchfork_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_andrew_pitchfork_checked.png";
advancedChartActionState.Payload = "lines_group.andrews_pitchfork";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.AndrewsPitchFork;
break;
case DataCacheToolToolType.PriceChannel:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_price_channel_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_price_channel_checked.png";
advancedChartActionState.Payload = "lines_group.price_chanel";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.PriceChannel;
break;
case DataCacheToolToolType.FibonacciRetracement:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_fibretr_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_fibretr_checked.png";
advancedChartActionState.Payload = "fib_group.fibonacci_retracement";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.FibonacciRetracement;
break;
case DataCacheToolToolType.FibonacciExpansion:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_fib_exp_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_fib_exp_checked.png";
advancedChartActionState.Payload = "fib_group.fibonacci_expansion";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.FibonacciExpansion;
break;
case DataCacheToolToolType.FibonacciArc:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_fib_arc_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_fib_arc_checked.png";
advancedChartActionState.Payload = "fib_group.fibonacci_ark";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.FibonacciArc;
break;
case DataCacheToolToolType.FibonacciSpiral:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_fib_spiral_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_fib_spiral_checked.png";
advancedChartActionState.Payload = "fib_group.fibonacci_spiral";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.FibonacciSpiral;
break;
case DataCacheToolToolType.FibonacciEllipse:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_fib_ellipses_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_fib_ellipses_checked.png";
advancedChartActionState.Payload = "fib_group.fibonacci_ellipses";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.FibonacciEllipse;
break;
case DataCacheToolToolType.FibonacciFans:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_fib_fan_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_fib_fan_checked.png";
advancedChartActionState.Payload = "fib_group.fibonacci_fans";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.FibonacciFans;
break;
case DataCacheToolToolType.FibonacciPhiChannel:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_fib_phi_channel_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_fib_phi_channel_checked.png";
advancedChartActionState.Payload = "fib_group.fibonacci_phichannel";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.FibonacciPhiChannel;
break;
case DataCacheToolToolType.FibonacciTimeGoal:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_fib_tga_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_fib_tga_checked.png";
advancedChartActionState.Payload = "fib_group.fibonacci_time_goal_analysis";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.FibonacciTimeGoal;
break;
case DataCacheToolToolType.FibonacciTimeZone:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_fib_tz_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_fib_tz_checked.png";
advancedChartActionState.Payload = "fib_group.fibonacci_time_zone";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.FibonacciTimeZone;
break;
case DataCacheToolToolType.GannLine:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_gann_line_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_gann_line_checked.png";
advancedChartActionState.Payload = "gann_group.gann_line";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.GannLine;
break;
case DataCacheToolToolType.GannFan:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_gann_fan_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_gann_fan_checked.png";
advancedChartActionState.Payload = "gann_group.gann_fan";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.GannFan;
break;
case DataCacheToolToolType.GannGrid:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_gann_grid_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_gann_grid_checked.png";
advancedChartActionState.Payload = "gann_group.gann_grid";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.GannGrid;
break;
case DataCacheToolToolType.InfoLine:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_infoline_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_infoline_checked.png";
advancedChartActionState.Payload = "ruler";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.InfoLine;
break;
case DataCacheToolToolType.Symbol:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_symbol_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_symbol_checked.png";
advancedChartActionState.Payload = "lines_group.line";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.Symbol;
break;
case DataCacheToolToolType.Text:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_text_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_text_checked.png";
advancedChartActionState.Payload = "text";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.Text;
break;
case DataCacheToolToolType.RegressionChanel:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_regression_chanel_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_regression_chanel_checked.png";
advancedChartActionState.Payload = "lines_group.regression_channel";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.RegressionChanel;
break;
case DataCacheToolToolType.ABCPatern:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_abc_patern_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_abc_patern_checked.png";
advancedChartActionState.Payload = "abc_group.abc";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.ABCPatern;
break;
case DataCacheToolToolType.PPZ:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_ppz_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_ppz_checked.png";
advancedChartActionState.Payload = "abc_group.ppz";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.PPZ;
break;
case DataCacheToolToolType.TopBottomPattern:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_top_bottom_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_top_bottom_checked.png";
advancedChartActionState.Payload = "abc_group.top_bottom";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.TopBottomPattern;
break;
case DataCacheToolToolType.ButterflyGartley:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_butterfly_gartley_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_butterfly_gartley_checked.png";
advancedChartActionState.Payload = "abc_group.gartley";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.ButterflyGartley;
break;
case DataCacheToolToolType.CustomVolumeProfile:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_custom_volume_profile_default.png";
advancedChartActionState.HintKey = "h_chart.tools.16x16_icon_custom_volume_profile_checked.png";
advancedChartActionState.IsChecked = chart.ToolCreator?.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.CustomVolumeProfile;
advancedChartActionState.IsVisible = UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VOLUME_PROFILE");
advancedChartActionState.ButtonKey = "chart.tools.VolumeProfile.ToolTip";
break;
case DataCacheToolToolType.PriceLabel:
advancedChartActionState.Caption = "h_chart.tools.16x16_icon_price_label_default.png";
advancedChartActionState.Payload = "price_label";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.PriceLabel;
break;
case DataCacheToolToolType.ElliottImpulse:
advancedChartActionState.Payload = "elliott_waves_group.impulse";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.ElliottImpulse;
break;
case DataCacheToolToolType.ElliottCorrection:
advancedChartActionState.Payload = "elliott_waves_group.correction";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.ElliottCorrection;
break;
case DataCacheToolToolType.ElliottTriangle:
advancedChartActionState.Payload = "elliott_waves_group.triangle";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.ElliottTriangle;
break;
case DataCacheToolToolType.ElliottTripleCombo:
advancedChartActionState.Payload = "elliott_waves_group.triple_combo";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.ElliottTripleCombo;
break;
case DataCacheToolToolType.ElliottDoubleCombo:
advancedChartActionState.Payload = "elliott_waves_group.double_combo";
advancedChartActionState.IsChecked = chart.ToolCreator.CurrentTool != null && chart.ToolCreator.CurrentTool.ToolType == DataCacheToolToolType.ElliottDoubleCombo;
break;
default:
break;
}
}
else if (action.Details is DataCacheToolGroup)
{
switch ((DataCacheToolGroup)action.Details)
{
case DataCacheToolGroup.Fibonacci:
advancedChartActionState.MenuKey = "chart.tools.groups.fibonacci";
break;
case DataCacheToolGroup.Gann:
advancedChartActionState.MenuKey = "chart.tools.groups.gann";
break;
case DataCacheToolGroup.Geometry:
advancedChartActionState.MenuKey = "chart.tools.groups.geometry";
break;
case DataCacheToolGroup.Patterns:
advancedChartActionState.MenuKey = "chart.tools.groups.patterns";
break;
case DataCacheToolGroup.Trend:
advancedChartActionState.MenuKey = "chart.tools.groups.trend";
break;
case DataCacheToolGroup.Misc:
advancedChartActionState.MenuKey = "chart.tools.groups.misc";
break;
case DataCacheToolGroup.ElliottWaves:
advancedChartActionState.MenuKey = "chart.tools.groups.elliottWaves";
break;
default:
break;
}
}
else
{
// Details neither a tool type nor a tool group: the drawing tools header.
advancedChartActionState.MenuKey = "chart.head.line";
}
break;
case Charting.ChartActionType.DrawingType:
{
object details = action.Details;
if (details is AdvancedChartDrawingType)
{
AdvancedChartDrawingType drawingType = (AdvancedChartDrawingType)details;
// The key ends in the drawing type's name; the item is visible only when the type is allowed for
// the current time frame, and checked when it is the chart's style.
advancedChartActionState.MenuKey = "chart.head.charttype." + drawingType;
if (chart != null && chart.CurrentTimeFrame != null)
{
advancedChartActionState.IsVisible = chart.ViewSettings.GetAllowedDrawingTypes(chart.CurrentTimeFrame).Contains(drawingType);
}
advancedChartActionState.IsChecked = chart.ChartStyle == drawingType;
}
else
{
advancedChartActionState.MenuKey = "chart.head.charttype";
if (chart != null && chart.CurrentTimeFrame != null)
{
// The header is enabled only when more than one drawing type is allowed.
advancedChartActionState.IsEnabled = chart.ViewSettings.GetAllowedDrawingTypes(chart.CurrentTimeFrame).Count > 1;
}
}
}
break;
case Charting.ChartActionType.EditBars:
if (action.Details is AdvancedChartEditBarsEnum)
{
AdvancedChartEditBarsEnum editBars = (AdvancedChartEditBarsEnum)action.Details;
// The key is translated here already, from chart.head plus the enum name.
advancedChartActionState.MenuKey = Localization2.Translate("chart.head." + editBars.ToString());
}
else
{
advancedChartActionState.MenuKey = "chart.head.editBars";
// The edit bars header shows only while bar selection is active.
advancedChartActionState.IsVisible = chart.BarSelection != null && chart.BarSelection.IsActive;
}
break;
case Charting.ChartActionType.TimeFrame:
if (action.Details is Charting3.TimeFrameInfo)
{
Charting3.TimeFrameInfo timeFrame = (Charting3.TimeFrameInfo)action.Details;
// The key is the time frame's text up to the first dash, trimmed: for a text A - B it is A.
advancedChartActionState.MenuKey = timeFrame.ToString().Split(new char[] { '-' })[0].Trim();
}
else
advancedChartActionState.MenuKey = "chart.head.agregation";
break;
case Charting.ChartActionType.Zoom:
if (chart != null) {
ChartMouseEvent info = action.Details as ChartMouseEvent;
if (info != null) {
switch (info.Type) {
case AlertFlags.ZoomIn:
advancedChartActionState.ButtonKey = "chart.chartScroll.zoomInButton";
advancedChartActionState.IsEnabled = chart.MainWindow != null && chart.MainWindow.CanZoomIn;
break;
case AlertFlags.ZoomOut:
advancedChartActionState.ButtonKey = "chart.chartScroll.zoomOutButton";
advancedChartActionState.IsEnabled = chart.MainWindow != null && chart.MainWindow.CanZoomOut;
break;
case AlertFlags.ZoomByRect:
// The rect zoom button replaces the whole state with the ZoomByRect state, so its checked flag and
// suspended payload follow the rect zoom mode.
advancedChartActionState = chart.ActionProcessor.GetAdvancedChartActionState(ChartAction.Create(Charting.ChartActionType.ZoomByRect, null, true));
break;
}
}
}
break;
case Charting.ChartActionType.HistorySource:
if (action.Details is AvailabilityQuery && chart.CurrentInstrument != null && chart.CurrentTimeFrame != null) {
advancedChartActionState = GetActionState(
(AvailabilityQuery)action.Details,
chart.CurrentTimeFrame.Period,
chart.CurrentInstrument, chart.HistoryType);
}
else
{
advancedChartActionState.MenuKey = "chart.view.source";
}
// Overwrites any IsEnabled set by GetHistoryTelroNexte. Source choice is then disabled only for
// tick time frames.
advancedChartActionState.IsEnabled = true;
if (chart != null && chart.ViewSettings != null && chart.ViewSettings.CurrentSelection != null)
{
advancedChartActionState.IsEnabled = !(chart.ViewSettings.CurrentSelection.GetKind() == SelectionKind.TimeTick);
}
break;
case Charting.ChartActionType.Indicators:
if (action.Details is ScreenType)
{
advancedChartActionState.MenuKey = "chart.indicatorAdd";
}
else if (action.Details is bool && (bool)action.Details)
{
if (chart != null)
{
// Remove-all is enabled only when some window's series group holds an indicator.
advancedChartActionState.IsEnabled = chart.MainWindow2 != null && chart.WindowsContainer.Windows2.Any(w => w.SeriesGroup != null && w.SeriesGroup.Indicators.Count > 0);
}
advancedChartActionState.MenuKey = "chart.indicatorRemoveAll";
}
else
{
advancedChartActionState.MenuKey = "chart.indicators";
}
break;
case Charting.ChartActionType.View:
if (action.Details is CursorMode && chart != null)
{
switch ((CursorMode)action.Details)
{
case CursorMode.DrawingToolbar:
advancedChartActionState.MenuKey = "chart.view.drawingtoolbar";
// The toolbar screen asked with isSet false returns whether that toolbar is shown; the cast to
// bool throws for any other result.
advancedChartActionState.IsChecked = (bool)chart.TerminalScreens.ShowScreen(ScreenType.Toolbar, new Hashtable() { { "isSet", false }, { "toolBarType", CursorMode.DrawingToolbar } });
break;
case CursorMode.Toolbar:
advancedChartActionState.MenuKey = "chart.view.toolbar";
advancedChartActionState.IsChecked = (bool)chart.TerminalScreens.ShowScreen(ScreenType.Toolbar, new Hashtable() { { "isSet", false }, { "toolBarType", CursorMode.Toolbar } });
break;
case CursorMode.OrderEntry:
advancedChartActionState.MenuKey = "chart.view.orderEntry";
advancedChartActionState.IsChecked = (bool)chart.TerminalScreens.ShowScreen(ScreenType.Toolbar, new Hashtable() { { "isSet", false }, { "toolBarType", CursorMode.OrderEntry } });
advancedChartActionState.IsVisible = !!UserSession.Current.IsFunctionAllowed("PROTECTIVE_ORDERS");
break;
case CursorMode.PreviousCloseLine:
{
advancedChartActionState.MenuKey = "chart.view.previousCloseLine";
// Data availability enables the item and ShowPrevCloseLine checks it; First throws here when the
// renderer is missing.
PreviousCloseLine previousClose = chart.Layout.MainWindow.Renderers.First(x => x is PreviousCloseLine) as PreviousCloseLine;
if (previousClose == null)
break;
advancedChartActionState.IsEnabled = previousClose.IsChartDataAvailable;
advancedChartActionState.IsChecked = previousClose.ShowPrevCloseLine;
}
break;
case CursorMode.TimeToNextBar:
advancedChartActionState.MenuKey = "chart.view.TimeToNextBar";
advancedChartActionState.IsChecked = chart.Layout.MainWindow.Renderers.First(x => x is TimeToNextBarLine).Visible;
break;
case CursorMode.DayHighLow:
{
advancedChartActionState.MenuKey = "chart.view.Day_HighLow";
PreviousCloseLine previousClose = chart.Layout.MainWindow.Renderers.First(x => x is PreviousCloseLine) as PreviousCloseLine;
if (previousClose == null)
break;
advancedChartActionState.IsEnabled = previousClose.IsChartDataAvailable;
advancedChartActionState.IsChecked = previousClose.Visible;
}
break;
case CursorMode.VolumeBars:
advancedChartActionState.MenuKey = "chart.mainlayer.volume";
advancedChartActionState.IsChecked = chart.VolumeRenderer.Visible;
advancedChartActionState.IsVisible = !UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VOLUME_BARS");
break;
case CursorMode.TimeGrid:
advancedChartActionState.MenuKey = "chart.mainlayer.gridTime";
advancedChartActionState.IsChecked = chart.TimeScaleSettings.GridVisible;
break;
case CursorMode.PriceGrid:
advancedChartActionState.MenuKey = "chart.mainlayer.gridPrice";
advancedChartActionState.IsChecked = chart.PriceScaleSettings.GridVisible;
break;
case CursorMode.Crosshair:
advancedChartActionState.MenuKey = "chart.mainlayer.crosshair";
advancedChartActionState.IsChecked = chart.GridRenderer.ShowHorizontal;
break;
case CursorMode.SettlementPrice:
{
advancedChartActionState.MenuKey = "chart.view.SettlementPriceLine";
PreviousCloseLine previousClose = chart.Layout.MainWindow.Renderers.First(x => x is PreviousCloseLine) as PreviousCloseLine;
if (previousClose == null)
break;
advancedChartActionState.IsEnabled = previousClose.IsChartDataAvailable;
advancedChartActionState.IsChecked = previousClose.ShowSettlementPrice;
}
break;
case CursorMode.PrevSettlementPrice:
{
advancedChartActionState.MenuKey = "chart.view.PrevSettlementPriceLine";
PreviousCloseLine previousClose = chart.Layout.MainWindow.Renderers.First(x => x is PreviousCloseLine) as PreviousCloseLine;
if (previousClose == null)
break;
advancedChartActionState.IsEnabled = previousClose.IsChartDataAvailable;
advancedChartActionState.IsChecked = previousClose.ShowPrevSettlementPrice;
}
break;
case CursorMode.Dividends:
advancedChartActionState.MenuKey = "panel.DividendsCalendar.AdvancedChartDividendsRenderer.DividendPaymentHistory";
advancedChartActionState.IsChecked = chart.TimeLabelRenderer.Visible;
advancedChartActionState.IsVisible = UserSession.Current.IsFunctionAllowed("FUNCTION_DIVIDENDS");
break;
}
}
else {
advancedChartActionState.MenuKey = "chart.view";
}
break;
case Charting.ChartActionType.Overlays:
if (action.Details is ScreenType) {
advancedChartActionState.MenuKey = "chart.head.addOverlay";
}
else if (action.Details is bool && (bool)action.Details) {
if (chart != null) {
// Remove-all overlays is enabled only when the chart has overlays.
advancedChartActionState.IsEnabled = chart.Overlays.Count > 0;
}
advancedChartActionState.MenuKey = "chart.head.overlayRemoveAll";
}
else {
advancedChartActionState.MenuKey = "chart.head.overlays";
}
break;
case Charting.ChartActionType.TimeSeparators:
if (action.Details is IndicatorKind) {
var dateTimePane = chart.TimeScaler;
if (dateTimePane != null) {
switch ((IndicatorKind)action.Details) {
case IndicatorKind.Day:
advancedChartActionState.MenuKey = "chart.timeScaleContextMenu.ShowDaySeparator";
advancedChartActionState.IsChecked = dateTimePane.ShowDaySeparator;
break;
case IndicatorKind.Week:
advancedChartActionState.MenuKey = "chart.timeScaleContextMenu.ShowWeeksSeparator";
advancedChartActionState.IsChecked = dateTimePane.ShowWeekSeparator;
break;
case IndicatorKind.Month:
advancedChartActionState.MenuKey = "chart.timeScaleContextMenu.ShowMonthSeparator";
advancedChartActionState.IsChecked = dateTimePane.ShowMonthSeparator;
break;
case IndicatorKind.Year:
advancedChartActionState.MenuKey = "chart.timeScaleContextMenu.ShowYearSeparator";
advancedChartActionState.IsChecked = dateTimePane.ShowYearSeparator;
break;
}
}
}
else {
advancedChartActionState.MenuKey = "chart.timeScaleContextMenu.ShowTimePeriodsSeparator";
}
break;
case Charting.ChartActionType.ShowEmptyBars:
if (chart != null) {
// Disabled when the current time frame draws Heikin Ashi bars.
advancedChartActionState.IsEnabled = !(chart.CurrentTimeFrame.ChartDataType == ChartDataType.HeikinAshi);
// Checked reads ScaleSettings.ShouldRecalc, the value the process case negates.
advancedChartActionState.IsChecked = chart.ScaleSettings.ShouldRecalc;
}
advancedChartActionState.MenuKey = "chart.timeScaleContextMenu.ShowEmptyBars";
break;
case Charting.ChartActionType.ShowAllSessions:
if (chart != null) {
advancedChartActionState.IsChecked = chart.ShowAllSessions;
}
advancedChartActionState.MenuKey = "chart.timeScaleContextMenu.ShowAllSessions";
break;
case Charting.ChartActionType.ManualScale:
{
ChartWindow window = action.Details as ChartWindow;
if (window != null) {
// ManualScale is checked exactly when AutoScale below is not.
advancedChartActionState.IsChecked = !window.AutoScale;
}
advancedChartActionState.MenuKey = "chart.priceScaleContextMenu.ManualScale";
advancedChartActionState.ButtonKey = "chart.chartWindowManager.SetAuto";
}
break;
case Charting.ChartActionType.AutoScale:
{
ChartWindow window = action.Details as ChartWindow;
if (window != null) {
advancedChartActionState.IsChecked = window.AutoScale;
}
advancedChartActionState.MenuKey = "chart.priceScaleContextMenu.AutoScale";
advancedChartActionState.ButtonKey = "chart.chartWindowManager.SetManual";
}
break;
case Charting.ChartActionType.RecenterChart:
{
ChartWindow window = action.Details as ChartWindow;
if (window != null) {
advancedChartActionState.IsChecked = window.Recenter;
}
advancedChartActionState.MenuKey = "chart.priceScaleContextMenu.RecenterChart";
advancedChartActionState.ButtonKey = "chart.chartWindowManager.RecenterChart";
}
break;
case Charting.ChartActionType.FitIndicators:
{
ChartWindow window = action.Details as ChartWindow;
if (window != null) {
advancedChartActionState.IsChecked = window.AutoscaleOptions.FitIndicators;
}
advancedChartActionState.MenuKey = "chart.priceScaleContextMenu.FitIndicators";
}
break;
case Charting.ChartActionType.FitOrdersPositions:
if (chart != null) {
advancedChartActionState.IsChecked = chart.OrdersRenderer.FitOrdersPositions;
}
advancedChartActionState.MenuKey = "chart.priceScaleContextMenu.FitOrdersPositions";
break;
case Charting.ChartActionType.FitDay:
if (chart != null) {
advancedChartActionState.IsChecked = chart.HighLowRenderer.UseInAutoscale;
}
advancedChartActionState.MenuKey = "chart.priceScaleContextMenu.FitDay";
break;
case Charting.ChartActionType.FitDrawings:
{
ChartWindow window = action.Details as ChartWindow;
if (window != null) {
// Hidden for windows without the drawings autoscale renderer.
DrawingAutoscale drawings = window.GetRenderer<DrawingAutoscale>();
if (drawings != null) {
advancedChartActionState.IsChecked = drawings.UseInAutoscale;
}
else {
advancedChartActionState.IsVisible = false;
}
}
advancedChartActionState.MenuKey = "chart.priceScaleContextMenu.FitDrawings";
}
break;
case Charting.ChartActionType.FitAlerts:
if (chart != null) {
advancedChartActionState.IsChecked = chart.OrdersRenderer.FitAlerts;
// Visible only while the alert manager is enabled.
advancedChartActionState.IsVisible = AlertManagement.AlertManager.Instance.IsEnabled;
}
advancedChartActionState.MenuKey = "chart.priceScaleContextMenu.FitAlerts";
break;
case Charting.ChartActionType.ScaleType:
{
object[] args = action.Details as object[];
if (args != null) {
CashItemSettings settings = args[1] as CashItemSettings;
if (args[0] is DataMode) {
switch ((DataMode)args[0]) {
case DataMode.Linear:
advancedChartActionState.MenuKey = "property.GraphicType.Absolute";
break;
case DataMode.Relative:
// Relative and logarithmic scales are disabled for tick and range time frames; linear has no such
// test.
advancedChartActionState.IsEnabled = chart.CurrentTimeFrame.GetKind() != SelectionKind.TimeTick &&
!(chart.CurrentTimeFrame.GetKind() == SelectionKind.Range);
advancedChartActionState.MenuKey = "property.GraphicType.Relative";
break;
case DataMode.Logarithmic:
advancedChartActionState.IsEnabled = chart.CurrentTimeFrame.GetKind() != SelectionKind.TimeTick &&
!(chart.CurrentTimeFrame.GetKind() == SelectionKind.Range);
advancedChartActionState.MenuKey = "property.GraphicType.Log";
break;
}
}
// Checked when the settings' scale type equals the array's mode; without settings it is unchecked.
advancedChartActionState.IsChecked = settings != null && settings.ScaleType == (DataMode)args[0];
}
}
break;
case Charting.ChartActionType.InvertScale:
{
ChartWindow window = action.Details as ChartWindow;
if (window?.Scale != null)
advancedChartActionState.IsChecked = window.Inverted;
advancedChartActionState.MenuKey = "property.ScaleType.IsInverted";
advancedChartActionState.ButtonKey = "property.ScaleType.IsInverted";
}
break;
case Charting.ChartActionType.SelectOverlay:
{
ChartOverlay overlay = action.Details as ChartOverlay;
if (overlay != null && chart != null) {
advancedChartActionState.IsChecked = chart.SelectedOverlay == overlay;
// The overlay symbol's short name is used as the menu key, and BuildContextMenu passes it through
// Translate like any key.
advancedChartActionState.MenuKey = overlay.Symbol != null ? overlay.Symbol.ShortName : string.Empty;
}
}
break;
case Charting.ChartActionType.Refresh:
if (chart != null) {
advancedChartActionState.IsEnabled = !chart.IsLoading;
}
advancedChartActionState.MenuKey = "chart.refresh";
break;
case Charting.ChartActionType.VolumeModeSelection:
{
VolumeMode psp = (VolumeMode)action.Details;
switch (psp)
{
case VolumeMode.Trades:
advancedChartActionState.MenuKey = "property.VolumeMode.Short.Trades";
break;
case VolumeMode.TotalVolume:
advancedChartActionState.MenuKey = "property.VolumeMode.Short.TotalVolume";
break;
case VolumeMode.BuyVolume:
advancedChartActionState.MenuKey = "property.VolumeMode.Short.BuyVolume";
break;
case VolumeMode.SellVolume:
advancedChartActionState.MenuKey = "property.VolumeMode.Short.SellVolume";
break;
case VolumeMode.BuyVolumePercent:
advancedChartActionState.MenuKey = "property.VolumeMode.Short.BuyVolumePercent";
break;
case VolumeMode.SellVolumePercent:
advancedChartActionState.MenuKey = "property.VolumeMode.Short.SellVolumePercent";
break;
case VolumeMode.Delta:
advancedChartActionState.MenuKey = "property.VolumeMode.Short.Delta";
break;
case VolumeMode.DeltaPercent:
advancedChartActionState.MenuKey = "property.VolumeMode.Short.DeltaPercent";
break;
case VolumeMode.AverageTotalSize:
advancedChartActionState.MenuKey = "property.VolumeMode.Short.AverageTotalSize";
break;
case VolumeMode.AverageBuySize:
advancedChartActionState.MenuKey = "property.VolumeMode.Short.AverageBuySize";
break;
case VolumeMode.AverageSellSize:
advancedChartActionState.MenuKey = "property.VolumeMode.Short.AverageSellSize";
break;
case VolumeMode.CustomTotalVolumePercent:
advancedChartActionState.MenuKey = "property.VolumeMode.Short.CustomTotalVolumePercent";
break;
case VolumeMode.CustomBuyVolumePercent:
advancedChartActionState.MenuKey = "property.VolumeMode.Short.CustomBuyVolumePercent";
break;
case VolumeMode.CustomSellVolumePercent:
advancedChartActionState.MenuKey = "property.VolumeMode.Short.CustomSellVolumePercent";
break;
}
advancedChartActionState.IsChecked = chart.VolumeSettings.Modes[psp].IsChecked;
// checkedTitle is a lazy query: Count and First below each run over Modes again.
IEnumerable<VolumeMode> checkedTitle = chart.VolumeSettings.Modes.Where(el => el.Value.IsChecked).Select(el => el.Key);
// 如果只选中当前选择的，则当前不能取消选择
if (checkedTitle.Count() == 1 && checkedTitle.First() == psp)
advancedChartActionState.IsEnabled = false;
}
break;
case Charting.ChartActionType.NewOrder:
advancedChartActionState.MenuKey = "panel.neworder";
advancedChartActionState.IsVisible = UserSession.Current.IsFunctionAllowed("FUNCTION_TRADING");
break;
case Charting.ChartActionType.TradingTool:
// Enabled only when the chart has correct data; checked while the quick trading buttons are shown.
advancedChartActionState.IsEnabled = chart.HasCorrectData;
advancedChartActionState.IsChecked = chart.OrdersRenderer.ShowQuickTradingButtons;
break;
case Charting.ChartActionType.RecalculateBarPattern:
advancedChartActionState.IsEnabled = !chart.DragRenderer.IsCalculated;
break;
case Charting.ChartActionType.AnalyseGroup:
advancedChartActionState.MenuKey = "chart.view.analyseGroupMenu";
// Visible when at least one of the nine analysis functions is allowed.
if (!UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_PRICE_STATISTIC") &&
!UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_BAR_PATTERN") &&
!UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_BAR_STATISTIC") &&
!UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_SEASONALITY") &&
!UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_TIME_AND_SALES") &&
!UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VOLUME_BARS") &&
!UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VOLUME_PROFILE") &&
!UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VWAP") &&
!UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VOLUME_DOTS"))
{
advancedChartActionState.IsVisible = false;
}
else
{
advancedChartActionState.IsVisible = true;
}
break;
case Charting.ChartActionType.PriceStatistic:
advancedChartActionState.MenuKey = "panel.AllPrice.Name";
advancedChartActionState.ButtonKey = "panel.AllPrice.ToolTip";
if (chart?.TerminalScreens != null)
{
// The toolbar screen returns an array: item 0 gives the checked flag, a false item 1 the
// no-trade-history payload and a true item 2 the out-of-range payload.
object[] toolbarState = (object[])chart.TerminalScreens.ShowScreen(ScreenType.Toolbar, new Hashtable() { { "isSet", false }, { "toolBarType", CursorMode.PriceStatistic } });
advancedChartActionState.IsChecked = (bool)toolbarState[0];
if (advancedChartActionState.IsChecked)
{
if (!(bool)toolbarState[1]) {
advancedChartActionState.Payload = "chart.PriceStatistic.NoTradeHistory";
}
else if ((bool)toolbarState[2]) {
advancedChartActionState.Payload = "chart.VolumeProfile.OutOfChartRange";
}
}
advancedChartActionState.IsVisible = UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_PRICE_STATISTIC");
}
break;
case Charting.ChartActionType.VolumeProfile:
advancedChartActionState.MenuKey = "chart.volumeProfile.Name";
advancedChartActionState.ButtonKey = "chart.volumeProfile.Tooltip";
if (chart != null) {
advancedChartActionState.IsChecked = chart.VolumeProfileActive;
}
// Payload keys are tried in order: loading, incorrect period of the fill profile, missing data,
// out of range; for the side profiles out of range needs both the left and the right edge out.
if (advancedChartActionState.IsChecked) {
if (chart.LeftVolumeProfile.Visible && chart.LeftVolumeProfile.IsLoading ||
chart.RightVolumeProfile.Visible && chart.RightVolumeProfile.IsLoading ||
chart.FillVolumeProfile.Visible && chart.FillVolumeProfile.IsLoading) {
advancedChartActionState.Payload = "Loading";
}
else if (chart.FillVolumeProfile.Visible && chart.FillVolumeProfile.IsIncorrectPeriod) {
advancedChartActionState.Payload = "chart.volumeProfile.IncorrectPeriod";
}
else if (chart.LeftVolumeProfile.Visible && !chart.LeftVolumeProfile.HasData ||
chart.RightVolumeProfile.Visible && !chart.RightVolumeProfile.HasData ||
chart.FillVolumeProfile.Visible && !chart.FillVolumeProfile.HasData) {
advancedChartActionState.Payload = "chart.VolumeProfile.NoTradeHistory";
}
else if (chart.LeftVolumeProfile.Visible && chart.LeftVolumeProfile.IsLeftOutOfRange && chart.LeftVolumeProfile.IsRightOutOfRange ||
chart.RightVolumeProfile.Visible && chart.RightVolumeProfile.IsLeftOutOfRange && chart.RightVolumeProfile.IsRightOutOfRange) {
advancedChartActionState.Payload = "chart.VolumeProfile.OutOfChartRange";
}
}
advancedChartActionState.IsVisible = UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VOLUME_PROFILE");
break;
case Charting.ChartActionType.VolumeBars:
advancedChartActionState.MenuKey = "chart.mainlayer.volume";
advancedChartActionState.ButtonKey = "chart.mainlayer.volume.Tooltip";
if (chart != null)
{
advancedChartActionState.IsChecked = chart.VolumeRenderer.Visible;
if (advancedChartActionState.IsChecked && chart.VolumeRenderer.HasNoTrades)
advancedChartActionState.Payload = "chart.VolumeBars.NoTradeHostory";
advancedChartActionState.IsVisible = UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VOLUME_BARS");
}
break;
case Charting.ChartActionType.Vwap:
advancedChartActionState.MenuKey = "chart.mainlayer.vwap";
advancedChartActionState.ButtonKey = "chart.mainlayer.vwap.Tooltip";
if (chart != null)
{
advancedChartActionState.IsChecked = chart.CrosshairRenderer.Visible;
// The renderer's own status text becomes the payload while VWAP is on.
if (advancedChartActionState.IsChecked && !string.IsNullOrEmpty(chart.CrosshairRenderer.StatusText))
advancedChartActionState.Payload = chart.CrosshairRenderer.StatusText;
advancedChartActionState.IsVisible = UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VWAP");
}
break;
case Charting.ChartActionType.BarStatistics:
advancedChartActionState.MenuKey = "chart.barStatitics.Name";
if (chart != null)
{
advancedChartActionState.IsChecked = chart.OrderRenderer.Visible;
if (advancedChartActionState.IsChecked)
{
// Same width test as the process case, reported as a payload instead of a confirmation.
if (chart.OrderRenderer.BarSize.Width > chart.MainWindow.BarWidth)
advancedChartActionState.Payload = "chart.BarStatistics.IncorrectZoom";
}
advancedChartActionState.ButtonKey = "chart.barStatitics.Tooltip";
advancedChartActionState.IsVisible = UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_BAR_STATISTIC");
}
break;
case Charting.ChartActionType.Seasonality:
advancedChartActionState.MenuKey = "chart.sesonality.Name";
advancedChartActionState.ButtonKey = "chart.sesonality.Tooltip";
if (chart != null && chart.ChangeSymbolRenderer != null)
{
advancedChartActionState.IsChecked = chart.ChangeSymbolRenderer.Visible;
}
else
{
advancedChartActionState.IsEnabled = false;
}
// Any non-zero error value becomes a payload key built from the error's name.
if (advancedChartActionState.IsChecked && (int)chart.ChangeSymbolRenderer.Error != 0)
advancedChartActionState.Payload = "chart.sesonality." + chart.ChangeSymbolRenderer.Error.ToString();
advancedChartActionState.IsVisible = false;
break;
case Charting.ChartActionType.TimeAndSalesAnalysis:
advancedChartActionState.MenuKey = "chart.timeAndSalesBarAnalysis.Name";
advancedChartActionState.ButtonKey = "chart.timeAndSalesBarAnalysis.Tooltip";
if (chart?.TerminalScreens != null)
{
object[] toolbarState = (object[])chart.TerminalScreens.ShowScreen(ScreenType.Toolbar, new Hashtable() { { "isSet", false }, { "toolBarType", CursorMode.TimeAndSales } });
advancedChartActionState.IsChecked = (bool)toolbarState[0];
if (advancedChartActionState.IsChecked)
{
if (!(bool)toolbarState[1])
{
advancedChartActionState.Payload = "chart.TimeAndSales.NoTradeHistory";
}
else if ((bool)toolbarState[2])
{
advancedChartActionState.Payload = "chart.VolumeProfile.OutOfChartRange";
}
}
advancedChartActionState.IsVisible = UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_TIME_AND_SALES");
}
break;
case Charting.ChartActionType.BarPattern:
advancedChartActionState.MenuKey = "chart.barPattern.Name";
advancedChartActionState.ButtonKey = "chart.barPattern.Tooltip";
if (chart != null && chart.DragRenderer != null)
{
advancedChartActionState.IsChecked = chart.DragRenderer.Visible;
}
else
{
advancedChartActionState.IsEnabled = false;
}
// Payload priority: wrong time frame, then still calculating, then too few experiments.
if (advancedChartActionState.IsChecked)
{
if (chart.DragRenderer.IsWrongTimeFrame)
{
advancedChartActionState.Payload = "chart.BarPattern.WrongTimeFrame";
}
else if (!chart.DragRenderer.IsCalculated)
{
advancedChartActionState.Payload = "chart.barPatternRenderer.CalculatingString";
}
else if (!chart.DragRenderer.HasEnoughExperiments)
{
advancedChartActionState.Payload = "chart.barPatternRenderer.NotEnoughExperimentsString";
}
}
advancedChartActionState.IsVisible = false;
break;
case Charting.ChartActionType.PriceStatisticSettings:
advancedChartActionState.ButtonKey = "panel.AllPrice.Settings.Tooltip";
break;
case Charting.ChartActionType.VolumeProfileSettings:
advancedChartActionState.ButtonKey = "chart.volumeProfile.Settings.Tooltip";
advancedChartActionState.IsVisible = UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VOLUME_PROFILE");
break;
case Charting.ChartActionType.VwapSettings:
advancedChartActionState.ButtonKey = "chart.VWAPRenderer.Settings.Tooltip";
break;
case Charting.ChartActionType.VolumeBarsSettings:
advancedChartActionState.ButtonKey = "chart.mainlayer.volume.Settings.Tooltip";
break;
case Charting.ChartActionType.BarStatisticsSettings:
advancedChartActionState.ButtonKey = "chart.barStatitics.Settings.Tooltip";
break;
case Charting.ChartActionType.SeasonalitySettings:
advancedChartActionState.ButtonKey = "chart.sesonality.Settings.Tooltip";
break;
case Charting.ChartActionType.TimeAndSalesAnalysisSettings:
advancedChartActionState.ButtonKey = "chart.timeAndSalesBarAnalysis.Settings.Tooltip";
break;
case Charting.ChartActionType.BarPatternSettings:
advancedChartActionState.ButtonKey = "chart.barPattern.Settings.Tooltip";
break;
case Charting.ChartActionType.CancelStopLoss:
advancedChartActionState.MenuKey = "TradeTool.Cancel SL";
break;
case Charting.ChartActionType.CancelTakeProfit:
advancedChartActionState.MenuKey = "TradeTool.Cancel TP";
break;
case Charting.ChartActionType.InfoWindow:
advancedChartActionState.MenuKey = "chart.infowindow.infoWindow";
break;
case Charting.ChartActionType.InfoWindowDisplayMode:
{
InfoWindow infologic = chart?.ChartSession;
// With a mode in Details the item is checked when the info window has that mode; without one it is
// the attach-to-cursor toggle, checked while the window floats.
if (action.Details is InfoWindow.InfoWindowDisplayMode)
{
switch ((InfoWindow.InfoWindowDisplayMode)action.Details)
{
case InfoWindow.InfoWindowDisplayMode.Floated:
advancedChartActionState.MenuKey = "chart.infoWindow.displayVariants.AttachedToCursor";
break;
case InfoWindow.InfoWindowDisplayMode.Default:
advancedChartActionState.MenuKey = "chart.infoWindow.displayVariants.SeparateWindow";
break;
case InfoWindow.InfoWindowDisplayMode.Hidden:
advancedChartActionState.MenuKey = "chart.infoWindow.displayVariants.Hidden";
break;
}

if (infologic != null && infologic.DisplayMode == (InfoWindow.InfoWindowDisplayMode)action.Details)
advancedChartActionState.IsChecked = true;
}
else
{
advancedChartActionState.MenuKey = "chart.infoWindow.contextMenu.attachToCursor";
if (infologic != null && infologic.DisplayMode == InfoWindow.InfoWindowDisplayMode.Floated)
advancedChartActionState.IsChecked = true;
}
}
break;
case Charting.ChartActionType.InfoWindowDefaultLocation:
advancedChartActionState.MenuKey = "chart.infowindow.infoWindow.defaultLocation";
break;
case Charting.ChartActionType.ResetToDefault:
advancedChartActionState.MenuKey = "panel.menu.resetToDefault";
break;
}

// Actions without a menu key of their own (the panel's menu items the chart has no command for) take
// the key of the action's name.
if (advancedChartActionState.MenuKey == null)
advancedChartActionState.MenuKey = "AdvancedChartActionEnum." + action.ActionType + (action.Details != null ? "." + action.Details : string.Empty);
// A key the localizer marks as hidden hides the item whatever the case set; &= keeps an earlier
// false.
advancedChartActionState.IsVisible &= !Localizer.IsHidden(advancedChartActionState.MenuKey);

return advancedChartActionState;
}


/// <summary>
/// Drops separators at the start and end of the list and separators that follow another one, so
/// hidden items leave no empty groups.
/// </summary>
private static void NormalizeSeparators(ToolStripItemCollection items)
{
// Starting as if a separator came before hides any leading separators.
bool lastWasSeparator = true;
ToolStripItem lastVisibleSeparator = null;
// Example: A, Sep1, B hidden, Sep2, C gives A, Sep1, C; Sep2 follows Sep1 with only hidden items
// between, so it is hidden.
foreach (ToolStripItem item in items) {
if (item is ToolStripSeparator) {
item.Visible = !lastWasSeparator;
if (item.Visible) {
lastVisibleSeparator = item;
}
lastWasSeparator = true;
}
else if (item.Available || item.Visible) {
// Available is the item's own visibility setting, while Visible also needs the owner on screen;
// testing both counts an item as shown before its menu is opened.
lastWasSeparator = false;
lastVisibleSeparator = null;
}
}
// A separator still shown at the end has no item after it, so it is hidden.
if (lastVisibleSeparator != null) {
lastVisibleSeparator.Visible = false;
}
}

/// <summary>
/// Maps a tool type to its resource key. Types not listed get null.
/// </summary>
/// <summary>
/// The tool's name in the user's language.
/// </summary>
public static string GetToolName(DataCacheToolToolType toolType)
{
// Translates the key from GetToolTypeKey; a type with no key reaches Translate as null.
return Localization2.Translate(GetToolTypeKey(toolType));
}

/// <summary>
/// One fixed resource key per listed type; any other type, such as the VolumeProfile and Vwap
/// studies ChartCommand handles, returns null.
/// </summary>
public static string GetToolTypeKey(DataCacheToolToolType toolType)
{
switch (toolType)
{
case DataCacheToolToolType.Line:
return "chart.tools.Line";
case DataCacheToolToolType.LineArrow:
return "chart.tools.LineArrow";
case DataCacheToolToolType.HorizontalLine:
return "chart.tools.horizontal";
case DataCacheToolToolType.VerticalLine:
return "chart.tools.vertical";
case DataCacheToolToolType.Triangle:
return "chart.tools.Triangle";
case DataCacheToolToolType.Rectangle:
return "chart.tools.Rectangle";
case DataCacheToolToolType.Polygon:
return "chart.tools.Polygon";
case DataCacheToolToolType.Circle:
return "chart.tools.Circle";
case DataCacheToolToolType.Ellipse:
return "chart.tools.Ellipse";
case DataCacheToolToolType.AndrewsPitchFork:
return "chart.tools.AndrewPitchfork";
case DataCacheToolToolType.PriceChannel:
return "chart.tools.PriceChannel";
case DataCacheToolToolType.FibonacciRetracement:
return "chart.tools.Fibretr";
case DataCacheToolToolType.FibonacciExpansion:
return "chart.tools.FibExp";
case DataCacheToolToolType.FibonacciArc:
return "chart.tools.FibArc";
case DataCacheToolToolType.FibonacciSpiral:
return "chart.tools.FibSpiral";
case DataCacheToolToolType.FibonacciEllipse:
return "chart.tools.FibEllipses";
case DataCacheToolToolType.FibonacciFans:
return "chart.tools.FibFan";
case DataCacheToolToolType.FibonacciPhiChannel:
return "chart.tools.FibPhiChannel";
case DataCacheToolToolType.FibonacciTimeGoal:
return "chart.tools.FibTga";
case DataCacheToolToolType.FibonacciTimeZone:
return "chart.tools.FibTz";
case DataCacheToolToolType.GannLine:
return "chart.tools.GannLine";
case DataCacheToolToolType.GannFan:
return "chart.tools.GannFan";
case DataCacheToolToolType.GannGrid:
return "chart.tools.GannGrid";
case DataCacheToolToolType.InfoLine:
return "chart.tools.infoline";
case DataCacheToolToolType.Symbol:
return "chart.tools.symbol";
case DataCacheToolToolType.Text:
return "chart.tools.text";
case DataCacheToolToolType.RegressionChanel:
return "chart.tools.RegressionChanel";
case DataCacheToolToolType.ABCPatern:
return "chart.tools.ABCPatern";
case DataCacheToolToolType.PPZ:
return "chart.tools.PPZ";
case DataCacheToolToolType.TopBottomPattern:
return "chart.tools.TopBottomPattern";
case DataCacheToolToolType.ButterflyGartley:
return "chart.tools.ButterflyGartley";
case DataCacheToolToolType.CustomVolumeProfile:
return "chart.tools.VolumeProfile";
case DataCacheToolToolType.PriceLabel:
return "chart.tools.PriceLabel";
case DataCacheToolToolType.ElliottImpulse:
return "chart.tools.ElliottWaves.Impulse";
case DataCacheToolToolType.ElliottCorrection:
return "chart.tools.ElliottWaves.Correction";
case DataCacheToolToolType.ElliottTriangle:
return "chart.tools.ElliottWaves.Triangle";
case DataCacheToolToolType.ElliottTripleCombo:
return "chart.tools.ElliottWaves.TripleCombo";
case DataCacheToolToolType.ElliottDoubleCombo:
return "chart.tools.ElliottWaves.DoubleCombo";
}
return null;
}

/// <summary>
/// Raised after each non-recursive ProcessAdvancedChartAction call, after which subscribers can
/// read the action states again.
/// </summary>
public event EventHandler StateChanged;

public void RaiseStateChanged()
{
if (StateChanged != null)
StateChanged(this, EventArgs.Empty);
}

/// <summary>
/// Lists the mode actions that turn off when sent while their state is checked: eraser, selection,
/// rect zoom through Zoom, drawing tool and trading tool. ZoomByRect sent directly is not among
/// them and simply toggles.
/// </summary>
bool IsCanceAction(ChartAction action)
{
if (action.ActionType == Charting.ChartActionType.Eraser || action.ActionType == Charting.ChartActionType.Selection)
return true;

if (action.ActionType == Charting.ChartActionType.Zoom)
{
ChartMouseEvent mouseEvent = action.Details as ChartMouseEvent;
if (mouseEvent != null && mouseEvent.Type == AlertFlags.ZoomByRect)
return true;
}

if (action.ActionType == Charting.ChartActionType.DrawingTool)
return true;

if (action.ActionType == Charting.ChartActionType.TradingTool) {
return true;
}
return false;
}

/// <summary>
/// The chart panel's context menu names the chart's commands under names of its own (Symbol, Timeframe,
/// Drawing and its drawing modes, ChartStyle, YAxisScale, ClearDrawings, Tools), the object manager and the
/// overlay button theirs too, the zoom buttons their zoom by its drag direction: the chart's command of the
/// same job, or the action as it is.
/// </summary>
private ChartAction ChartCommand(ChartAction action)
{
// Maps the names the panel's menus use onto the chart's own action types and details; for example
// ClearDrawings becomes DeleteAllTools with the same details.
object details = action.Details;
Charting.ChartActionType type = action.ActionType;
switch (type) {
case Charting.ChartActionType.Symbol: type = Charting.ChartActionType.InstrumentsLookup; break;
case Charting.ChartActionType.Timeframe: type = Charting.ChartActionType.TimeFrame; break;
case Charting.ChartActionType.ClearDrawings: type = Charting.ChartActionType.DeleteAllTools; break;
case Charting.ChartActionType.ToolsManager: type = Charting.ChartActionType.ObjectManager; break;
// RemoveAllTools becomes Indicators with true, which the Indicators case treats as removing every
// indicator.
case Charting.ChartActionType.RemoveAllTools: type = Charting.ChartActionType.Indicators; details = true; break;
// The Tools menu's studies: the chart's own volume profile and VWAP, any other study from the study lookup.
case Charting.ChartActionType.Tools:
// With no details the Tools entry becomes the plain Indicators action, whose state gives the
// indicators header key.
if (details == null) type = Charting.ChartActionType.Indicators;
else if (details is DataCacheToolToolType study) {
// A study type picks the chart's volume profile or VWAP toggle with null details; any other study
// goes to Indicators with the script lookup screen.
type = study == DataCacheToolToolType.VolumeProfile ? Charting.ChartActionType.VolumeProfile : study == DataCacheToolToolType.Vwap ? Charting.ChartActionType.Vwap : Charting.ChartActionType.Indicators;
details = type == Charting.ChartActionType.Indicators ? ScreenType.GetScriptLookup : null;
}
break;
// The object manager's commands on a row (or all rows) of its drawings, studies and overlays.
case Charting.ChartActionType.RemoveObject: type = Charting.ChartActionType.DeleteTool; break;
case Charting.ChartActionType.RemoveAllObjects: type = Charting.ChartActionType.DeleteAllTools; break;
case Charting.ChartActionType.ShowDrawObjectPropertiesWindow: type = Charting.ChartActionType.ToolProperties; break;
case Charting.ChartActionType.RemoveIndicator: type = Charting.ChartActionType.PlateIndicatorRemove; break;
case Charting.ChartActionType.RemoveAllIndicators: type = Charting.ChartActionType.Indicators; break;
case Charting.ChartActionType.ShowIndicatorPropertyWindow: type = Charting.ChartActionType.PlateIndicatorSettings; break;
case Charting.ChartActionType.RemoveOverlay: type = Charting.ChartActionType.PlateOverlayRemove; break;
case Charting.ChartActionType.RemoveAllOverlays: type = Charting.ChartActionType.Overlays; break;
case Charting.ChartActionType.ShowOverlayPropertyWindow: type = Charting.ChartActionType.PlateOverlaySettings; break;
// The overlay button asks for the overlay lookup.
case Charting.ChartActionType.SymbolScreenCommand: type = Charting.ChartActionType.Overlays; break;
// The mouse trading button switches the chart's trading tool.
case Charting.ChartActionType.ToggleMouseTradeMenu: type = Charting.ChartActionType.TradingTool; break;
// Packs the wanted scale mode with the chart's scale settings and main window into the array the
// ScaleType case reads; chart must not be null here.
case Charting.ChartActionType.YAxisScale: type = Charting.ChartActionType.ScaleType; details = new object[] { details, chart.ScaleSettings, chart.MainWindow }; break;
// The zoom buttons and the wheel give the zoom as a drag direction: Plus in, Minus out, Zoom by rectangle.
case Charting.ChartActionType.Zoom:
// A direction other than None becomes a mouse event: Plus zooms in, Minus zooms out, any other
// direction asks for rect zoom, each at the given location. Example: Minus at (120, 40) gives
// ZoomOut at that point.
if (details is ChartActionArgs zoom && zoom.Direction != ChartDragDirection.None)
details = new ChartMouseEvent(zoom.Direction == ChartDragDirection.Plus ? AlertFlags.ZoomIn : zoom.Direction == ChartDragDirection.Minus ? AlertFlags.ZoomOut : AlertFlags.ZoomByRect, zoom.Location);
break;
case Charting.ChartActionType.ChartStyle:
type = Charting.ChartActionType.DrawingType;
// Candles, bars, line and area map to drawing types; an unknown kind restores the original type,
// which no case handles; without an option the action becomes the DrawingType header with its
// details unchanged.
switch ((details as global::App.Panels.ChartStyleOption)?.Kind) {
case global::App.Panels.ChartStyleKind.Candles: details = AdvancedChartDrawingType.Candle; break;
case global::App.Panels.ChartStyleKind.Bars: details = AdvancedChartDrawingType.Bar; break;
case global::App.Panels.ChartStyleKind.Line: details = AdvancedChartDrawingType.Line; break;
case global::App.Panels.ChartStyleKind.Area: details = AdvancedChartDrawingType.Solid; break;
case null: break;
default: type = action.ActionType; break;
}
break;
// Drawing modes become DrawingTool with the matching tool type; Pointer, Crosshair and Eraser map
// to DefaultTool, the crosshair view toggle and the eraser. Types not listed keep their details,
// and DrawingTool does nothing with them.
case Charting.ChartActionType.Drawing:
type = Charting.ChartActionType.DrawingTool;
switch (details as AdvancedChartDrawingType?) {
case AdvancedChartDrawingType.Pointer: type = Charting.ChartActionType.DefaultTool; details = null; break;
case AdvancedChartDrawingType.Crosshair: type = Charting.ChartActionType.View; details = CursorMode.Crosshair; break;
case AdvancedChartDrawingType.Eraser: type = Charting.ChartActionType.Eraser; details = null; break;
case AdvancedChartDrawingType.Line: details = DataCacheToolToolType.Line; break;
case AdvancedChartDrawingType.HorizontalLine: details = DataCacheToolToolType.HorizontalLine; break;
case AdvancedChartDrawingType.VerticalLine: details = DataCacheToolToolType.VerticalLine; break;
case AdvancedChartDrawingType.Rectangle: details = DataCacheToolToolType.Rectangle; break;
case AdvancedChartDrawingType.Ellipse: details = DataCacheToolToolType.Ellipse; break;
case AdvancedChartDrawingType.Fibonacci: details = DataCacheToolToolType.FibonacciRetracement; break;
case AdvancedChartDrawingType.Text: details = DataCacheToolToolType.Text; break;
case AdvancedChartDrawingType.Channel: details = DataCacheToolToolType.PriceChannel; break;
case AdvancedChartDrawingType.Measure: details = DataCacheToolToolType.InfoLine; break;
case AdvancedChartDrawingType.Arrow: details = DataCacheToolToolType.LineArrow; break;
}
break;
}
// Returns the same instance when nothing changed, otherwise a new action keeping CloseWhenDone.
// Details are compared by reference, so a value type put in again by a case counts as changed.
return type == action.ActionType && details == action.Details ? action : ChartAction.Create(type, details, action.CloseWhenDone);
}

/// <summary>The chart panel's name of BuildContextMenu.</summary>
public static void BuildMenu(ContextMenuStrip menuStrip, List<ChartMenuItem> items, IActionProcessorOwner owner)
{
BuildContextMenu(menuStrip, items, owner);
}

/// <summary>
/// Sets the themed renderer, hooks the click handler, stores the owner in Tag for
/// OnContextMenuItemClicked and builds the items; errors are logged, leaving the menu as far as it
/// got.
/// </summary>
public static void BuildContextMenu(ContextMenuStrip menuStrip, List<ChartMenuItem> items, IActionProcessorOwner owner)
{
try
{
menuStrip.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
// Removed before it is added, so building the same strip again leaves one subscription instead of
// one per build.
menuStrip.ItemClicked -= new ToolStripItemClickedEventHandler(OnContextMenuItemClicked);
menuStrip.ItemClicked += new ToolStripItemClickedEventHandler(OnContextMenuItemClicked);
menuStrip.Tag = owner;
BuildContextMenu(menuStrip.Items, items, owner);
}
catch (Exception ex)
{
Utils.LogException(ex);
}
}

/// <summary>
/// Builds one menu level: each item's state sets its text, icon, checked, enabled, visible and
/// tooltip, and children are built into the item's drop-down by recursion. Items without an action,
/// or whose state is null, are left out.
/// </summary>
private static void BuildContextMenu(ToolStripItemCollection toolStripItems, List<ChartMenuItem> items, IActionProcessorOwner owner)
{
try
{
// Cleared first, so every build starts from an empty menu.
toolStripItems.Clear();
List<ToolStripItem> menuItems = new List<ToolStripItem>();
for (int i = 0; i < items.Count; i++)
{
ChartAction action = items[i].Action;
if (action != null)
{
ChartActionState state = owner.ActionProcessor.GetAdvancedChartActionState(action);
if (state != null)
{
// Separators are recognised by type after the state call and ignore its flags, so one hidden
// through DisabledActions is still added; NormalizeSeparators then decides which separators show.
if (action.ActionType == Charting.ChartActionType.Separator)
{
ToolStripSeparator separator = new ToolStripSeparator();
separator.Tag = action;
menuItems.Add(separator);
}
else
{
// With ItemKeys the text is formatted by Localizer.GetString with those arguments, such as the
// selection count; otherwise the key is translated as it is.
ToolStripMenuItem menuItem = new ToolStripMenuItem(state.ItemKeys == null ? Localization2.Translate(state.MenuKey) : Localizer.GetString(state.MenuKey, state.ItemKeys, null));
if (!string.IsNullOrEmpty(state.Caption))
{
// Caption holds an icon resource name, turned into a bitmap from the active theme.
menuItem.Image = ThemeManager.Instance.ActiveTheme.GetBitmap(state.Caption, false);
}
menuItem.Tag = action;
menuItem.Checked = state.IsChecked;
menuItem.Enabled = state.IsEnabled;
menuItem.Visible = state.IsVisible;
if (state.ButtonKey != null)
{
menuItem.ToolTipText = Localization2.Translate(state.ButtonKey);
}
menuItems.Add(menuItem);
BuildContextMenu(menuItem.DropDownItems, items[i].ChildrenItems, owner);
// For actions that keep the menu open, a close caused by an item click is cancelled in
// OnDropDownClosing, so the sub-menu stays open after the click.
if (!action.CloseWhenDone)
{
menuItem.DropDown.Closing += OnDropDownClosing;
}
// Sub-menu clicks go to the same handler, with the parent menu item as sender.
if (menuItem.DropDownItems.Count > 0)
{
menuItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(OnContextMenuItemClicked);
}
}
}
}
}
// Items are added in one AddRange and separators tidied afterwards, when every item's visibility
// is set.
toolStripItems.AddRange(menuItems.ToArray());
NormalizeSeparators(toolStripItems);
}
catch (Exception ex)
{
Utils.LogException(ex);
}
}

private static void OnDropDownClosing(object sender, ToolStripDropDownClosingEventArgs e)
{
// Only closes caused by an item click are cancelled; any other reason still closes the drop-down.
if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
{
e.Cancel = true;
}
}

/// <summary>
/// Finds the root ContextMenuStrip, reads the owner from its Tag and the action from the clicked
/// item's Tag, then runs the action non-recursively.
/// </summary>
public static void OnContextMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
{
try
{
ContextMenuStrip menuStrip;
if (sender is ToolStripMenuItem)
{
ToolStrip owner = ((ToolStripMenuItem)sender).Owner;
// From a sub-menu item, climbs owner items up the drop-downs until it reaches the context menu
// strip that holds the owner; a drop-down not under a ContextMenuStrip makes the cast throw, which
// the catch logs.
while (owner is ToolStripDropDownMenu && !(owner is ContextMenuStrip))
{
owner = (owner as ToolStripDropDownMenu).OwnerItem.Owner;
}
menuStrip = (ContextMenuStrip)owner;
}
else
{
menuStrip = (ContextMenuStrip)sender;
}
IActionProcessorOwner processorOwner = (IActionProcessorOwner)menuStrip.Tag;
ChartAction action = (ChartAction)e.ClickedItem.Tag;
// A cleared Tag or an item without an action does nothing.
if (processorOwner == null || action == null)
return;
ToolStripMenuItem menuItem = e.ClickedItem as ToolStripMenuItem;
// Leaf items of menus that stay open flip their check mark right away, before the action runs.
if (menuItem != null && !menuItem.HasDropDownItems && !action.CloseWhenDone)
{
menuItem.Checked = !menuItem.Checked;
}
// When an action from a sub-menu reports a change, the strip's Tag is cleared, so later clicks in
// this menu find no owner and do nothing until BuildContextMenu runs again; top-level clicks keep
// it.
if (processorOwner.ActionProcessor.ProcessAdvancedChartAction(action, false) && !(sender is ContextMenuStrip))
{
menuStrip.Tag = null;
}
}
catch (Exception ex)
{
Utils.LogException(ex);
}
}

public void Dispose()
{
// Drops the chart reference. Later calls reach a null chart, and most cases then fail inside the
// catch, which logs the error.
chart = null;
}

        #region Fields


        #endregion
    }
}
