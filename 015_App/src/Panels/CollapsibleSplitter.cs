using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using AppSettings;
using Localization;

namespace Panels
{
    /// <summary>
    /// Класс расширенного сплиттера с кнопкой
    /// </summary>
    [ControlName("AdvancedSplitterWithButton")]
    public class CollapsibleSplitter : AppSettings.Splitter, IPropertyStore, IThemeable
    {
        /// <summary>
        /// Folding state behind the splitter button. The setter does the folding itself: it hides
        /// or shows the dependent control, moves the splitter and flips the dock value that picks
        /// which arrow images are drawn.
        /// </summary>
        private bool collapsed
        { get
            {
                return _collapsed;
            }
                set
            {
                _collapsed = value;
                // Expanding shows the control before restoring the position, so the saved distance
                // is applied while the pane is visible again.
                if (_collapsed == false)
                {
                    _dependedentControl.Visible = true;
                    // Zero means nothing was saved yet, for example when the pane starts expanded,
                    // so the current position is kept instead of forcing the splitter to zero
                    // width.
                    if (_savedSplitterDistance != 0)
                    {
                        SplitPosition = _savedSplitterDistance;
                    }
                    // Right or Bottom here only selects the "fold" arrow images in DrawImages; the
                    // control's real Dock property is not changed.
                    _dock = IsVertical() ? DockStyle.Right : DockStyle.Bottom;
                    Invalidate();
                }
                else
                {
                    _dock = IsVertical() ? DockStyle.Left : DockStyle.Top;
                    // The position must be saved before SplitPosition is set to 0, otherwise the
                    // distance restored on the next expand would be 0.
                    _savedSplitterDistance = SplitPosition;
                    _dependedentControl.Visible = false;
                    SplitPosition = 0;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Курсор сплиттера: стрелка, если сплиттер свернут или курсор над кнопкой
        /// </summary>
        public override Cursor Cursor
        {
            // Over the button or while folded the splitter cannot be dragged, so the resize cursor
            // would mislead.
            get
            {
                if (collapsed || _buttonOverImgV)
                {
                    return Cursors.Arrow;
                }
                return base.Cursor;
            }
            set
            {
                base.Cursor = value;
            }
        }

        /// <summary>
        /// конструктор расширенного сплиттера
        /// </summary>
        /// <param name="dependedentControl">сворачиваемый контрол</param>
        public CollapsibleSplitter(Control dependedentControl)
        {
            // Запоминаем связанный контрол
            _dependedentControl = dependedentControl;
            // Определяем ширину или высоту сплиттера 
            if (IsVertical())
            {
                // Если положение сплиттера вертикальное, то устанавливаем ширину сплиттера 8
                this.Width = 8;
            }
            else
            {
                // Иначе устанавливаем высоту сплиттера 8
                this.Height = 8;
            }
        }

        /// <summary>
        /// Рисуем иконки
        /// </summary>
        /// <param name="gr">истанция графического контекста</param>
        /// <param name="rect">размер</param>
        protected override void DrawImages(Graphics gr, Rectangle rect)
        {
            Rectangle rbtn;
            // Vertical and horizontal layouts use different image sets and place the dots above
            // and below the button or to its left and right. The button rectangle is recomputed on
            // every paint so the mouse hit tests follow resizes.
            if (IsVertical())
            {
                // Определяем размеры и расположение изображение кнопки
                _btnImgRect = new Rectangle(0, rect.Y + rect.Height / 2 - AppSettings.Splitter.VerticalGrip.Height / 2, _buttonImageV.Width, _buttonImageV.Height);
                // Проверяем расположение до вызова кнопки и рисуем соответствующее изображение
                if (_dock == DockStyle.Left)
                {
                    // Left is set while folded, so the left-pointing image is shown. Right, after
                    // an expand, shows the other arrow.
                    gr.DrawImageUnscaled(_buttonOverImgV ? _buttonImageOverV : _buttonImageV, _btnImgRect);
                }
                else
                {
                    gr.DrawImageUnscaled(_buttonOverImgV ? _buttonImageOverR : _buttonImageR, _btnImgRect);
                }

                // Рисуем 3 точки над кнопкой разворачивания
                rbtn = new Rectangle(_btnImgRect.X + 2, _btnImgRect.Y - _dotsV.Height - 2, _dotsV.Width, _dotsV.Height);
                gr.DrawImage(_dotsV, rbtn);
                // Рисуем 3 точки под кнопкой разворачивания
                rbtn = new Rectangle(_btnImgRect.X + 2, _btnImgRect.Y + _btnImgRect.Height + 2, _dotsV.Width, _dotsV.Height);
                gr.DrawImage(_dotsV, rbtn);
            }
            else
            {
                // Only the horizontal branch guards against images that were not loaded. Images
                // stay null until ThemeChanged has run at least once.
                if (_buttonImageB == null)
                {
                    return;
                }
                // Определяем размеры и расположение изображение кнопки
                _btnImgRect = new Rectangle(rect.X + rect.Width / 2 - AppSettings.Splitter.HorizontalGrip.Width / 2, 0, _buttonImageB.Width, _buttonImageB.Height);
                // Проверяем расположение до вызова кнопки и рисуем соответствующее изображение
                if (_dock == DockStyle.Top)
                {
                    // Top is set while folded, and Bottom after an expand.
                    gr.DrawImageUnscaled(_buttonOverImgV ? _buttonImageOverG : _buttonImageB, _btnImgRect);
                }
                else
                {
                    gr.DrawImageUnscaled(_buttonOverImgV ? _buttonImageOverH : _buttonImageH, _btnImgRect);
                }
                // Рисуем 3 точки слева от кнопки разворачивания
                rbtn = new Rectangle(_btnImgRect.X - _dotsH.Width - 2, _btnImgRect.Y + 2, _dotsH.Width, _dotsH.Height);
                gr.DrawImage(_dotsH, rbtn);
                // Рисуем 3 точки справа от кнопки разворачивания
                rbtn = new Rectangle(_btnImgRect.X + _btnImgRect.Width + 2, _btnImgRect.Y + 2, _dotsH.Width, _dotsH.Height);
                gr.DrawImage(_dotsH, rbtn);
            }
        }

        /// <summary>
        /// Событие нажатия мыши
        /// </summary>
        /// <param name="e">аргументы события</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Проверяем попадает ли курсор в видимую часть значка
            if (_btnImgRect.Contains(e.Location))
            {
                // A click on the button toggles folding and is not passed to the base splitter, so
                // it never starts a drag.
                collapsed = !collapsed;
            }
            else if (!collapsed)
            {
                // Если нет, то передаем в базовый класс для обработки события
                base.OnMouseDown(e);
            }
        }

        /// <summary>
        /// Событие входа мыши в чувствительную зону элемента
        /// </summary>
        /// <param name="e">аргументы события</param>
        protected override void OnMouseEnter(EventArgs e)
        {
            // While folded, the base enter and move handling is skipped, so the folded splitter
            // shows no drag feedback.
            if (!collapsed)
            {
                base.OnMouseEnter(e);
            }
        }

        /// <summary>
        /// Событие движения мыши
        /// </summary>
        /// <param name="e">аргументы события</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Проверяем попадает ли курсор в видимую часть значка
            if (_btnImgRect.Contains(e.Location))
            {
                // The hover flag drives both the hover image and the arrow cursor. The redraw
                // below runs on every move so the hover image appears and disappears immediately.
                _buttonOverImgV = true;
            }
            else
            {
                _buttonOverImgV = false;
            }
            Invalidate();
            if (!collapsed)
            {
                base.OnMouseMove(e);
            }
        }

        /// <summary>
        /// Возвращает список значений свойств
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                // All three values are stored under keys prefixed with the control Name. Two
                // controls with the same Name would overwrite each other's entries.
                return new ArrayList{new DynProperty(Name + ".savedSplitterDistance",
                            _savedSplitterDistance, DynPropertyType.STRING, "property.hidden"),
                    new DynProperty(Name + ".splitPosition", SplitPosition,DynPropertyType.STRING,"property.hidden"),
                    new DynProperty(Name + ".collpasedState",collapsed,DynPropertyType.BOOLEAN,"property.hidden")};
            }
        }

        /// <summary>
        /// Устанавливает значения из полученного списка
        /// </summary>
        /// <param name="properties">список свойств</param>
        public void callBack(ArrayList properties)
        {
            // Записываем в localVariable DynProperty со строкой .savedSplitterDistance
            DynProperty savedSplitterDistance = DynProperty.FindProperty(properties, Name + ".savedSplitterDistance");
            // Проверяем не ноль ли DynProperty
            if (savedSplitterDistance != null)
            {
                // Записываем в переменную savedSplitterDistance значение DynProperty 
                _savedSplitterDistance = (int)savedSplitterDistance.Value;
            }

            // Записываем в localVariable DynProperty со строкой .splitPosition
            DynProperty splitPosition = DynProperty.FindProperty(properties, Name + ".splitPosition");

            // Проверяем не ноль ли DynProperty
            if (splitPosition != null)
            {
                // Присваиваем SplitPosition значение свойства DynProperty
                SplitPosition = (int)splitPosition.Value; ;
            }

            // Записываем в localVariable DynProperty со строкой .collpasedState
            DynProperty isCollapsed = DynProperty.FindProperty(properties, Name + ".collpasedState");

            // Проверяем не ноль ли DynProperty
            if (isCollapsed != null)
            {
                // Присваиваем true или false
                int restoredDistance = _savedSplitterDistance;
                collapsed = (bool)isCollapsed.Value;
                _savedSplitterDistance = restoredDistance;
                if (!collapsed && splitPosition != null)
                {
                    SplitPosition = (int)splitPosition.Value;
                }
            }
        }
        
        /// <summary>
        /// Вызывается при изменении темы
        /// </summary>
        public void ThemeChanged()
        {
            // Every image is fetched again from the current theme palette. This must run before
            // the first paint, or the vertical branch of DrawImages has no images to draw.
            _buttonImageH = ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.SplitterWithButton.gorizont_down_default.png", false);
            _buttonImageOverH = ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.SplitterWithButton.gorizont_down_hover.png", false);
            _buttonImageB = ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.SplitterWithButton.gorizont_up_default.png", false);
            _buttonImageOverG = ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.SplitterWithButton.gorizont_up_hover.png", false);
            _buttonImageV = ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.SplitterWithButton.vertical_left_default.png", false);
            _buttonImageOverV = ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.SplitterWithButton.vertical_left_hover.png", false);
            _buttonImageR = ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.SplitterWithButton.vertical_right_default.png", false);
            _buttonImageOverR = ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.SplitterWithButton.vertical_right_hover.png", false);
            _dotsV = ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.SplitterWithButton.vertical_points_default.png", false);
            _dotsH = ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.SplitterWithButton.gorizont_default_points.png", false);
        }

        /// <summary>
        /// Освобождает ресурсы контейнера компонентов
        /// </summary>
        /// <param name="disposing">признак освобождения управляемых ресурсов</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private Image _buttonImageH;
        private Image _buttonImageOverH;
        private Image _buttonImageB;
        private Image _buttonImageOverG;
        private Image _buttonImageV;
        private Image _buttonImageOverV;
        private Image _buttonImageR;
        private Image _buttonImageOverR;
        private Image _dotsV;
        private Image _dotsH;
        private Rectangle _btnImgRect;
        private DockStyle _dock;
        private Control _dependedentControl;
        private bool _buttonOverImgV;
        private int _savedSplitterDistance;
        private bool _collapsed = false;
        private IContainer components = null;

        /// <summary>
        /// Creates the components container that Dispose releases. If it is never called,
        /// components stays null and Dispose skips it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
