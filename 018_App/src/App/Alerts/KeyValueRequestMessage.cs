/*
 * Request message with a session id, a user name, an integer mode and a string-to-string parameter
 * map.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.message;


namespace App.Alerts
{
	public class KeyValueRequestMessage : Message
	{		
		public KeyValueRequestMessage()
		{
			this.Code = 123;
		}

		private string sessionId;
		private string userName;
		private int mode;
		/// <summary>
		/// The map starts empty, but the setter accepts any dictionary, including null, and keeps
		/// the caller's instance.
		/// </summary>
		private Dictionary<string, string> parameters = new Dictionary<string, string>();

		public string SessionId
		{
			get => this.sessionId;
			set => this.sessionId = value;
		}

		public string UserName
		{
			get => this.userName;
			set => this.userName = value;
		}

		public int Mode
		{
			get => this.mode;
			set => this.mode = value;
		}

		public Dictionary<string, string> Parameters
		{
			get => this.parameters;
			set => this.parameters = value;
		}
	}
}
