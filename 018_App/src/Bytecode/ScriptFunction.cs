namespace Bytecode
{
    /// <summary>
    /// A platform function a script calls by name: its arguments in order, its result (null for
    /// none). PlatformFunctionAttribute.CreateBindings binds the marked methods to it.
    /// </summary>
    public delegate object ScriptFunction(object[] args);
}
