using System;

namespace Models
{
    /// <summary>
    /// Raises ModelItemChanged for a model item; handlers are added and removed without locks.
    /// </summary>
    public class ModelItemNotifier<T> : ObservableBase<T>, IDisposable
    {
        private ModelItemChangedHandler<T> modelItemChanged;
        public event ModelItemChangedHandler<T> ModelItemChanged
        {
            add
            {
                // Compare-and-swap loop so concurrent subscribers do not lose each other's
                // handlers.
                ModelItemChangedHandler<T> current = modelItemChanged;
                ModelItemChangedHandler<T> previous;
                do
                {
                    previous = current;
                    ModelItemChangedHandler<T> updated = (ModelItemChangedHandler<T>)Delegate.Combine(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref modelItemChanged, updated, previous);
                }
                while (current != previous); ;
            }
            remove
            {
                ModelItemChangedHandler<T> current = modelItemChanged;
                ModelItemChangedHandler<T> previous;
                do
                {
                    previous = current;
                    ModelItemChangedHandler<T> updated = (ModelItemChangedHandler<T>)Delegate.Remove(previous, value);
                    current = System.Threading.Interlocked.CompareExchange(ref modelItemChanged, updated, previous);
                }
                while (current != previous);
            }
        }
        public void NotifyChanged(ModelItem<T> modelItemBase)
        {
            // The field is read twice, so a handler removed between the null check and the call
            // can still run or leave a null delegate.
            if (modelItemChanged != null) { modelItemChanged(modelItemBase); }
        }
        public virtual void Dispose() { }
    }
}
