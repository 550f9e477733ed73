namespace ScalperRenderers
{
	/// <summary>The ladder model a renderer draws from (the renderers also call it Ladder and model).</summary>
	abstract partial class ScalperRendererBase
	{
		public Scalper2.ScalperLadder Model { get; private set; }
		protected Scalper2.ScalperLadder Ladder => Model;
		protected Scalper2.ScalperLadder model => Model;
	}

	/// <summary>The general settings (fonts, bid/ask brushes) a settings renderer draws with.</summary>
	abstract partial class SettingsRendererBase
	{
		public Scalper2.ScalperGeneralSettings Settings { get; private set; }
		protected Scalper2.ScalperGeneralSettings settings => Settings;
	}
}
