/*
 * Chooses whether the impulse indicator works by volume (0) or by amount (1).
 */
using System.Drawing.Drawing2D;
using System.Reflection;
using com.TalnoNor.Trading.controls.element.Scalper.Renderers;
using com.TalnoNor.Trading.gui.element;

namespace com.TalnoNor.Trading.controls.element.Scalper
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum ImpulseIndicatorType
	{
		ByVolume,
		ByAmount
	}
}
