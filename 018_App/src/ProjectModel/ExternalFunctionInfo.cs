/*
 * Describes one externally called function: its library, its name, whether it is a native DLL call
 * and how many arguments it takes. The parameterless form starts with empty strings, false and
 * zero so the fields can be filled in later.
 */
namespace ProjectModel
{
    internal class ExternalFunctionInfo
    {
        internal string Name;
        internal bool IsDll;
        internal string LibName;
        internal int ParamsCount;

        internal ExternalFunctionInfo(string libName, string name, bool isDll, int paramsCount)
        {
            Name = name;
            IsDll = isDll;
            LibName = libName;
            ParamsCount = paramsCount;
        }

        internal ExternalFunctionInfo()
        {
            LibName = "";
            Name = "";
        }
    }
}
