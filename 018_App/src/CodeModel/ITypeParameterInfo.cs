/*
 * Describes one generic type parameter: name and index, attributes, linked method and class, type
 * constraints, and flags for default-constructor, reference and value constraints.
 */
using System;
using ICSharpCode.SharpDevelop.Dom;

namespace CodeModel
{
    public interface ITypeParameterInfo
    {
        String ParameterName
        {
            get;
        }

        int Index
        {
            get;
        }

        System.Collections.Generic.IList<IAttributeInfo> Attributes
        {
            get;
        }

        IMethodInfo Method
        {
            get;
        }

        IClassInfo Declaration
        {
            get;
        }

        System.Collections.Generic.IList<ITypeInfo> Constraints
        {
            get;
        }

        bool HasDefaultConstructor
        {
            get;
        }

        bool HasReferenceConstraint
        {
            get;
        }

        bool HasValueConstraint
        {
            get;
        }
    }
}
