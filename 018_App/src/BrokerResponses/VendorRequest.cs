namespace BrokerResponses
{
	/// <summary>
	/// The client's information message to the vendor (Connections.ConfigMessage) under the name
	/// the inactivity monitor uses; AddMessage sets the information message it carries.
	/// </summary>
	public class VendorRequest : Connections.ConfigMessage
	{
		public void AddMessage(App.Messages.InformationMessage message)
		{
			Config = message;
		}
	}
}
