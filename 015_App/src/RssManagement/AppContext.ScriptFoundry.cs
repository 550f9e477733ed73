namespace RssManagement
{
	public partial class AppContext
	{
		/// <summary>
		/// The script builder (null while the terminal has none): the charts offer their script trading only while
		/// it exists and the user may use it.
		/// </summary>
		public static Builder.BuilderManager ScriptFoundry
		{
			get { return Builder.BuilderManager.Instance; }
		}
	}
}
