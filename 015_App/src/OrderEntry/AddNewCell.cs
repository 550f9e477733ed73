/*
 * Paints a grid cell in one of two ways: as a named button for a DetailQuoteData entry, or, when
 * there is no entry, as a plus-sign placeholder for adding one. The theme brushes and pens live in
 * static fields. The static constructor fills them once and registers InitializeBrushes as a
 * theme-change listener, so every instance paints with whatever that method last loaded. Paint
 * chooses the look from whether data is present and from the edit-mode flag. AddNewCellGrid makes
 * placeholder cells by passing null.
 */
using System;
using System.Drawing;
using com.TalnoNor.Trading.util;

namespace OrderEntry
{
    /// <summary>
    /// 网格控件单元登记簿单元类，将附加信息和单元描述绑定在一起
    /// </summary>
    public class AddNewCell : MatrixControls.GridCell
    {
        /// <summary>
        /// 构造函数，创建网格控件单元登记簿单元对象
        /// </summary>
        /// <param name="detailQuoteInfo">附加信息</param>
        public AddNewCell(DetailQuoteData detailQuoteInfo)
        {
            // A null detailQuoteInfo turns this cell into the add-new placeholder reported by
            // IsAddNew, and both Paint and ToolTipText branch on it.
            detailInfo = detailQuoteInfo;
        }

        /// <summary>
        /// Fixed at 75 by 31 pixels and exposed through CellSize, which AddNewCellGrid returns as
        /// its default cell size.
        /// </summary>
        private readonly static Size defaultSize = new Size(75,31);

        private readonly DetailQuoteData detailInfo;

        private static Brush normalBrush;
        private static Brush hoverBrush;
        private static Brush pressedBrush;
        private static Pen borderPen;
        private static Pen hoverBorderPen;
        private static Pen plusHoverPen;
        private static Brush plusBackgroundBrush;

        public static Size CellSize
        {
            get
            {
                return defaultSize;
            }
        }

        static AddNewCell()
        {
            InitializeBrushes();
            // The direct call above fills the brushes before first use; this registration hands
            // InitializeBrushes to the theme manager as the theme-changed handler.
            AppContext2.ThemeManager.Current2().AddThemeChangedListener(new AppContext2.ThemeChangedHandler(InitializeBrushes),true);
        }

        public bool IsAddNew
        {
            get { return detailInfo == null; }
        }

        /// <summary>
        /// 重绘方法
        /// </summary>
        /// <param name="g"></param>
        /// <param name="rect"></param>
        /// <param name="mouseHover"></param>
        /// <param name="mousePressed"></param>
        /// <param name="editMode"></param>
        public void Paint(Graphics g, Rectangle rect, bool mouseHover, bool mousePressed, bool editMode)
        {
            // Three cases. With data, the named button is drawn whatever editMode is. With no data
            // and editMode true, the plus placeholder is drawn. With no data outside edit mode,
            // nothing is painted.
            if (detailInfo != null || editMode)
            {
                if (!editMode || detailInfo != null)
                {
                    Brush background = normalBrush;
                    Pen border = borderPen;

                    // A press only shows while the mouse is also hovering; pressed without hover
                    // keeps the normal brush and border.
                    if (mouseHover && mousePressed)
                    {
                        background = pressedBrush;
                        border = hoverBorderPen;
                    }
                    else if (mouseHover)
                    {
                        background = hoverBrush;
                        border = hoverBorderPen;
                    }

                    g.FillRectangle(background, rect);
                    // Width and height shrink by the pen width so the right and bottom edges stay
                    // inside rect; a 75 by 31 rect with a 1-pixel pen is outlined as 74 by 30.
                    g.DrawRectangle(border, rect.X, rect.Y, rect.Width - (int) border.Width, rect.Height - (int) border.Width);

                    // Colons are removed only for display, so a name "A:B" is drawn as "AB", while
                    // ToolTipText returns the full name.
                    var showText = detailInfo.Name.Replace(":", string.Empty);
                    g.DrawString(showText, AppContext2.ThemeManager.Current2().ThemePalette.Font_12px_bold, AppContext2.ThemeManager.Current2().ThemePalette.LabelForeColorBrush, rect, Utils.DefaultStringFormat);
                }
                else
                {
                    g.FillRectangle(plusBackgroundBrush, rect);
                    Pen plusPen = borderPen;
                    if (mouseHover)
                    {
                        plusPen = plusHoverPen;
                    }
                    g.DrawRectangle(plusPen, rect.X, rect.Y, rect.Width - (int)plusPen.Width, rect.Height - (int)plusPen.Width);
                    // Each arm of the plus reaches 5 pixels either side of centre; for a rect at
                    // (0,0) of 75 by 31, the centre is (37,15) and the horizontal stroke runs from
                    // x=32 to x=42.
                    var center_x = rect.X + rect.Width / 2;
                    var center_y = rect.Y + rect.Height / 2;
                    g.DrawLine(plusPen, center_x-5, center_y, center_x+5, center_y);
                    g.DrawLine(plusPen, center_x, center_y - 5, center_x, center_y + 5);
                }
            }
        }

        public void ResetState()
        {
        }

        /// <summary>
        /// 主题改变时重载绘制底色
        /// </summary>
        public static void InitializeBrushes()
        {
            //底色画刷
            normalBrush = AppContext2.ThemeManager.Current2().ThemePalette.Button_BackgroundDefaultBrush;
            hoverBrush = AppContext2.ThemeManager.Current2().ThemePalette.Button_BackgroundHoverBrush;
            pressedBrush = AppContext2.ThemeManager.Current2().ThemePalette.Button_BackgroundClickBrush;

            //边线画笔
            borderPen = AppContext2.ThemeManager.Current2().ThemePalette.Input_Border_ColorPen;
            hoverBorderPen = AppContext2.ThemeManager.Current2().ThemePalette.Input_Border_Hover_ColorPen;

            plusBackgroundBrush = AppContext2.ThemeManager.Current2().ThemePalette.MatrixCellControl_AddNewBackgroundBrush;
            //鼠标悬浮边线画笔
            plusHoverPen = AppContext2.ThemeManager.Current2().ThemePalette.RadioButton_HoverBorderPen;
        }

        /// <summary>
        /// 工具提示文本
        /// </summary>
        /// <returns></returns>
        public string ToolTipText()
        {
            // Placeholders get a localized hint; data cells show the unmodified name, colons
            // included.
            if (this.IsAddNew) return Localization.Localizer.Msg("screen.TimeFrameEdit.AddNew.ToolTip");
            else return detailInfo.Name;
        }

        /// <summary>
        /// 复制对象
        /// </summary>
        /// <returns>GridCell</returns>
        public MatrixControls.GridCell Clone()
        {
            return new AddNewCell(detailInfo.Clone());
        }
    }
}
