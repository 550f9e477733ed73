using System;
using Runtime.Shared.Interfaces;

namespace Runtime.Script
{
    /// <summary>
    /// A local variable of an instrumented script method, reached through the getter and setter
    /// that the instrumented code registered for it.
    /// </summary>
    public class LocalValueProxy : ValueProxy
    {
        private readonly Func<object> getter;
        private readonly Action<object> setter;

        public LocalValueProxy(string name, Func<object> getter, Action<object> setter)
        {
            Name = name;
            this.getter = getter;
            this.setter = setter;
        }

        public string Name { get; }

        public override object GetValue()
        {
            return getter();
        }

        public override bool SetValue(object value)
        {
            try
            {
                setter(value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
