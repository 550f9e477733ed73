namespace Events2
{
    /// <summary>
    /// The parameters the trade manager announces as changed (ParametersChanged).
    /// </summary>
    public class ParametersData
    {
    }
}
