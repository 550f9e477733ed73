/*
 * Read-only typed view over Wrapper: converts implicitly to T via _invoke0 and indexes through
 * _invoke1.
 */
using System;
using System.Reflection;
namespace Runtime.Script
{
   [Obfuscation(ApplyToMembers = true, Exclude = true)]
    [Obsolete]
    public sealed class Vector<T>: Wrapper<T>
  {
    public static implicit operator T(Vector<T> w) { return w._invoke0(); }
    public T this[int i1] { get { return _invoke1(i1); } }
    public Vector() : base() { }
  }
}
