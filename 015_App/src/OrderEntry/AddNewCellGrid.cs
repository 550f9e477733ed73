/*
 * Lays out AddNewCell cells in a matrix with an 8-pixel gap between them in both directions, sizes
 * each cell from AddNewCell.CellSize, and makes every newly added control a placeholder cell that
 * holds no data.
 */
namespace OrderEntry
{
    /// <summary>
    /// 表格布局对象
    /// </summary>
    public class AddNewCellGrid : MatrixControls.CellMatrix
    {
        /// <summary>
        /// 输入表格控件出数据
        /// </summary>
        /// <param name="storage"></param>
        public AddNewCellGrid(MatrixControls.GridCell[,] storage) : base(storage)
        {
        }

        protected override int HorizontalGap
        {
            get { return 8; }
        }

        protected override int VerticalGap
        {
            get { return 8; }
        }

        protected override System.Drawing.Size DefaultCellSize
        {
            get { return AddNewCell.CellSize; }
        }

        public override MatrixControls.GridCell AddNewControl()
        {
            // Null data makes this a plus-sign placeholder, which AddNewCell.Paint draws only in
            // edit mode.
            return new AddNewCell(null);
        }

        public override void ResetState()
        {
            base.ResetState();
        }
    }
}
