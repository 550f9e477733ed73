/*
 * Declares the code model's member contracts: IMemberInfo carries names, regions, return type,
 * declaring type and interface implementations, and IEventInfo and IParameterizedInfo build on it
 * with accessor methods and a parameter list. Every interface here also requires IComparable and
 * ICloneable.
 */
using ICSharpCode.SharpDevelop.Dom;
using CodeModel;

namespace CodeModel
{
    public interface IEventInfo : IMemberInfo, IEntityInfo, System.IComparable, System.ICloneable
    {
        IMethodInfo AddMethod
        {
            get;
        }

        IMethodInfo RemoveMethod
        {
            get;
        }

        IMethodInfo RaiseMethod
        {
            get;
        }
    }

    public interface IMemberInfo : System.IComparable, CodeModel.IEntityInfo, System.ICloneable
    {
        string FullyQualifiedName
        {
            get;
        }
        ICSharpCode.SharpDevelop.Dom.DomRegion Region
        {
            get;
        }
        string Name
        {
            get;
        }
        string Namespace
        {
            get;
        }
        string DotNetName
        {
            get;
        }
        /// <summary>
        /// ReturnType and DeclaringTypeReference are the only settable members in this file, so a
        /// member's type links can be reassigned after it is built while its names and regions
        /// cannot be changed through these interfaces.
        /// </summary>
        CodeModel.ITypeInfo ReturnType
        {
            get;
            set;
        }
        ICSharpCode.SharpDevelop.Dom.DomRegion BodyRegion
        {
            get;
        }
        System.Collections.Generic.IList<CodeModel.IInterfaceImplementationInfo> InterfaceImplementations
        {
            get;
        }
        CodeModel.ITypeInfo DeclaringTypeReference
        {
            get;
            set;
        }
    }

    public interface IParameterizedInfo : CodeModel.IMemberInfo, CodeModel.IEntityInfo, System.IComparable, System.ICloneable
    {
        System.Collections.Generic.IList<CodeModel.IParameterInfo> Parameters
        {
            get;
        }
        bool IsExtensionMethod
        {
            get;
        }
    }
}
