/*
 * Turns chart menu and toolbar actions into changes on the chart in fhb, and reports each action's
 * current menu or button state. ProcessAdvancedChartAction switches on the action type and changes
 * info window settings, zoom, the rectangle-scaling tool's cwh, a window's fev flag or an
 * OptionAnalyzerChart's afq. After any non-null action it calls fhb.exh() and raises StateChanged.
 * GetAdvancedChartActionState reads the same objects back into a new ChartActionState without
 * changing them. After Dispose clears fhb, the branches guarded by a null check on fhb do nothing.
 */
using System;
using com.TalnoNor.Trading.commons.options;
using Reporting;
using ChartScreenType = __ne232d7667f2d64a2a71181af.__n39dbb0a459f3e8c50f0a17ec;
using ChartMouseEvent = Charting.ZoomRequest;

namespace Charting
{

    /// <summary>
    /// Basic handler for chart all sorts of activities
    /// </summary>
    public partial class ChartActionHandler : IAdvancedChartActions, IDisposable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="chart"></param>
        public ChartActionHandler(ChartControl chart)
        {
            // Every chart-bound step of both action methods reaches the chart through this field
            // until Dispose sets it to null.
            fhb = chart;
        }

        #region Exchange AdvancedChartActivity members

        /// <summary>
        /// Process advanced chart action (chart menu & toolbar)
        /// </summary>
        /// <param name="action"></param>
        /// <param name="recursive">Recursion flag</param>
        /// <returns></returns>
        public virtual bool ProcessAdvancedChartAction(ChartAction action, bool recursive = false)
        {
            // A null action changes nothing and also skips the exh call and the StateChanged
            // event.
            if (action == null)
            {
                return false;
            }

            // Only the zoom branch can set this to true; every other action type, including types
            // no case matches, returns false even when it changed state.
            bool is_Result = false; //there is no chart menu

            // Only the detailed-dialog case puts anything in this table; it carries the
            // PanelSettingsDefaultPage entry to ShowScreen.
            System.Collections.Hashtable ht = new System.Collections.Hashtable();            

            InfoWindowSettings ipVect;

            switch (action.ActionType)
            {
                // Details must be an InfoWindowSettings here: another type throws at the cast, and
                // a null Details throws on member access. The toggle acts on the passed settings
                // object, not on the chart's own.
                case ChartProperty.IpBarIndicatorParameters:
                    ((InfoWindowSettings)action.Details).hlx = !((InfoWindowSettings)action.Details).hlx;
                    break;
                // Hides the info window whose settings came in Details; the same cast rule applies
                // as in the case above.
                case ChartProperty.IpHideOptions:
                    ((InfoWindowSettings)action.Details).cpn = InfoWindowDisplayMode.Hidden;
                    break;
                // Two forms: a non-null Details is cast to InfoWindowDisplayMode and applied as
                // given, while a null Details toggles between AttachedToCursor and SeparateWindow.
                // A Hidden window therefore becomes AttachedToCursor on a toggle.
                case ChartProperty.IpAttachedToCursor:
                    // Only fhb is null-checked in this chain; if the chart is gone, ipVect is null
                    // and both forms leave the mode unchanged.
                    ipVect = fhb?.fhh.ffe.hur.exa;
                    if (action.Details != null)
                    {
                        if (ipVect != null)
                        {
                            ipVect.cpn = (InfoWindowDisplayMode)action.Details;
                        }
                    }
                    else
                    {
                        if (ipVect != null)
                            if (ipVect.cpn == InfoWindowDisplayMode.AttachedToCursor)
                                ipVect.cpn = InfoWindowDisplayMode.SeparateWindow;
                            else
                                ipVect.cpn = InfoWindowDisplayMode.AttachedToCursor;
                    }
                    break;
                case ChartProperty.IpResetDefaults:

                    ipVect = fhb?.fhh.ffe.hur.exa;

                    if (ipVect != null)
                    {
                        // Passes the chart's fhh to crc; when the chart or its settings object is
                        // missing, this case does nothing.
                        ipVect.crc(fhb.fhh);
                    }
                    break;
                case ChartProperty.IpOptionsDetailedDialog:
                    // Both the chart and its fhf must exist, otherwise the dialog request is
                    // dropped without notice.
                    if (fhb != null && fhb.fhf != null)
                    {
                        ht["PanelSettingsDefaultPage"] = 17;
                        fhb.fhf.ShowScreen(ChartScreenType.InfoPanelSettings, ht);
                    }
                    break;
                // Details is matched with as, so a missing or differently typed Details does
                // nothing and the result stays false.
                case ChartProperty.ACA_ZOOM_IN_OUT:
                    if (fhb != null)
                    {
                        ChartMouseEvent zoom = action.Details as ChartMouseEvent;

                        if (zoom != null)
                        {
                            switch (zoom.Type)
                            {
                                case AlertFlags.ZoomIn:
                                    fhb.ZoomIn();
                                    is_Result = true;
                                    break;
                                case AlertFlags.ZoomOut:
                                    fhb.ZoomOut();
                                    is_Result = true;
                                    break;
                                case AlertFlags.FitToRectangle:
                                    // The Find result is cast directly, so it must be a
                                    // ScalingByRectTool or null. Without such a tool, nothing
                                    // toggles and the result stays false.
                                    ScalingByRectTool rectangleTool = (ScalingByRectTool)fhb.fhh.fes.Find(x => x is ScalingByRectTool);
                                    if (rectangleTool != null)
                                    {
                                        rectangleTool.cwh = !rectangleTool.cwh;
                                        is_Result = true;
                                    }
                                    break;
                                // Any other zoom type reports false without touching the chart.
                                default:
                                    is_Result = false;
                                    break;
                            }

                        }
                    }
                    break;

                // The window to change comes in Details, not from fhb, so this case and its OFF
                // counterpart work even after Dispose.
                case ChartProperty.ACA_SHOW_TOOL_VIRTUALLY_ON:
                    {
                        ChartWindow cw = action.Details as ChartWindow;

                        if (cw != null)
                        {
                            cw.fev = true;
                        }
                    }
                    break;

                case ChartProperty.ACA_SHOW_TOOL_VIRTUALLY_OFF:
                    {
                        ChartWindow cw = action.Details as ChartWindow;

                        if (cw != null)
                        {
                            cw.fev = false;
                        }
                    }
                    break;
                // Only an OptionAnalyzerChart takes the chart type; for other charts the value is
                // cast and dropped. A non-null Details of another type throws at the cast.
                case ChartProperty.SCA_CHART_TYPE:
                    if (action.Details != null)
                    {
                        ChartTypeModel val = (ChartTypeModel)action.Details;
                        OptionAnalyzerChart overlay_w = fhb as OptionAnalyzerChart;
                        if (overlay_w != null)
                        {
                            overlay_w.afq = val;
                        }
                    }
                    break;
            }


            // Runs for every non-null action, matched or not, so exh and StateChanged follow even
            // an action type with no case.
            if (fhb != null)
            {
                fhb.exh();
            }

            // Raised after exh has run, so handlers observe the state left by both the action and
            // that call.
            RaiseStateChanged();

            return is_Result;

        }


        /// <summary>
        /// Gets actual advanced chart action state
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public virtual ChartActionState GetAdvancedChartActionState(ChartAction action)
        {
            // A null action yields a null state rather than a default one, so callers must check
            // for it.
            if (action == null)
            {
                return null;
            }

            // Starts enabled, visible and unchecked with no keys; action types with no case here
            // are returned in this state.
            ChartActionState chartState = new ChartActionState();

            ChartMouseEvent zoom;
            InfoWindowSettings ipVect;

            switch (action.ActionType)
            {
                case ChartProperty.IpBarIndicatorParameters:
                    chartState.MenuKey = "chart.menu.InfoWindowShortMode";
                    // A Details of another type leaves IsChecked false instead of throwing, unlike
                    // the matching case in ProcessAdvancedChartAction.
                    if (action.Details is InfoWindowSettings)
                    {
                        chartState.IsChecked = ((InfoWindowSettings)action.Details).hlx;
                    }
                    break;
                case ChartProperty.IpHideOptions:
                    chartState.MenuKey = "chart.menu.InfoWindowHide";
                    if (action.Details is InfoWindowSettings)
                    {
                        chartState.IsChecked = ((InfoWindowSettings)action.Details).cpn == InfoWindowDisplayMode.Hidden;
                    }
                    break;
                case ChartProperty.IpAttachedToCursor:

                    ipVect = fhb?.fhh.ffe.hur.exa;

                    // With a mode in Details, the item gets that mode's key and is checked only
                    // when the chart's current mode equals it. With current mode SeparateWindow,
                    // Details SeparateWindow gives checked and AttachedToCursor gives unchecked.
                    // Without a mode, a single attach-to-cursor item is checked while the mode is
                    // AttachedToCursor.
                    if (action.Details is InfoWindowDisplayMode)
                    {
                        switch ((InfoWindowDisplayMode)action.Details)
                        {
                            case InfoWindowDisplayMode.AttachedToCursor:
                                chartState.MenuKey = "chart.infoWindow.displayVariants.AttachedToCursor";
                                break;
                            case InfoWindowDisplayMode.SeparateWindow:
                                chartState.MenuKey = "chart.infoWindow.displayVariants.SeparateWindow";
                                break;
                            case InfoWindowDisplayMode.Hidden:
                                chartState.MenuKey = "chart.infoWindow.displayVariants.Hidden";
                                break;
                        }

                        if (ipVect != null && ipVect.cpn == (InfoWindowDisplayMode)action.Details)
                        {
                            chartState.IsChecked = true;
                        }
                    }
                    else
                    {
                        chartState.MenuKey = "chart.infoWindow.contextMenu.attachToCursor";
                        if (ipVect != null && ipVect.cpn == InfoWindowDisplayMode.AttachedToCursor)
                        {
                            chartState.IsChecked = true;
                        }
                    }
                    break;
                case ChartProperty.IpResetDefaults:
                    chartState.MenuKey = "chart.infowindow.infoWindow.defaultLocation";
                    break;
                case ChartProperty.IpOptionsDetailedDialog:
                    chartState.MenuKey = "chart.menu.InfoWindowSettings";
                    break;
                case ChartProperty.ACA_ZOOM_IN_OUT:
                    // Without a chart, the zoom state keeps its defaults, so it reads as enabled
                    // with no button key.
                    if (fhb != null)
                    {
                        zoom = action.Details as ChartMouseEvent;

                        if (zoom != null)
                        {
                            switch (zoom.Type)
                            {
                                case AlertFlags.ZoomIn:
                                    chartState.ButtonKey = "chart.chartScroll.zoomInButton";
                                    // Enabled mirrors fhh.CanZoomIn at the moment of the call, so
                                    // callers must query again after the chart changes.
                                    chartState.IsEnabled = fhb.fhh.CanZoomIn;
                                    break;
                                case AlertFlags.ZoomOut:
                                    chartState.ButtonKey = "chart.chartScroll.zoomOutButton";
                                    chartState.IsEnabled = fhb.fhh.CanZoomOut;
                                    break;
                                case AlertFlags.FitToRectangle:
                                    chartState.ButtonKey = "chart.tools.ScalingByRect";
                                    ScalingByRectTool rectangleTool = (ScalingByRectTool)fhb.fhh.fes.Find(x => x is ScalingByRectTool);
                                    if (rectangleTool != null)
                                    {
                                        chartState.IsChecked = rectangleTool.cwh;
                                    }
                                    break;
                                // Unknown zoom types are reported as disabled and get no key.
                                default:
                                    chartState.IsEnabled = false;
                                    break;
                            }
                        }

                    }
                    break;
                // ProcessAdvancedChartAction has no case for this type. Here it reports only the
                // rectangle tool's cwh, under the same button key as the FitToRectangle zoom
                // state.
                case ChartProperty.IpFitForRectangleAction:
                    if (fhb != null)
                    {
                        ScalingByRectTool rectangleTool = (ScalingByRectTool)fhb.fhh.fes.Find(x => x is ScalingByRectTool);
                        chartState.IsChecked = rectangleTool != null && rectangleTool.cwh;
                        chartState.ButtonKey = "chart.tools.ScalingByRect";
                    }
                    break;

                case ChartProperty.SCA_CHART_TYPE:
                    if (action.Details != null)
                    {
                        ChartTypeModel type = (ChartTypeModel)action.Details;

                        // The key is built from the type's ToString, so each chart type value maps
                        // to its own menu key by its name.
                        chartState.MenuKey = "OptionAnalyzer.Overlay.Menu." + type.ToString();

                        OptionAnalyzerChart overlay_w = fhb as OptionAnalyzerChart;
                        if (overlay_w != null)
                        {
                            // Checked marks the type the OptionAnalyzerChart currently shows; for
                            // any other chart it stays false.
                            chartState.IsChecked =
                            type ==
                            overlay_w.afq;
                        }
                        
                    }
                    break;
            }

            return chartState;
        }

        #endregion

        #region external events

        /// <summary>
        /// Fires when chart state is changed
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// Processes state changing
        /// </summary>
        public void RaiseStateChanged()
        {
            // Nothing happens when no handler is subscribed. The method is public, so code other
            // than ProcessAdvancedChartAction can raise the event too.
            if (StateChanged != null)
                StateChanged(this, EventArgs.Empty);
        }

        #endregion

        #region disposable members

        /// <summary>
        /// Disposes data
        /// </summary>
        public void Dispose()
        {            
            // Only the chart reference is dropped; StateChanged subscribers stay attached, and
            // later calls run with fhb null.
            fhb = null;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Protected internal, so derived handlers and the rest of the assembly can reach the
        /// chart; it is null after Dispose.
        /// </summary>
        protected internal ChartControl fhb;

        #endregion
    }
}
