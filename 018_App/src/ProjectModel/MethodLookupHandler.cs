using System.Collections;

namespace ProjectModel
{
    /// <summary>
    /// Returns the variables a script can show while it stands at a breakpoint in the named
    /// method: names (this.field, local.name) to values or to ValueProxy objects.
    /// </summary>
    public delegate Hashtable MethodLookupHandler(string methodName);
}
