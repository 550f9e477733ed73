/*
 * Orders table columns by display index, falling back to header text when two columns share an
 * index.
 */
namespace Grid
{
	public class ColumnComparer
	{
		public ColumnComparer()
		{
		}

		public int Compare(QuickTableControls.QuickTableColumn x, QuickTableControls.QuickTableColumn y)
		{
		 QuickTableControls.QuickTableColumn colx=x;
		 QuickTableControls.QuickTableColumn coly=y;

			// The difference's sign decides the order: indexes 2 and 5 give -3, so x sorts first.
			int nComp = colx.DisplayIndex - coly.DisplayIndex; 
			if(nComp==0)
			{	
				nComp=string.Compare(colx.HeaderText,coly.HeaderText);
			}
				return  nComp;
		}

	}
}
