namespace Visuals
{
    /// <summary>
    /// Mode0 is the default, 0.
    /// </summary>
    public enum VisualModeA:int
    {
        Mode0=0,
        Mode1=1,
        Mode2=2,
        Mode3=3,
        // Cast kinds: x as T (no error on failure) = Mode2, (T)x = Mode3.
        SafeIgnoreError=Mode2,
        Cast=Mode3
    }
}
