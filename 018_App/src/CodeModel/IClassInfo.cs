namespace CodeModel
{
    /// <summary>
    /// A class of the code model: what a type resolves to (ITypeInfo.ResolveClass), the classes of a parsed
    /// file (IParseInfo.Members) and a type parameter's declaring class.
    /// </summary>
    public interface IClassInfo
    {
    }
}
