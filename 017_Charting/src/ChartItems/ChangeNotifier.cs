using System;

namespace ChartItems
{
    /// <summary>
    /// A chart's model: it tells its listeners which of its items changed.
    /// </summary>
    public class ChangeNotifier<T> : IDisposable
    {
        public event ItemChangedHandler<T> ModelItemChanged;

        protected void NotifyChanged(IChartItem<T> item)
        {
            ModelItemChanged?.Invoke(item);
        }

        public virtual void Dispose()
        {
            ModelItemChanged = null;
        }
    }
}
