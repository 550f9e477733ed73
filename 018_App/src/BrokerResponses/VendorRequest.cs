namespace BrokerResponses
{
	/// <summary>
	/// The client's information message to the vendor (Connections.ConfigMessage) under the name
	/// the inactivity monitor uses; Config holds the information message it carries.
	/// </summary>
	public class VendorRequest : Connections.ConfigMessage
	{
	}
}
