/*
 * Holds a grid row together with a name and an UpdateColor flag, all set once in the constructor.
 */
using System.Windows.Forms;


namespace Statistics
{
	internal class GridRowInfo
	{
		internal readonly DataGridViewRow Row;

		internal readonly string Name;

		internal readonly bool UpdateColor;

		internal GridRowInfo(DataGridViewRow row, string name, bool updateColor)
		{
			Row = row;
			Name = name;
			UpdateColor = updateColor;
		}
	}
}
