namespace dm
{
	/// <summary>
	/// The running terminal as the controls reach it: its active theme, its texts, and whether a
	/// panel is being built (the controls hold back their layout meanwhile).
	/// </summary>
	public class Terminal
	{
		private static readonly Terminal instance = new Terminal();

		private Terminal()
		{
		}

		public static Terminal Instance
		{
			get
			{
				return Terminal.instance;
			}
		}

		public com.TalnoNor.Trading.Theme AppTheme
		{
			get
			{
				return App.Runtime.ThemeManager.Instance.ActiveTheme;
			}
		}

		/// <summary>
		/// Set while a panel is being created.
		/// </summary>
		public bool IsCreatingPanel { get; set; }
	}
}
