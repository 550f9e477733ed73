/*
 * A comment-tag record (flag, key, text, source region), the element type of IParseInfo's Tasks
 * and Comments lists.
 */
using CodeModel;

namespace CodeModel
{
    public interface ICommentTag
    {
        bool IsComment
        {
            get;
        }

        string Key
        {
            get;
        }

        string Text
        {
            get;
        }

        ICSharpCode.SharpDevelop.Dom.DomRegion Region
        {
            get;
        }

    }
}
