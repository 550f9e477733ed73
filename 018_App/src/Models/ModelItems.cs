/*
 * Declares a model-item pattern: an item holds a value, a holder holds an item, a watcher raises
 * change events, an observer receives items, and an executor applies a value to a holder.
 */
using System;

namespace Models
{
    public interface IModelItem<T>
    {
        T Value { get; set; }
    }

    public interface IModelItemWatcher<T> : IDisposable
    {
        event ModelItemChangedHandler<T> ModelItemChanged;
    }

    public delegate void ModelItemChangedHandler<T>(ModelItem<T> item);

    public interface IModelItemHolder<T>
    {
        IModelItem<T> Item { get; set; }
    }

    public interface IModelItemObserver<T>
    {
        void MVCModelItemChanged(IModelItem<T> item);
    }

    public interface ICommandExecutor<T>
    {
        void ExecuteCommand(IModelItemHolder<T> command, object value);
    }
}
