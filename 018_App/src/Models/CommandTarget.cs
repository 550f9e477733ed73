/*
 * A model command that also stores a ModelBase<T> in its Source property.
 */
namespace Models
{
    public class CommandTarget<T> : ModelCommand<T>
    {
        private ModelBase<T> source;

        public ModelBase<T> Source
        {
            get { return source; }
            set { source = value; }
        }
    }
}
