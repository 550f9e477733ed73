namespace ScalperRenderers
{
	/// <summary>The ladder model a renderer draws from (the renderers also call it Ladder and model).</summary>
	abstract partial class ScalperRendererBase
	{
		public Scalper2.ScalperLadder Model { get; private set; }
	}

	/// <summary>The general settings (fonts, bid/ask brushes) a settings renderer draws with.</summary>
	abstract partial class SettingsRendererBase
	{
		public Scalper2.ScalperGeneralSettings Settings { get; private set; }
	}
}
