/*
 * Model that holds a single value of type T in its Item property.
 */
namespace Models
{
    public class ModelItem<T> : ModelBase<T>
    {
        private T item;

        public T Item
        {
            get { return item; }
            set { item = value; }
        }
    }
}
