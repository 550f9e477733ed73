/*
 * Holds four independently settable arrays of line names, indices, labels and dash styles, and
 * finds a name's position in Names by linear search.
 */
using System.Drawing.Drawing2D;

namespace ControlLayout {
	public partial class LineStyleSet {
		private string[] names;
		private int[] indices;
		private string[] labels;
		private DashStyle[] dashStyles;
		public string[] Names {
			get { return names; }
			set { names = value; }
		}

		public int[] Indices {
			get { return indices; }
			set { indices = value; }
		}

		public string[] Labels {
			get { return labels; }
			set { labels = value; }
		}

		public DashStyle[] DashStyles {
			get { return dashStyles; }
			set { dashStyles = value; }
		}


		/// <summary>
		/// get line-index by line name in a unique series
		/// </summary>
		public int FindIndex(string name) {
			// Returns the first match by string equality, or -1 when the name is absent; a null
			// Names array throws.
			for(int i = 0; i <Names.Length;i++) {
				if(Names[i]==name) {
					return i;
				}
			}
			return -1;
		}
	}
}
