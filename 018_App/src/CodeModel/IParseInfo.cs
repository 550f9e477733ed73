/*
 * Describes one parsed file: its name, dirty flag and free Tag object, the root scope and usings,
 * attributes, classes, task and comment tags, foldings and parse errors. GetItemsAt and GetItemAt
 * look up classes by caret line and column.
 */
using System.Collections.Generic;
using ICSharpCode.SharpDevelop.Dom;
using IRootScope = CodeModel.IUsingScope;

namespace CodeModel
{
    public interface IParseInfo
    {
        List<IClassInfo> GetItemsAt(int caretLine, int caretColumn);

        IClassInfo GetItemAt(int caretLine, int caretColumn);

        string FileName
        {
            get;
            set;
        }

        bool IsDirty
        {
            get;
            set;
        }

        object Tag
        {
            get;
            set;
        }

        /// <summary>
        /// IRootScope is an alias of IUsingScope, so the root scope has the same members as each
        /// Usings entry.
        /// </summary>
        IRootScope Root
        {
            get;
        }

        List<IUsingScope> Usings
        {
            get;
        }

        List<IAttributeInfo> Attributes
        {
            get;
        }

        List<IClassInfo> Members
        {
            get;
        }

        List<ICommentTag> Tasks
        {
            get;
        }

        List<ICommentTag> Comments
        {
            get;
        }

        List<IFoldingInfo> Foldings
        {
            get;
        }

        List<IParseErrorInfo> Errors
        {
            get;
        }
    }
}
