using System.Windows.Forms;

namespace Scalper
{
	/// <summary>A column of the ladder's side order grid: whether it may be edited and where its text sits.</summary>
	public class LadderColumn
	{
		public bool ReadOnly { get; set; }

		public DataGridViewContentAlignment Alignment { get; set; }
	}
}
