/*
 * Provides a MarshalByRefObject that loads an assembly from a path, and an empty marker attribute
 * for classes.
 */
using System;
using System.Reflection;

namespace TradeHistory
{
    class AssemblyLoader : MarshalByRefObject
    {
        public Assembly LoadAssembly(string assemblyPath)
        {
            try
            {
                return Assembly.LoadFrom(assemblyPath);
            }
            catch (Exception ex)
            {
                // Only the message text is kept, so the original exception type and stack trace
                // are not passed on to the caller.
                throw new InvalidOperationException(ex.Message);
            }
        }
    }

    /// <summary>
    /// The vendor lookups scan a plug-in's exported types and use the first one carrying this
    /// marker.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class VendorAttribute : Attribute
    { }
}
