/*
 * Observable that lets callers subscribe to ModelItemChanged and raises it through NotifyChanged
 * with the changed ModelItem<T>. Subscription uses a compare-and-swap loop, so handlers can be
 * added and removed from different threads without overwriting each other.
 */
using System;

namespace Models
{
    public class ModelItemNotifier<T> : ObservableBase<T>, IDisposable
    {
        private ModelItemChangedHandler<T> modelItemChanged;
        public event ModelItemChangedHandler<T> ModelItemChanged
        {
            add
            {
                // Combine with the delegate last read, and publish only if the field still holds
                // it; otherwise retry with the value another thread stored.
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
            // The field is read once into a local, so the null check and the call see the same
            // delegate.
            ModelItemChangedHandler<T> handler = modelItemChanged;
            // Handlers run synchronously on the caller's thread. An exception from one handler
            // reaches the caller and skips the handlers after it; with no subscribers nothing
            // happens.
            if (handler != null) { handler(modelItemBase); }
        }
        /// <summary>
        /// Does nothing here, and subscribers stay attached.
        /// </summary>
        public virtual void Dispose() { }
    }
}
