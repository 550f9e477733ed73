using System;
using System.Drawing;

namespace App.Runtime
{
    /// <summary>Кнопка дополнительной панели меню для отображения состояния тоглинга</summary>
    public class ToggleButton
    {
        /// <summary>Действие для переключения состояния</summary>
        public Action<object> OnToggled;

        /// <summary>Картинка кнопки, состояние стрелки закрыто</summary>
        public Image normalImage;

        /// <summary>Картинка кнопки при наведении мыши, состояние стрелки закрыто</summary>
        public Image pressedImage;

        /// <summary>Картинка кнопки, при состоянии стрелки открыто</summary>
        public Image hoverImage;

        /// <summary>Картинка кнопки при наведении мыши, при состоянии стрелки открыто</summary>
        public Image hoverPressedImage;

        /// <summary>Позиция картинки</summary>
        public Rectangle bounds;

        /// <summary>Идентификтор для сохранения настроек</summary>
        public string label;

        /// <summary>Текущее состояние тоглинга</summary>
        public bool isHovered;

        /// <summary>Состояние кнопки</summary>
        private CursorStyle state;

        /// <summary>Текущая используемая картинка</summary>
        private Image currentImage;

        /// <summary>Отрисовка состояния</summary>
        /// <param name="gr"></param>
        public void Draw(Graphics gr)
        {
            // The hovered variants are used only when hoverImage exists; hoverPressedImage may
            // still be null, and then nothing is drawn.
            if (isHovered && hoverImage != null)
            {
                if (state == CursorStyle.MouseOver)
                {
                    currentImage = hoverPressedImage;
                }
                else
                {
                    currentImage = hoverImage;
                }
            }
            else if (state == CursorStyle.MouseOver)
            {
                currentImage = pressedImage;
            }
            else
            {
                currentImage = normalImage;
            }

            // A null image for the chosen state leaves the area undrawn.
            if (currentImage != null)
            {
                gr.DrawImage(currentImage, bounds);
            }
        }

        /// <summary>Мышь находится над кнопкой</summary>
        public bool TrySetChecked()
        {
            // Returns true only when the state changed, so callers repaint only on a change.
            if (state != CursorStyle.MouseOver)
            {
                state = CursorStyle.MouseOver;
                return true;
            }
            return false;
        }

        /// <summary>Обычное состояние кнопки</summary>
        public bool TrySetUnchecked()
        {
            if (state != CursorStyle.Normal)
            {
                state = CursorStyle.Normal;
                return true;
            }

            return false;
        }

        /// <summary>Идентификатор состояния кнопки</summary>
        public string GetStateName()
        {
            // The enum name, used as the stored state identifier.
            return state.ToString();
        }

        /// <summary>
        /// Flips isHovered and then reports to OnToggled with the caller's object.
        /// </summary>
        public void ToggleHover(object obj)
        {
            isHovered = !isHovered;
            if (OnToggled != null)
                OnToggled(obj);
        }
    }
}
