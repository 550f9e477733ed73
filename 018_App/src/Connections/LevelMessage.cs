/*
 * Level message holding one nullable int, so an absent level differs from level zero.
 */
namespace Connections
{
	public class LevelMessage : TerminalMessage
	{
		private int? level;

		public override MessageType2 Code => MessageType2.Level;

		public int? Level
		{
			get
			{
				return level;
			}
			set
			{
				level = value;
			}
		}
	}
}
