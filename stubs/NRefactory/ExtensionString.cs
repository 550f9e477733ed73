// Stand-in for the syntax tree library's string helper (see TextLocation.cs): the extension the program's
// panels call as text.IsNullOrWhiteSpace() or ExtensionString.IsNullOrWhiteSpace(text) after importing
// ICSharpCode.NRefactory (true for null, empty or white space only, as string.IsNullOrWhiteSpace).
namespace ICSharpCode.NRefactory
{
    public static class ExtensionString
    {
        public static bool IsNullOrWhiteSpace(this string text)
        {
            return string.IsNullOrWhiteSpace(text);
        }
    }
}
