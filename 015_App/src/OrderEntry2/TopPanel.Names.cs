using AccountLookup;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Core2;
using Instruments2;
using Positions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;

namespace OrderEntry2
{
	/// <summary>
	/// The top panel's parts under the names the option trader and the depth panel reach them by: the
	/// symbol lookup, the option settings button, the quote grid (its detail-quote design), the current
	/// symbol, and the account to select by login (forced, then chosen as the account list refreshes).
	/// </summary>
	public partial class TopPanel
	{
		/// <summary>The header's symbol lookup as the depth panel hooks it (its focus and close).</summary>
		public AdvancedSymbolLookup LookupPopup => symbolLookup;

		internal AdvancedButton SettingsButton => optionSettingsButton;

		internal DetailQuoteDesign QuotePanel => mQuoteDesign;

		public string AccountLogin
		{
			set
			{
				forcedAccLogin = value;
				RefreshAccounts();
			}
		}

	}
	}
