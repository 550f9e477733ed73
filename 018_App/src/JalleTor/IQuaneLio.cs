/*
 * An indicator contract: a caller sets a value on one of eight line kinds and asks the indicator
 * to refresh.
 */
namespace JalleTor
{
	using System.Reflection;

	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	public interface IQuaneLioIndicator
	{
		void UpdateLine(QuaneLioLineType lineType, double value);
		void Refresh();
	}

	[Obfuscation(ApplyToMembers=true, Exclude=true)]
	public enum QuaneLioLineType
	{
		MaxPrev,
		MinPrev,
		PTAXFutPrev,
		PTAXFutCurrent,
		P1,
		P2,
		P3,
		P4
	}
}
