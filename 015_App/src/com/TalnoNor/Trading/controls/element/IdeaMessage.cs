namespace com.TalnoNor.Trading.controls.element
{
	/// <summary>
	/// A trading idea's ticket on the status bar: its header, text and kind, and the idea behind it
	/// (TooltipDataSource, a TicketDataAccessor). The texts are localization keys, translated when shown.
	/// </summary>
	public class IdeaMessage : AppPaths.IDataTooltiper, global::Charting.ILocalizable
	{
		private readonly string headerKey;
		private readonly string textKey;
		private readonly Resources.TooltipType type;
		private readonly TicketDataAccessor source;
		private string header;
		private string text;

		public IdeaMessage(string headerKey, string textKey, Resources.TooltipType type, TicketDataAccessor source)
		{
			this.headerKey = headerKey;
			this.textKey = textKey;
			this.type = type;
			this.source = source;
			Localize();
		}

		public object TooltipDataSource
		{
			get { return source; }
		}

		public Resources.TooltipType TooltipType
		{
			get { return type; }
		}

		public Resources.TooltipType TooltipDrawType
		{
			get { return type; }
		}

		public string GetHeader()
		{
			return header;
		}

		public string GetText()
		{
			return text;
		}

		public void Localize()
		{
			header = Charting.Localization2.Translate(headerKey ?? string.Empty);
			text = Charting.Localization2.Translate(textKey ?? string.Empty);
		}
	}
}
