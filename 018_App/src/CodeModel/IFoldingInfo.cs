namespace CodeModel
{
    /// <summary>
    /// A foldable region of a parsed file (IParseInfo.Foldings).
    /// </summary>
    public interface IFoldingInfo
    {
    }
}
