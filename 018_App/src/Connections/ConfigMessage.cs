/*
 * Config message carrying one App.Messages.InformationMessage reference, null until a caller sets
 * Config.
 */
using App.Messages;

namespace Connections
{
	public class ConfigMessage : TerminalMessage
	{
		private InformationMessage config;

		public override MessageType2 Code => MessageType2.Config;

		public InformationMessage Config
		{
			get
			{
				return config;
			}
			set
			{
				config = value;
			}
		}
	}
}
