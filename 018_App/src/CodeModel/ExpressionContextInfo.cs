namespace CodeModel
{
    /// <summary>
    /// Where an expression stands (the kind of completion wanted there), given to IResolverService.GetCompletionItems.
    /// </summary>
    public class ExpressionContextInfo
    {
    }
}
