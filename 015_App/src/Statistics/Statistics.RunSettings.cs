/*
 * A mutable holder for two indexes, a step size and a label.
 */
namespace Statistics
{
	internal class RunSettings
	{
		public int FirstIndex;
		public int LastIndex;
		public int StepSize;
		public string Label;
	}
}
