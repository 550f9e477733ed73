namespace App.Panels
{
    /// <summary>
    /// The drop handler the data panels pass what is dropped on them to, under the names they use: the
    /// factory's access control (Instance, null until the session made it) and its attach.
    /// </summary>
    public partial class AccessControl
    {
        public static AccessControl awpm => Instance;

        public static AccessControl DropHandler => Instance;

        public void aaco(ApplicationPanelBase panel, object[] items) => attach(panel, items);

        public void ProcessDrop(ApplicationPanelBase panel, object[] items) => attach(panel, items);
    }
}
