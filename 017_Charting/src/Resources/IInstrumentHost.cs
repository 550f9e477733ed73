namespace Resources
{
    /// <summary>A control that shows one instrument.</summary>
    public interface IInstrumentHost
    {
    }
}
