using Dialogs;

namespace Charting
{
    /// <summary>
    /// The UI thread's invoker under the chart's names: Current() is the installed invoker
    /// (UiInvoker.Instance, null until one is set) and InvokeRequired() tells whether a call
    /// must be marshalled to the UI thread.
    /// </summary>
    public static class UiInvokerNames
    {
        extension(UiInvoker)
        {
            public static IDrawingHost Current() { return UiInvoker.Instance; }
        }

        extension(IDrawingHost host)
        {
            public bool InvokeRequired() { return host.IsInvoking; }
        }
    }
}
