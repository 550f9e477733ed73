/*
 * Data contract for a login error reply. When deserializing, code and message must be present,
 * while minutes is optional and stays 0 when absent.
 */
using System.Runtime.Serialization;

namespace com.TalnoNor.Trading.gui.screen
{
	[DataContract()]
	internal class LoginErrorResponce {
		
		int code;
		[DataMember(Name = "code", IsRequired = true)]
		public int Code{ get {return code;} set{ code = value;} }
		
		string message;
		[DataMember(Name = "message", IsRequired = true)]
		public string Message{ get {return message;} set{ message = value;} }
		
		int minutes;
		[DataMember(Name = "minutes", IsRequired = false)]
		public int Minutes{ get {return minutes;} set{ minutes = value;} }

	}
}
