namespace ScalperRenderers
{
	/// <summary>
	/// The base of the scalper ladder's parts that carry settings of their own (the column renderers):
	/// each part gives its settings list (Properties) and takes it back (callBack) itself; this base
	/// only marks them as such.
	/// </summary>
	internal abstract class SettingsElement
	{
	}
}
