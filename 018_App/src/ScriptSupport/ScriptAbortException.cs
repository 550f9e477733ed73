namespace ScriptSupport;

using System;

/// <summary>
/// Исключение при прерывании отладки пользователем
/// </summary>
internal class ScriptAbortException : Exception
{
    /// <summary>
    /// Internal with a fixed message, so only this assembly raises it.
    /// </summary>
    internal ScriptAbortException() : base("Debugging terminated by user")
    {}
}
