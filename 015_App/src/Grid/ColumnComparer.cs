namespace Grid
{
	public class ColumnComparer
	{
		public ColumnComparer()
		{
		}

		public int Compare(GridColumn x, GridColumn y)
		{
		 GridColumn colx=x;
		 GridColumn coly=y;

			// Only the sign of the difference matters.
			int nComp = colx.DisplayIndex - coly.DisplayIndex; 
			if(nComp==0)
			{	
				// Ties fall back to header text, compared by current culture.
				nComp=string.Compare(colx.HeaderText,coly.HeaderText);
			}
				return  nComp;
		}

	}
}
