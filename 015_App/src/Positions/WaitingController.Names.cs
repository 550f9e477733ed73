namespace Positions
{
    /// <summary>
    /// The loading layer under the names the other history panels give it: the filled orders panel
    /// (StartLoading/StopLoading/ApplyTheme), the event log (ShowLoading/HideLoading/UpdateTheme) and the order
    /// book (Activate when a load starts, RestartParentNotification when it ends or is aborted).
    /// </summary>
    public partial class WaitingController
    {
        public void StartLoading() { Start(); }

        public void StopLoading() { Stop(); }

        public void ApplyTheme() { ThemeChanged(); }

        public void ShowLoading() { Start(); }

        public void HideLoading() { Stop(); }

        public void UpdateTheme() { ThemeChanged(); }

        public void Activate() { Start(); }

        public void RestartParentNotification() { Stop(); }
    }
}
