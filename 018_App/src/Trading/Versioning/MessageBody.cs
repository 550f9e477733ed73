/*
 * Serializable message with a read-only version, code, header and critical flag, and a settable
 * number and date.
 */
namespace Trading.Versioning
{
	public interface MessageBody : ISerializable
	{
		string Version
		{
			get;
		}

		string Code
		{
			get;
		}

		string Header
		{
			get;
		}

		int Number
		{
			set;
			get;
		}

		System.DateTime Date
		{
			set;
			get;
		}

		bool IsCritical
		{
			get;
		}
	}
}
