/*
 * Extends a menu item with up to three clickable icons at its right edge and an optional leading
 * image at its left, each with its own click event. UpdateIconBounds places the four squares from
 * the owner's width and reruns when the item changes parent or bounds. DrawImage paints them, and
 * OnMouseMove records the pointer, swaps icons between normal and hover images, shows their
 * tooltips and repaints the owner only when an image changed. OnClick tests the stored pointer
 * against the squares in a fixed order and raises the first matching event, otherwise running the
 * normal item click.
 */
using App.Shared;
using AdvancedControls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace App.Runtime
{
    [ComponentName("AdvancedToolStripMenuItem")]
    public class AdvancedToolStripMenuItem : ToolStripMenuItem, IIdentifiedItem, IImageDrawer
    {

        /// <summary>
        /// Tooltips shown while the pointer is over the matching icon; null or empty shows none.
        /// </summary>
        public string RightIconTooltip;
        public string MiddleIconTooltip;
        public string LeftIconTooltip;
        /// <summary>
        /// When set, DrawImage skips the three icons unless the item is selected; the leading image
        /// is unaffected.
        /// </summary>
        public bool HideIconsUnlessSelected;
        /// <summary>
        /// Turns on drawing the base Image in errorImageRect and routing clicks there to
        /// ErrorIconClick.
        /// </summary>
        public bool ShowLeadingImage;

        /// <summary>
        /// Backing delegate for ErrorIconClick, raised by OnClick when the leading image is hit.
        /// </summary>
        private EventHandler OnErrorIconClick;

        private EventHandler OnRightIconClick;
        private EventHandler OnMiddleIconClick;
        private EventHandler OnLeftIconClick;

        /// <summary>
        /// rightImage is the image currently shown and is always either the normal or the hover
        /// image (or null); the middle and left triples follow the same rule.
        /// </summary>
        private Image rightImage;
        private Image rightImageNormal;
        private Image rightImageHover;

        private Image middleImage;
        private Image middleImageNormal;
        private Image middleImageHover;

        private Image leftImage;
        private Image leftImageNormal;
        private Image leftImageHover;

        /// <summary>
        /// Empty until UpdateIconBounds runs with an Owner; an empty rectangle turns off drawing,
        /// hover and clicks for that icon, and clicks on the leading image.
        /// </summary>
        private Rectangle rightImageRect;
        private Rectangle leftImageRect;
        private Rectangle middleImageRect;
        private Rectangle errorImageRect;

        /// <summary>
        /// Last pointer position from OnMouseMove, read by OnClick; OnMouseLeave moves it to
        /// int.MinValue so no rectangle contains it.
        /// </summary>
        private Point MouseLocation;

        /// <summary>
        /// Identifier exposed by Guid; readonly, so only a constructor can set it.
        /// </summary>
        private readonly string guid;
        
        public event System.EventHandler ErrorIconClick
        {
            // Adds without a lock: combines onto a snapshot and installs the result with
            // CompareExchange only if the field still holds the snapshot, retrying otherwise.
            add
            {
                EventHandler fixHandler = this.OnErrorIconClick;
                EventHandler temp;
                do
                {
                    temp = fixHandler;
                    EventHandler combine = (EventHandler)Delegate.Combine(temp, value);
                    fixHandler = Interlocked.CompareExchange(ref this.OnErrorIconClick, combine, temp);
                }
                while (fixHandler != temp);
            }
            // Same loop with Delegate.Remove; a handler not in the list leaves it unchanged.
            remove
            {
                EventHandler fixHandler = this.OnErrorIconClick;
                EventHandler temp;
                do
                {
                    temp = fixHandler;
                    EventHandler remove = (EventHandler)Delegate.Remove(temp, value);
                    fixHandler = Interlocked.CompareExchange(ref this.OnErrorIconClick, remove, temp);
                }
                while (fixHandler != temp);
            }
        }

        public event System.EventHandler RightIconClick
        {
            // RightIconClick, MiddleIconClick and LeftIconClick use the same retry loop on their
            // own backing fields.
            add
            {
                EventHandler fixHandler = this.OnRightIconClick;
                EventHandler temp;
                do
                {
                    temp = fixHandler;
                    EventHandler combine = (EventHandler)Delegate.Combine(temp, value);
                    fixHandler = Interlocked.CompareExchange(ref this.OnRightIconClick, combine, temp);
                }
                while (fixHandler != temp);
            }
            remove
            {
                EventHandler fixHandler = this.OnRightIconClick;
                EventHandler temp;
                do
                {
                    temp = fixHandler;
                    EventHandler remove = (EventHandler)Delegate.Remove(temp, value);
                    fixHandler = Interlocked.CompareExchange(ref this.OnRightIconClick, remove, temp);
                }
                while (fixHandler != temp);
            }
        }

        public event System.EventHandler MiddleIconClick
        {
            add
            {
                EventHandler fixHandler = this.OnMiddleIconClick;
                EventHandler temp;
                do
                {
                    temp = fixHandler;
                    EventHandler combine = (EventHandler)Delegate.Combine(temp, value);
                    fixHandler = Interlocked.CompareExchange(ref this.OnMiddleIconClick, combine, temp);
                }
                while (fixHandler != temp);
            }
            remove
            {
                EventHandler fixHandler = this.OnMiddleIconClick;
                EventHandler temp;
                do
                {
                    temp = fixHandler;
                    EventHandler remove = (EventHandler)Delegate.Remove(temp, value);
                    fixHandler = Interlocked.CompareExchange(ref this.OnMiddleIconClick, remove, temp);
                }
                while (fixHandler != temp);
            }
        }

        public event System.EventHandler LeftIconClick
        {
            add
            {
                EventHandler fixHandler = this.OnLeftIconClick;
                EventHandler temp;
                do
                {
                    temp = fixHandler;
                    EventHandler combine = (EventHandler)Delegate.Combine(temp, value);
                    fixHandler = Interlocked.CompareExchange(ref this.OnLeftIconClick, combine, temp);
                }
                while (fixHandler != temp);
            }
            remove
            {
                EventHandler fixHandler = this.OnLeftIconClick;
                EventHandler temp;
                do
                {
                    temp = fixHandler;
                    EventHandler remove = (EventHandler)Delegate.Remove(temp, value);
                    fixHandler = Interlocked.CompareExchange(ref this.OnLeftIconClick, remove, temp);
                }
                while (fixHandler != temp);
            }
        }

        public string Guid
        {
            get
            {
                return this.guid;
            }
        }

        public AdvancedToolStripMenuItem(string text) : base(text)
        {
            // Every other constructor chains here, so each instance gets a new session guid
            // exactly once.
            guid = SessionIdProvider.CreateSessionGuid();
        }

        public AdvancedToolStripMenuItem(string text, string imageNormalPath, string imageHoverPath) : this(text)
        {
            // Only null skips a load here, while the other constructors also skip empty paths.
            // rightImage starts as the normal image, so without a normal path the right icon is
            // never drawn and never switches to hover.
            if (imageNormalPath != null)
                rightImageNormal = ThemeManager.Instance.ActiveTheme.GetBitmap(imageNormalPath, false);

            if (imageHoverPath != null)
                rightImageHover = ThemeManager.Instance.ActiveTheme.GetBitmap(imageHoverPath, false);

            rightImage = rightImageNormal;
            HideIconsUnlessSelected = false;
        }

        public AdvancedToolStripMenuItem(string text, string rightImageNormalPath, string rightImageHoverPath, string leftImageNormalPath, string leftImageHoverPath) : this(text, rightImageNormalPath, rightImageHoverPath)
        {
            // The fourth and fifth paths fill the middle icon's images; the seven-argument
            // constructor passes its middle paths in these positions.
            if (!string.IsNullOrEmpty(leftImageNormalPath))
                middleImageNormal = ThemeManager.Instance.ActiveTheme.GetBitmap(leftImageNormalPath, false);
            if (!string.IsNullOrEmpty(leftImageHoverPath))
                middleImageHover = ThemeManager.Instance.ActiveTheme.GetBitmap(leftImageHoverPath, false);

            middleImage = middleImageNormal;
        }

        public AdvancedToolStripMenuItem(string text, string rightImageNormalPath, string rightImageHoverPath, string middleImageNormalPath, string middleImageHoverPath, string leftImageNormalPath, string leftImageHoverPath) : this(text, rightImageNormalPath, rightImageHoverPath, middleImageNormalPath, middleImageHoverPath)
        {
            // The last two paths fill the left icon, the one placed furthest from the right edge.
            if (!string.IsNullOrEmpty(leftImageNormalPath))
                leftImageNormal = ThemeManager.Instance.ActiveTheme.GetBitmap(leftImageNormalPath, false);
            if (!string.IsNullOrEmpty(leftImageHoverPath))
                leftImageHover = ThemeManager.Instance.ActiveTheme.GetBitmap(leftImageHoverPath, false);

            leftImage = leftImageNormal;
        }
        
        /// <summary>
        /// Paints only the leading image and the icons into their stored rectangles with the given
        /// Graphics; no text or background.
        /// </summary>
        public void DrawImage(Graphics gr)
        {
            if (ShowLeadingImage && Image != null)
            {
                gr.DrawImage(Image, errorImageRect);
            }

            // Returning here skips only the three icons; the leading image above is already drawn.
            if (HideIconsUnlessSelected && !Selected)
            {
                return;
            }

            // An empty rectangle means UpdateIconBounds has not yet run with an Owner.
            if (rightImage != null && rightImageRect != Rectangle.Empty)
            {
                gr.DrawImage(rightImage, rightImageRect);
            }

            if (middleImage != null && middleImageRect != Rectangle.Empty)
            {
                gr.DrawImage(middleImage, middleImageRect);
            }

            if (leftImage != null && leftImageRect != Rectangle.Empty)
            {
                gr.DrawImage(leftImage, leftImageRect);
            }
        }

        protected override void OnMouseMove(MouseEventArgs mea)
        {
            base.OnMouseMove(mea);
            // Stored for OnClick, which gets no pointer position of its own.
            MouseLocation = mea.Location;
            // Snapshots of the shown images, compared at the end to decide whether the owner needs
            // a repaint.
            Image oldImgNorm = rightImage;
            Image oldImgNorm2 = middleImage;
            Image oldImgNorm3 = leftImage;
            // Each icon shows its hover image while the pointer is inside its square, using the
            // normal image when no hover image was loaded, and shows its tooltip if one is set.
            if (rightImageRect != Rectangle.Empty && rightImage != null)
            {
                if (rightImageRect.Contains(mea.Location))
                {
                    rightImage = rightImageHover ?? rightImageNormal;
                    if (!string.IsNullOrEmpty(RightIconTooltip))
                        ToolTipForm.Instance.ShowTip(Owner, RightIconTooltip, true, false);
                }
                else
                {
                    rightImage = rightImageNormal;
                }
            }
            if (middleImageRect != Rectangle.Empty && middleImage != null)
            {
                if (middleImageRect.Contains(mea.Location))
                {
                    middleImage = middleImageHover ?? middleImageNormal;
                    if (!string.IsNullOrEmpty(MiddleIconTooltip))
                        ToolTipForm.Instance.ShowTip(Owner, MiddleIconTooltip, true, false);
                }
                else
                {
                    middleImage = middleImageNormal;
                }
            }
            if (leftImageRect != Rectangle.Empty && leftImage != null)
            {
                if (leftImageRect.Contains(mea.Location))
                {
                    leftImage = leftImageHover ?? leftImageNormal;
                    if (!string.IsNullOrEmpty(LeftIconTooltip))
                        ToolTipForm.Instance.ShowTip(Owner, LeftIconTooltip, true, false);
                }
                else
                {
                    leftImage = leftImageNormal;
                }
            }
            // When no icon shows a hover image, ShowTip gets the item's own ToolTipText, or an
            // empty string, with false as its third argument.
            if (rightImage == rightImageNormal && middleImage == middleImageNormal && leftImage == leftImageNormal)
            {
                ToolTipForm.Instance.ShowTip(Owner, !string.IsNullOrEmpty(ToolTipText) ? ToolTipText : string.Empty, false, false);
            }
            // Repaints the whole owner only when some icon changed image, not on every move.
            if (rightImage != oldImgNorm || middleImage != oldImgNorm2 || leftImage != oldImgNorm3)
            {
                Owner.Refresh();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Moves the stored pointer far off the item so a later click cannot land on an icon,
            // then restores the normal images.
            MouseLocation = new Point(int.MinValue, int.MinValue);
            resetImages();
        }

        protected override void OnClick(EventArgs e)
        {
            // Checks run right, middle, left, then leading image, and the first hit that has a
            // subscriber raises its event. A hit on an icon with no subscriber falls through to
            // the next test.
            if (rightImage != null && rightImageRect != Rectangle.Empty && rightImageRect.Contains(MouseLocation) && OnRightIconClick != null)
            {
                OnRightIconClick(this, EventArgs.Empty);
            }
            else if (middleImage != null && middleImageRect != Rectangle.Empty && middleImageRect.Contains(MouseLocation) && OnMiddleIconClick != null)
            {
                OnMiddleIconClick(this, EventArgs.Empty);
            }
            else if (leftImage != null && leftImageRect != Rectangle.Empty && leftImageRect.Contains(MouseLocation) && OnLeftIconClick != null)
            {
                OnLeftIconClick(this, EventArgs.Empty);
            }
            else if (ShowLeadingImage && errorImageRect != Rectangle.Empty && errorImageRect.Contains(MouseLocation) && OnErrorIconClick != null)
            {
                OnErrorIconClick(this, EventArgs.Empty);
            }
            else
            {
                // base.OnClick, and with it the item's Click event, runs only when none of the
                // icon events was raised.
                base.OnClick(e);
            }
        }

        protected override void OnParentChanged(ToolStrip oldParent, ToolStrip newParent)
        {
            base.OnParentChanged(oldParent, newParent);
            // A new owner brings a new width and a fresh hover state, so images are reset and
            // rectangles rebuilt.
            resetImages();
            UpdateIconBounds();
        }

        protected override void OnBoundsChanged()
        {
            base.OnBoundsChanged();
            // The rectangles depend on Height and the owner's width, so every bounds change
            // rebuilds them.
            UpdateIconBounds();
        }

        protected override void OnDropDownHide(EventArgs e)
        {
            base.OnDropDownHide(e);
            // Clears any hover image left on when the drop-down closes.
            resetImages();
        }

        public void UpdateIconBounds()
        {
            if (Owner != null)
            {
                // Icons are squares packed leftward from the owner's right padding with a 3-pixel
                // margin and centred vertically. Owner width 200, right padding 2 and item height
                // 22 give x = 179, 163 and 147, all at y = 3.
                rightImageRect = new Rectangle(Owner.Width - imgWidth - Owner.Padding.Right - 3, (Height - imgWidth) / 2, imgWidth, imgWidth);
                middleImageRect = new Rectangle(Owner.Width - 2 * imgWidth - Owner.Padding.Right - 3, (Height - imgWidth) / 2, imgWidth, imgWidth);
                leftImageRect = new Rectangle(Owner.Width - 3 * imgWidth - Owner.Padding.Right - 3, (Height - imgWidth) / 2, imgWidth, imgWidth);
                // The leading image starts 5 pixels left of the owner's left padding.
                errorImageRect = new Rectangle(Owner.Padding.Left - 5, (Height - imgWidth) / 2, imgWidth, imgWidth);
                Owner.Refresh();
            }
        }

        /// <summary>
        /// Side in pixels of all four squares.
        /// </summary>
        private int imgWidth = 16;
        
        /// <summary>
        /// Puts all three icons back on their normal images; it repaints nothing itself.
        /// </summary>
        private void resetImages()
        {
            rightImage = rightImageNormal;
            middleImage = middleImageNormal;
            leftImage = leftImageNormal;
        }
    }
}
