namespace App.Panels
{
    partial class MamManagerPanel
    {
        private OrderEntry2.MamManagerControl managerControl;

        /// <summary>The application context the panel was opened with (the base is given the session's).</summary>
        private global::Charting.AppContext mainApp;
    }
}
