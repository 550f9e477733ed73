namespace CodeModel
{
    /// <summary>
    /// The expression found at a position of a file (IExpressionFinder), which the resolver resolves.
    /// </summary>
    public class ExpressionResultInfo
    {
    }
}
