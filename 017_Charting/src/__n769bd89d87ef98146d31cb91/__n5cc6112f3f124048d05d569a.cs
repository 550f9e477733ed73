namespace __n769bd89d87ef98146d31cb91
{
    /// <summary>How far the user may work on a chart: ReadOnly while a back test streams its bars onto it.</summary>
    public enum __n5cc6112f3f124048d05d569a
    {
        ReadOnly = 1
    }
}
