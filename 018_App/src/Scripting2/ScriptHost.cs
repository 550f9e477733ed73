/*
 * Declares the script-hosting contracts: calling functions by name, host XML documents, and
 * property access reported against an ErrorReporter. It also covers XML lookup by key, name
 * resolution, typed script values, and compiled units given as XML.
 */
using System.Xml;
using ProjectModel;
using Runtime.Shared;

namespace Scripting2
{
    public interface IScriptInvoker
    {
        /// <summary>
        /// Because args is params, callers can list arguments directly; IsInvokatible returns a
        /// bool for a function name before any call.
        /// </summary>
        object Invoke(string funcName, params object[] args);
        bool IsInvokatible(string funcName);
    }

    public interface IScriptHost : IScriptPropertyAccess
    {
        XmlDocument FunctionsXML { get; }
        XmlDocument DataareaXML { get; }
    }

    public interface IScriptPropertyAccess
    {
        object GetProperty(ErrorReporter sender, string key);
        void SetProperty(ErrorReporter sender, string key, object value);
        object Invoke(ErrorReporter sender, string orderName, object[] args);
    }

    public interface IXmlDocumentProvider
    {
        XmlDocument GetXmlDocument(string key);
    }

    public interface INameResolver
    {
        string ResolveName(string name);
    }

    internal interface IScriptValue
    {
        object GetValue();
        void SetValue(object value);
        ScriptDataTypes DataType { get; }
    }

    public interface CompiledUnit
    {
        XmlNode GetXmlNode();
    }
}
