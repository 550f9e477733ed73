namespace App.Panels
{
    /// <summary>A dialog the user may move (the script lookup); a marker, no member is asked of it.</summary>
    internal interface IMovableNows
    {
    }
}
