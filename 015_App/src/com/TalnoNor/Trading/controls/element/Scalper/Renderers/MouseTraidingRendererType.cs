using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.gui.element;
using LorbeVik.Cache.Instruments.Products;
using com.TalnoNor.Trading.controls.element.Browsers;
using Collapsible;
using App.Binding;
using Items;
using Optimization;
using System.Net.NetworkInformation;
using AccountPerformance;
using System.ServiceModel;

namespace com.TalnoNor.Trading.controls.element.Scalper.Renderers
{
	/// <summary>
	/// Internal. Buy is zero, so an unset value means Buy, never Sell.
	/// </summary>
	[Obfuscation(Exclude = true)]
	enum MouseTraidingRendererType
	{
		Buy,
		Sell,

		/// <summary>The mouse trading tools' name of the Buy column (blue group colours, TP tab above the line).</summary>
		Classic = Buy
	}
}
