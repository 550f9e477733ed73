/*
 * Gives typed one- and two-index read/write access over the inherited Wrapper delegates: reads
 * call _invoke1 or _invoke2, and writes call _set1 or _set2.
 */
using System;
using System.Reflection;
namespace Runtime.Script
{
    [Obsolete]
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public sealed class Buffer<T> : Wrapper<T>
    {

        public T this[int i1]
        {
            get { return _invoke1(i1); }
            set { _set1(i1, value); }
        }

        public T this[int i1, int i2]
        {
            get { return _invoke2(i1, i2); }
            set { _set2(i1, i2, value); }
        }
    }
}
