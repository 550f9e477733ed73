namespace CodeModel
{
    /// <summary>
    /// What the resolver found an expression to be (IResolverService.ResolveExpression).
    /// </summary>
    public class ResolveResultInfo
    {
    }
}
