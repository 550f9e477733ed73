namespace CodeModel
{
    /// <summary>
    /// An entity of the code model (a class or a member): the base the member kinds (IMemberInfo, IEventInfo,
    /// IParameterizedInfo ...) extend. The model's users read its entities through those interfaces.
    /// </summary>
    public interface IEntityInfo
    {
    }
}
