/*
 * Branding message whose key and TerminalMode are fixed by the constructor through private
 * setters; ProfileId and the Options map stay publicly settable.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading;

namespace Connections
{
	public class BrandingMessage : TerminalMessage
	{
		private string brandingKey;

		private TerminalMode mode;

		/// <summary>
		/// Nullable, so a missing profile id stays distinct from id zero.
		/// </summary>
		private int? profileId;

		/// <summary>
		/// Starts empty, so Options is non-null unless a caller assigns null through the public
		/// setter.
		/// </summary>
		private Dictionary<string, string> options = new Dictionary<string, string>();

		public override MessageType2 Code => MessageType2.Branding;

		public string BrandingKey
		{
			get
			{
				return brandingKey;
			}
			private set
			{
				brandingKey = value;
			}
		}

		public TerminalMode Mode
		{
			get
			{
				return mode;
			}
			private set
			{
				mode = value;
			}
		}

		public int? ProfileId
		{
			get
			{
				return profileId;
			}
			set
			{
				profileId = value;
			}
		}

		public Dictionary<string, string> Options
		{
			get
			{
				return options;
			}
			set
			{
				options = value;
			}
		}

		public BrandingMessage(string brandingKey, TerminalMode terminalMode)
		{
			BrandingKey = brandingKey;
			Mode = terminalMode;
		}
	}
}
