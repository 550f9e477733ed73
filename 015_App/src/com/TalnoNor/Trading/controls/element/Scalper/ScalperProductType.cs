/*
 * GeneralDefaults is -1, so the implicit count gives General 0, Intraday 1 and Delivery 2.
 */
using com.TalnoNor.Trading.gui.element;
using System.Reflection;

namespace com.TalnoNor.Trading.controls.element.Scalper
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	internal enum ScalperProductType
	{
		GeneralDefaults = -1,
		General,
		Intraday,
		Delivery
	}
}
