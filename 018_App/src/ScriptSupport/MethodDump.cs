namespace ScriptSupport;

using System.Collections.Generic;

/// <summary>
/// Переменные метода по именам
/// </summary>
public class MethodDump
{
    /// <summary>
    /// Keys are compared case-sensitively, and adding a duplicate name throws.
    /// </summary>
    public Dictionary<string, LocalVariableEntry> Accessors = new Dictionary<string, LocalVariableEntry>();

    public MethodDump()
    {}
}
