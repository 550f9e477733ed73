namespace App.Runtime
{
    /// <summary>
    /// Normal is 0 and is therefore the default for uninitialised fields.
    /// </summary>
    public enum ScaleMode
    {
        Normal,
        Scaled
    }
}
