using System.Windows.Forms;

namespace Scalper
{
	/// <summary>An order button of the ladder: it places its order on the account the ladder trades.</summary>
	public class ScalperOrderButton : Button
	{
		public com.TalnoNor.Trading.cache.Account Account { get; set; }
	}
}
