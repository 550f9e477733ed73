namespace Scalper
{
	/// <summary>The view the scalper shows now (ScalperControl.CurrentView) and its mode.</summary>
	public class ScalperView
	{
		public ScalperView(ScalperViewMode mode)
		{
			Mode = mode;
		}

		public ScalperViewMode Mode { get; }
	}
}
