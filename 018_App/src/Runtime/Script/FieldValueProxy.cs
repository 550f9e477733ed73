using System;
using System.Reflection;
using Runtime.Shared.Interfaces;

namespace Runtime.Script
{
    /// <summary>
    /// A field of a script instance, read and written by reflection.
    /// </summary>
    public class FieldValueProxy : ValueProxy
    {
        private readonly FieldInfo field;
        private readonly object owner;

        public FieldValueProxy(FieldInfo field, object owner)
        {
            this.field = field;
            this.owner = owner;
        }

        public override object GetValue()
        {
            return field.GetValue(owner);
        }

        public override bool SetValue(object value)
        {
            try
            {
                field.SetValue(owner, value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
