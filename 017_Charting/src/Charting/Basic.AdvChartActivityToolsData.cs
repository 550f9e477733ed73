/*
 * Handles the same action protocol as ChartActionHandler for a ChartHostWindow held in fhd, but
 * covers only zoom, rectangle scaling and the fev toggle. These act on fhd.MainWindow or on the
 * ChartWindow passed in Details. ProcessAdvancedChartAction applies the action, then calls
 * fhd.exh() and raises StateChanged through NotifyStateChanged. GetAdvancedChartActionState reads
 * zoom availability and the rectangle tool's cwh back without changing anything. After Dispose
 * clears fhd, the zoom and rectangle cases leave their results at the defaults.
 */
namespace Charting
{
    /// <summary>
    /// Basic advanced chart tools DATA activity
    /// </summary>
    public partial class ChartWindowActionHandler : IAdvancedChartActions, System.IDisposable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="chart"></param>
        public ChartWindowActionHandler(ChartHostWindow chart)
        {
            // Every chart-bound step reaches the host window through this field until Dispose sets
            // it to null.
            fhd = chart;
        }

        #region Exchange AdvancedChartActivity members

        /// <summary>
        /// Process advanced chart action (chart menu & toolbar)
        /// </summary>
        /// <param name="action"></param>
        /// <param name="recursive">Recursion flag</param>
        /// <returns></returns>
        public bool ProcessAdvancedChartAction(ChartAction action, bool recursive = false)
        {
            // A null action skips both the exh call and the StateChanged event.
            if (action == null)
            {
                return false;
            }

            // True only when a zoom step ran; the fev toggles and unmatched types return false.
            bool is_Result = false; //there is no chart menu

            switch (action.ActionType)
            {
                case ChartProperty.ACA_ZOOM_IN_OUT:
                    if (fhd != null)
                    {
                        ChartMouseEvent zoom = action.Details as ChartMouseEvent;

                        if (zoom != null)
                        {
                            switch (zoom.Type)
                            {
                                case AlertFlags.ZoomIn:
                                    // Zoom acts on the host's MainWindow rather than on the host
                                    // itself.
                                    fhd.MainWindow.ZoomIn();
                                    is_Result = true;
                                    break;
                                case AlertFlags.ZoomOut:
                                    fhd.MainWindow.ZoomOut();
                                    is_Result = true;
                                    break;
                                case AlertFlags.FitToRectangle:
                                    // Same lookup as in ChartActionHandler, but on MainWindow.fes;
                                    // without such a tool, nothing toggles and the result stays
                                    // false.
                                    ScalingByRectTool rectangleTool = (ScalingByRectTool)fhd.MainWindow.fes.Find(x => x is ScalingByRectTool);
                                    if (rectangleTool != null)
                                    {
                                        rectangleTool.cwh = !rectangleTool.cwh;
                                        is_Result = true;
                                    }
                                    break;
                                default:
                                    is_Result = false;
                                    break;
                            }
                        }
                    }
                    break;
                // The window comes in Details, so the ON and OFF cases work even when fhd is null.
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
            }
            // Runs after every non-null action, matched or not.
            if (fhd != null)
            {
                fhd.exh();
            }

            NotifyStateChanged();

            return is_Result;

        }


        /// <summary>
        /// Gets actual advanced chart action state
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public ChartActionState GetAdvancedChartActionState(ChartAction action)
        {
            if (action == null)
            {
                return null;
            }

            // Defaults are enabled, visible and unchecked with no keys; unmatched types are
            // returned this way.
            ChartActionState chartState = new ChartActionState();

            switch (action.ActionType)
            {
                case ChartProperty.ACA_ZOOM_IN_OUT:
                    if (fhd != null)
                    {
                        ChartMouseEvent zoom = action.Details as ChartMouseEvent;

                        if (zoom != null)
                        {
                            switch (zoom.Type)
                            {
                                case AlertFlags.ZoomIn:
                                    chartState.ButtonKey = "chart.chartScroll.zoomInButton";
                                    chartState.IsEnabled = fhd.MainWindow.CanZoomIn;
                                    break;
                                case AlertFlags.ZoomOut:
                                    chartState.ButtonKey = "chart.chartScroll.zoomOutButton";
                                    chartState.IsEnabled = fhd.MainWindow.CanZoomOut;
                                    break;
                                // There is no FitToRectangle case here, so that zoom type falls to
                                // default and is shown disabled without a key, unlike in
                                // ChartActionHandler.
                                default:
                                    chartState.IsEnabled = false;
                                    break;
                            }
                        }

                    }
                    break;

                // Unlike ChartActionHandler, this sets only the checked state and no ButtonKey.
                case ChartProperty.IpFitForRectangleAction:
                    if (fhd != null)
                    {
                        ScalingByRectTool rectangleTool = (ScalingByRectTool)fhd.MainWindow.fes.Find(x => x is ScalingByRectTool);
                        chartState.IsChecked = rectangleTool != null && rectangleTool.cwh;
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
        public event System.EventHandler StateChanged;

        /// <summary>
        /// Processes state changing
        /// </summary>
        public void NotifyStateChanged()
        {
            // Calls the handlers only when at least one is subscribed.
            if (StateChanged != null)
                StateChanged(this, System.EventArgs.Empty);
        }

        #endregion

        #region disposable members

        /// <summary>
        /// Disposes data
        /// </summary>
        public void Dispose()
        {
            // Only the host reference is dropped; StateChanged subscribers remain attached.
            fhd = null;
        }

        #endregion
    }
}
