using System.Drawing;
using Charting;
using ChartTools;
using ChartTools2;

namespace App.Drawing
{
    public class ImageTool : ChartDrawing
    {
        public ImageTool(DrawingTool dcTool) : base(dcTool) { }

        /// <summary>
        /// Проверка, является ли выделенная точка "хитом" данного инструмента (значок при этом находится за пределами поля рисования, хотя и имеет координаты "реальной" цены данного инструмента).
        /// </summary>
        /// <param name="x">Координата x выделенной точки</param>
        /// <param name="y">Координата y выделенной точки</param>
        /// <param name="screenRect">Поле рисования в координатах экрана (не окна)</param>
        /// <returns>True - точка является "хитом" данного инструмента; False - не является</returns>
        public override bool IsSelectCheck(int x, int y, Rectangle screenRect)
        {
            // The hit area is exactly the bitmap, centred on the anchor point, so an image outside
            // the drawing field can still be picked.
            Bitmap bitmap = ((SymbolTool)dc).MarkImage;

            if (bitmap == null)
                return false;

            // Centring halves the size and truncates; a 15 pixel wide image starts 7 pixels left
            // of the anchor.
            var selectRect = new Rectangle(screenPoints[0][0] - (int) (bitmap.Width*0.5),
                screenPoints[0][1] - (int) (bitmap.Height*0.5),
                bitmap.Width, bitmap.Height);

            return selectRect.Contains(x, y);
        }

        /// <summary>
        /// Отрисовка значка на графике.
        /// </summary>
        /// <param name="gr">Объект-отрисовщик</param>
        private void DrawIcon(Graphics gr)
        {
            Bitmap bitmap = ((SymbolTool)dc).MarkImage;

            if (bitmap == null)
                return;

            // Drawing unscaled with the same offset as the hit test keeps the picture and its
            // click area aligned.
            gr.DrawImageUnscaled(bitmap,
                screenPoints[0][0] - (int)(bitmap.Width * 0.5),
                screenPoints[0][1] - (int)(bitmap.Height * 0.5));
        }

        public override void Draw(Graphics gr, ChartWindow ww, DrawParams param)
        {
            base.Draw(gr, ww, param);

            DrawIcon(gr);
        }

        /// <summary>
        /// Empty overrides suppress the selection frame and point handles, leaving only the image
        /// on screen.
        /// </summary>
        protected override void DrawSelection(Graphics gr, ChartWindow ww)
        {
        }

        protected override void DrawSelectedPoint(Graphics gr, ChartWindow ww)
        {
        }
    }
}
