namespace CodeModel
{
    /// <summary>
    /// A type as written in the source, behind a resolved type of the code model (ITypeInfo.GetTypeReference).
    /// </summary>
    public interface ITypeReferenceInfo
    {
    }
}
