namespace CodeModel
{
    /// <summary>
    /// An interface member a member of the code model implements explicitly (IMemberInfo.InterfaceImplementations).
    /// </summary>
    public interface IInterfaceImplementationInfo
    {
    }
}
