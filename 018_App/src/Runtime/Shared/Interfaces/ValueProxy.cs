namespace Runtime.Shared.Interfaces
{
    /// <summary>
    /// A variable of a running script shown by the debugger: read it, and write a new value
    /// through it where the variable can be written.
    /// </summary>
    public abstract class ValueProxy
    {
        public abstract object GetValue();

        /// <summary>
        /// False when the value could not be written.
        /// </summary>
        public abstract bool SetValue(object value);
    }
}
