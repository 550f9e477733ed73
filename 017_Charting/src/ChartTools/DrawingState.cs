namespace ChartTools
{
    /// <summary>
    /// Whether a drawing is being placed, or may be moved (UnlockedLocation) or not (LockedLocation).
    /// The numbers are stored in the drawing's settings (IsLockLocation).
    /// </summary>
    public enum DrawingState
    {
        UnlockedLocation = 0,
        LockedLocation = 1,
        Creating = 2,
        Normal = UnlockedLocation,
        DEFAULT = UnlockedLocation,
        Locked = LockedLocation,
        LOCKED = LockedLocation,
    }
}
