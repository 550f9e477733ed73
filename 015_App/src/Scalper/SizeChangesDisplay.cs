namespace Scalper
{
	/// <summary>
	/// The size-change figures of the ladder (each level's change of size since the last book, which the
	/// DOM renderer draws as its volume delta): the switch the scalper panel's menu shows and toggles.
	/// </summary>
	public class SizeChangesDisplay
	{
		private readonly ScalperRenderer renderer;

		public SizeChangesDisplay(ScalperRenderer renderer)
		{
			this.renderer = renderer;
		}

		public bool Enabled
		{
			get { return renderer != null && renderer.ShowVolumeDelta; }
			set
			{
				if (renderer != null)
					renderer.ShowVolumeDelta = value;
			}
		}
	}
}
