namespace CodeModel
{
    /// <summary>
    /// An error the parser met in a file (IParseInfo.Errors).
    /// </summary>
    public interface IParseErrorInfo
    {
    }
}
