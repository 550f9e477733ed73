namespace Charting
{
    /// <summary>
    /// A chart part whose settings are edited in the property dialog.
    /// </summary>
    public interface IPropertiesOwner
    {

    }
}
