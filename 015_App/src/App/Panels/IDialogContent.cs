namespace App.Panels
{
    /// <summary>A form that is a dialog's content (the script lookup); a marker, no member is asked of it.</summary>
    internal interface IDialogContent
    {
    }
}
