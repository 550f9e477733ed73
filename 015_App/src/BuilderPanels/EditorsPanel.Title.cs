namespace BuilderPanels
{
    partial class EditorsPanel
    {
        /// <summary>
        /// The editor's title: the name of its source file (the find results list each match under it).
        /// </summary>
        internal string Title
        {
            get { return System.IO.Path.GetFileName(FilePath); }
        }
    }
}
