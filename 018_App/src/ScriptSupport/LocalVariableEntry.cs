/*
 * Pairs a getter and a setter delegate that read and write one local variable as object.
 */
namespace ScriptSupport;

using System;

/// <summary>
/// Доступ к локальной переменной
/// </summary>
public struct LocalVariableEntry
{
    public readonly Func<object>   Getter;
    public readonly Action<object> Setter;

    public LocalVariableEntry(Func<object> dataHandler, Action<object> dataSeter)
    {
        Getter = dataHandler;
        Setter = dataSeter;
    }
}
