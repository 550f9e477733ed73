/*
 * Declares a generator that renders code-model items (classes, fields, properties, events,
 * methods, parameters, types, modifiers) as strings and carries a ResolveOptions flag set. Classes
 * and methods have both Convert and ConvertEnd, so their text comes as an opening and a closing
 * part.
 */
using System;
using System.CodeDom;
using ICSharpCode.SharpDevelop.Dom;
using ICSharpCode.TextEditor.Document;

namespace CodeModel
{
    [Flags]
    public enum ResolveOptions
    {
        None = 0,
        Option1 = 1,
        Option16 = 0x010,
        Option2 = 2,
        Option4 = 4,
        Option8 = 8,
        Option32 = 0x020,
        Option128 = 0x080,
        Option256 = 0x100,
        Option512 = 0x200,
        /// <summary>
        /// None adds no bits, so this is 1|2|4|512 = 519 (0x207).
        /// </summary>
        Combined519 = Option4 | None | Option1 | Option2 | Option512,
        /// <summary>
        /// 0x21f is 512 + 31, the same bits as Option1|Option2|Option4|Option8|Option16|Option512 =
        /// 543.
        /// </summary>
        Combined543 = 0x21f,
    }

    public interface ICodeGenerator
    {
        string WrapAttribute(string attribute);
        string ConvertDotNetName(string dotNetTypeName);
        string WrapComment(string comment);

        // type
        string Convert(IClassInfo c);
        string ConvertEnd(IClassInfo c);

        // field
        string Convert(IVariableInfo field);

        // property and indexer
        string Convert(IPropertyInfo property);

        // event
        string Convert(IEventInfo e);

        // method and constructor
        string Convert(IMethodInfo m);
        string ConvertEnd(IMethodInfo m);

        // param
        string Convert(IParameterInfo param);

        // return type
        string Convert(ITypeInfo returnType);

        // modifiers
        string Convert(MemberModifiers modifier);

        ResolveOptions Options
        {
            get;
            set;
        }
    }
}
