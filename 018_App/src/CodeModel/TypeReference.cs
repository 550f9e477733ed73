namespace CodeModel
{
    /// <summary>
    /// A reference to a type of the code model, as a type descriptor's declaring type is given (TypeDescriptorBase.GetDeclaringType).
    /// </summary>
    public class TypeReference
    {
    }
}
