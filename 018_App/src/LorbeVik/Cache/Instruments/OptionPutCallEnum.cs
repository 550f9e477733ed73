namespace LorbeVik.Cache.Instruments
{
    /// <summary>
    /// The side of an option as the instruments keep it in PutCall: 0 a call, 1 a put.
    /// </summary>
    public enum OptionPutCallEnum
    {
        Call = 0,
        Put = 1
    }
}
