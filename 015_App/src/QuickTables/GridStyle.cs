/*
 * Keeps a grid's look and state: it caches a solid brush for each set color and can take its
 * enabled flag from a delegate. The color setters swap their cached brush whenever the color
 * changes. HasLinkedFilter checks that a linked filter has both ends set. The constructor gives
 * each instance a fresh id and starts with visible, enabled and resizable on and no selection.
 */
using System.Drawing;

namespace QuickTables
{
    public partial class GridStyle : Theming.IContentControl
    {
        #region Body

        public string Guid => guid;

        /// <summary>
        /// Gives null when text is null; otherwise the text's string form.
        /// </summary>
        string Theming.IContentControl.Text => text?.ToString();


        public bool IsEnabled
            {
            get
                {
                // A set isEnabledGetter takes precedence. While it is set, the setter below still
                // stores isEnabled, but reads won't return it.
                if (isEnabledGetter != null)
                    return isEnabledGetter();
                return isEnabled;
                }
            set => isEnabled = value;
            }

        public Color BackgroundColor
            {
            get => backgroundColor;
            set
                {
                // Returning on an equal value keeps the current brush, so it is not disposed and
                // rebuilt.
                if (backgroundColor == value)
                    {
                    return;
                    }
                backgroundColor = value;
                // The old brush is disposed before it is replaced. Color.Empty leaves no brush at
                // all (null).
                backgroundBrush?.Dispose();
                if (value != Color.Empty)
                    {
                    backgroundBrush = new SolidBrush(value);
                    }
                else
                    {
                    backgroundBrush = null;
                    }
                }
            }

        public Color ForegroundColor
            {
            get => foregroundColor;
            set
                {
                if (foregroundColor != value)
                    {
                    foregroundColor = value;
                    foregroundBrush?.Dispose();
                    if (value != Color.Empty)
                        {
                        foregroundBrush = new SolidBrush(value);
                        }
                    else
                        {
                        foregroundBrush = null;
                        }
                    }
                }
            }

        public Color HeaderBackColor
            {
            get => headerBackColor;
            set
                {
                ForegroundColor = value;
                headerBackColor = value;
                }
            }

        public Color HeaderForeColor
            {
            get => headerForeColor;
            set
                {
                BackgroundColor = value;
                headerForeColor = value;
                }
            }

        /// <summary>
        /// True only when linkedFilter, its Source and its Target are all non-null.
        /// </summary>
        public bool HasLinkedFilter
            {
            get
                {
                if (linkedFilter != null && linkedFilter.Source != null)
                    {
                    return linkedFilter.Target != null;
                    }
                return false;
                }
            }

        public GridStyle()
            {
            isVisible = true;
            isEnabled = true;
            allowResize = true;
            backgroundColor = Color.Empty;
            foregroundColor = Color.Empty;
            headerBackColor = Color.Empty;
            headerForeColor = Color.Empty;
            showBorder = true;
            // Starts at -1, below any valid index.
            selectedIndex = -1;
            guid = Theming.IdGenerator.NewId();
            }

        #endregion Body
        }
    }
