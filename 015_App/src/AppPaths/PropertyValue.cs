namespace AppPaths
{
    /// <summary>A value kept beside a settings field (its default, or the value shown while disconnected).</summary>
    public class PropertyValue
    {
        private object value;

        public PropertyValue(object value)
        {
            this.value = value;
        }

        public object GetValue()
        {
            return value;
        }

        public void SetValue(object newValue)
        {
            value = newValue;
        }
    }
}
