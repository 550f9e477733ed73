/*
 * Declares the code model's type, member, parameter, attribute and using-scope contracts, plus
 * enums for attribute targets, member categories and modifier flags. ITypeInfo is the hub: it
 * resolves to a class, type reference, project content and compilation unit, and lists its
 * methods, properties, fields and events. Those are described by IMethodInfo and IPropertyInfo,
 * both parameterized, and by IVariableInfo, all of which build on IMemberInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ICSharpCode.SharpDevelop.Dom;
using ICSharpCode.TextEditor.Document;
using ICompilationUnitInfo = CodeModel.IParseInfo;

namespace CodeModel
{
    /// <summary>
    /// Members take implicit values 0 to 9 in declaration order, so inserting one renumbers every
    /// later target.
    /// </summary>
    public enum AttributeTargetKind
    {
        Target0,
        Target1,
        Target2,
        Target3,
        Target4,
        Target5,
        Target6,
        Target7,
        Target8,
        Target9
    }

    public interface IAttributeInfo : IComparable
    {
        string Name
        {
            get;
        }

        AttributeTargetKind AttributeTarget
        {
            get;
        }
    }

    public enum MemberCategory
    {
        Category0,
        Category1,
        Category2,
        Category3,
        Category4,
        Category5
    }

    /// <summary>
    /// A flags set: most members are single bits that combine into one value, and a test uses a
    /// bitwise AND, for example (m &amp; Modifier3) != 0.
    /// </summary>
    [Flags()]
    public enum MemberModifiers
    {
        Modifier0 = 0,
        Modifier1 = 1,
        Modifier2 = 2,
        Modifier3 = 4,
        Modifier4 = 8,
        Modifier5 = 0x10,
        /// <summary>
        /// Modifier6 has the same value as Modifier5, 0x10, so the two cannot be told apart and a
        /// test for either is true for both.
        /// </summary>
        Modifier6 = 0x10,
        Modifier7 = 0x20,
        Modifier8 = 0x40,
        Modifier9 = 0x80,
        Modifier10 = 0x100,
        Modifier11 = 0x200,
        Modifier12 = 0x400,
        Modifier13 = 0x800,
        Modifier14 = 0x1000,
        Modifier15 = 0x2000,
        Modifier16 = 0x4000,
        Modifier17 = 0x8000,
        Modifier18 = 0x10000,
        Modifier19 = 0x20000,
        Modifier20 = 0x40000,
        Modifier21 = 0x80000,
        /// <summary>
        /// Modifier22 is 0x200000; no member takes 0x100000.
        /// </summary>
        Modifier22 = 0x200000,
        /// <summary>
        /// Modifier2 | Modifier3 = 2 | 4 = 6.
        /// </summary>
        Modifier23 = Modifier2 | Modifier3,
        /// <summary>
        /// 1 | 2 | 4 | 8 = 15, the four lowest bits together.
        /// </summary>
        Modifier24 = Modifier1 | Modifier2 | Modifier3 | Modifier4
    }

    public interface IVariableInfo : IMemberInfo, IEntityInfo, IComparable, ICloneable
    {
        bool IsLocalVariable
        {
            get;
        }

        bool IsParameter
        {
            get;
        }
    }

    public interface IMethodInfo : IParameterizedInfo, IMemberInfo, IEntityInfo, IComparable, ICloneable
    {
        System.Collections.Generic.IList<ITypeParameterInfo> TypeParameters
        {
            get;
        }

        bool IsConstructor
        {
            get;
        }
    }

    public interface IPropertyInfo : IParameterizedInfo, IMemberInfo, IEntityInfo, IComparable, ICloneable
    {
        DomRegion GetterRegion
        {
            get;
        }

        DomRegion SetterRegion
        {
            get;
        }

        bool CanGet
        {
            get;
        }

        bool CanSet
        {
            get;
        }

        bool IsIndexer
        {
            get;
        }
    }

    /// <summary>
    /// The type-level view; unlike the member interfaces it extends nothing, so it is neither
    /// IComparable nor ICloneable.
    /// </summary>
    public interface ITypeInfo
    {
        IProjectContentInfo GetProjectContent();

        IClassInfo ResolveClass();

        ITypeReferenceInfo GetTypeReference();

        /// <summary>
        /// The return type is IParseInfo, reached through the ICompilationUnitInfo alias at the top
        /// of the file.
        /// </summary>
        ICompilationUnitInfo GetCompilationUnit();

        List<IMethodInfo> GetMethods();

        List<IPropertyInfo> GetProperties();

        List<IVariableInfo> GetFields();

        List<IEventInfo> GetEvents();

        bool IsAbstract
        {
            get;
        }

        bool IsSealed
        {
            get;
        }

        bool IsStatic
        {
            get;
        }

        bool IsValueType
        {
            get;
        }

        string FullTypeName
        {
            get;
        }

        string ShortName
        {
            get;
        }

        string Namespace
        {
            get;
        }

        string DotNetTypeName
        {
            get;
        }

        int TypeParameterCount
        {
            get;
        }
    }

    public interface IUsingScope
    {
        string FindNamespace(string partialNamespaceName);

        IEnumerable<ITypeInfo> FindTypes(string partialTypeName, int typeParameterCount);

        void AddAlias(string alias, ITypeInfo type);

        SortedList<string, ITypeInfo> Aliases
        {
            get;
        }

        DomRegion Region
        {
            get;
        }

        List<string> Namespaces
        {
            get;
        }

        bool HasUsings
        {
            get;
        }
    }

    /// <summary>
    /// Holds a Modifiers value as well as separate IsOut, IsRef, IsParams and IsOptional flags;
    /// ReturnType is its only settable member.
    /// </summary>
    public interface IParameterInfo : IComparable
    {
        string Name
        {
            get;
        }

        ITypeInfo ReturnType
        {
            get;
            set;
        }

        ParameterModifiers Modifiers
        {
            get;
        }

        DomRegion Region
        {
            get;
        }

        string Documentation
        {
            get;
        }

        IList<IAttributeInfo> Attributes
        {
            get;
        }

        bool IsOut
        {
            get;
        }

        bool IsRef
        {
            get;
        }

        bool IsParams
        {
            get;
        }

        bool IsOptional
        {
            get;
        }
    }
}
