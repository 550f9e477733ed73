namespace ScriptSupport;

using System;

/// <summary>
/// Исключение при переполнении стека скрипта
/// </summary>
public class ScriptStackOverflowException : Exception
{
    /// <summary>
    /// The thrower supplies the message; unlike the runtime stack overflow, this one can be caught.
    /// </summary>
    public ScriptStackOverflowException(string Message) : base(Message)
    {}
}
