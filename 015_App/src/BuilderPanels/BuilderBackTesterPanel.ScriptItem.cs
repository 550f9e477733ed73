namespace BuilderPanels
{
    internal partial class BuilderBackTesterPanel
    {
        /// <summary>The back-test settings the panel shows (SetTestItem's item).</summary>
        internal Builder.BackTestSettings ScriptItem
        {
            get { return testItem; }
            set { testItem = value; }
        }
    }
}
