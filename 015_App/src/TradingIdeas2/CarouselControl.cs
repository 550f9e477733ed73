using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using Core2;

namespace TradingIdeas2
{
	public partial class CarouselControl<T> : UserControl, Resources.IThemeable
	{
		/// <summary>
		/// Fields are filled before InitializeComponent, so layout and paint code that runs once
		/// the control is sized already finds the collections and pens in place.
		/// </summary>
		public CarouselControl()
		{
			visibleItems = new Dictionary<Rectangle, Items.IListItem<T>>();
			items = new List<Items.IListItem<T>>();
			SelectedPen = Pens.White;
			UnselectedPen = Pens.White;
			ShowCounts = true;
			ImageSpacing = 6;

			// Computed here from the size the control has before the designer sizes it;
			// OnClientSizeChanged computes the arrow bounds again once the real size is known.
			UpdateArrowBounds();

			InitializeComponent();
		}

		/// <summary>Gets or sets the pen used for a hovered scroll arrow.</summary>
		public Pen SelectedPen { get; set; }
		/// <summary>Gets or sets the pen used for a scroll arrow that is not hovered.</summary>
		public Pen UnselectedPen { get; set; }
		/// <summary>Returns the number of tabs that have been added to the control.</summary>
		public int ItemCount { get { return items.Count; } }
		/// <summary>Triggered when the selected item has been changed.</summary>
		public event Action<Items.IListItem<T>> SelectionChanged;
		/// <summary>Returns the currently selected item.</summary>
		public Items.IListItem<T> SelectedItem { get; private set; }
		/// <summary>Gets or sets whether the item count is shown next to the item's text.</summary>
		public bool ShowCounts { get; set; }
		/// <summary>Gets or sets whether the selection line is drawn at the bottom of the control instead of the bottom of the item.</summary>
		public bool AlignBottom { get; set; }
		/// <summary>Gets or sets the space between the item's <see cref="Image"/> and its <see cref="Items.IListItem{T}.Text"/> in pixels.</summary>
		public int ImageSpacing { get; set; }
		/// <summary>Gets or sets whether to display icons as a means of selecting items, without showing the text labels and selection lines.</summary>
		public bool HideText { get; set; }

		/// <summary>Adds the given item to the carousel.</summary>
		public void AddItem(Items.IListItem<T> item)
		{
			// Items are keyed by Type, so adding a second item with the same Type only raises the
			// first one's Count and the new instance is dropped.
			var existingItem = FindByType(item.Type);
			if (existingItem != null)
			{
				existingItem.Count++;
				Relayout();
				this.Invalidate();
			}
			else
			{
				// The first item to arrive is selected once it is in the list, which sets
				// SelectedItem; SelectionChanged is not raised, as filling the strip is no pick.
				if (items.Count == 0) item.Selected = true;
				items.Add(item);

				Relayout();
				if (items.Count == 1) SelectedItem = item;
			}
		}

		/// <summary>Inserts the given item into the carousel.</summary>
		public void InsertItem(int index, Items.IListItem<T> item)
		{
			var existingItem = FindByType(item.Type);
			if (existingItem != null)
			{
				existingItem.Count++;
				Relayout();
				this.Invalidate();
			}
			else
			{
				if (items.Count == 0) item.Selected = true;
				// The index only sets where the item goes before Relayout sorts the list, so the
				// order it ends up in comes from the sort.
				items.Insert(index, item);

				Relayout();
			}
		}

		/// <summary>Removes the given item from the carousel.</summary>
		public void RemoveItem(Items.IListItem<T> item)
		{
			// Removal is found by Type but the last copy is removed by reference, so passing a
			// different instance with the same Type leaves the list unchanged.
			var existingItem = FindByType(item.Type);
			if (existingItem != null && existingItem.Count > 1)
			{
				existingItem.Count--;
			}
			else
			{
				items.Remove(item);

				if (items.Count > 0)
				{
					// Any removal that takes an item out moves the selection back to the first
					// item and scrolls back to the start, even when the removed item was not
					// selected.
					SelectItem(items.First());

					scrollOffset = 0;
				}
				else
				{
					SelectedItem = null;
				}
			}

			Relayout();
		}

		/// <summary>Redisplays all items.</summary>
		public void Relayout()
		{
			// While this flag is set DrawItem draws nothing, so a paint during relayout never
			// shows a half-built visibleItems.
			isRelayouting = true;
			// Sorting depends on Items.IListItem<T> comparing itself; scrollOffset counts positions in this
			// sorted list.
			items.Sort();
			// Left margin of 12 leaves room for the left arrow at x 6 to 12; with text shown it
			// grows to 18.
			var curX = 12;
			if (!HideText) curX += 6;
			visibleItems.Clear();
			for (int i = scrollOffset; i < items.Count; i++)
			{
				var item = items[i];
				var width = MeasureItemWidth(item);
				var rect = new Rectangle(curX, 6, width, this.Height - 12);
				curX += width;
				// The item that overflows is cut down to leave 24 px for the right arrow, for
				// example Width 396 and X 300 give 72 px; a cut item narrower than 10 px is not
				// shown at all.
				if (curX + 6 > this.Width)
				{
					rect.Width = this.Width - rect.X - 24;
					if (rect.Width < 10)
					{
						break;
					}
					visibleItems.Add(rect, item);
					break;
				}
				else
				{
					if (!HideText) curX += 12;
					visibleItems.Add(rect, item);
				}
			}
			isRelayouting = false;
			this.Invalidate();
		}

		/// <summary>Finds the given item in the carousel.</summary>
		public Items.IListItem<T> FindByType(T type)
		{
			return items.FirstOrDefault(x => x.Type.Equals(type));
		}

		/// <summary>Finds the given item in the carousel.</summary>
		public Items.IListItem<T> FindByText(string text)
		{
			return items.FirstOrDefault(x => x.Text == text);
		}

		/// <summary>Measures the width of the item.</summary>
		public int MeasureItemWidth(Items.IListItem<T> item)
		{
			// Measuring needs a Graphics for this control's font, so each call creates one and
			// disposes it; Relayout calls this once per item.
			using (var gr = this.CreateGraphics())
			{
				var img = item.GetImage(false);
				float imgWidth = 0;
				if (img != null)
				{
					imgWidth = img.Width + ImageSpacing;
				}
				float txtWidth = 0;
				if (!HideText)
				{
					// The 8 px pad is added to the measured text; the image width comes from the
					// unhovered image.
					txtWidth = gr.MeasureString(GetItemText(item), this.Font).Width + 8;
				}
				var totalWidth = imgWidth + txtWidth;
				return (int)Math.Ceiling(totalWidth);
			}
		}

		/// <summary>Removes all items from the list.</summary>
		public void Clear()
		{
			items.Clear();
			SelectedItem = null;

			Relayout();
		}

		/// <summary>Raises the <see cref="E:MouseClick" /> event.</summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.MouseEventArgs"></see> that contains the event data.</param>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (leftArrowBounds.Contains(e.Location))
			{
				ScrollLeft();
			}
			else if (rightArrowBounds.Contains(e.Location))
			{
				ScrollRight();
			}

			foreach (var kvp in visibleItems)
			{
				// Clicking the item that is already selected raises no SelectionChanged.
				if (kvp.Key.Contains(e.Location) && !kvp.Value.Selected)
				{
					SelectItem(kvp.Value);
					break;
				}
			}
		}

		/// <summary>Raises the <see cref="E:MouseWheel" /> event.</summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.MouseEventArgs" /> that contains the event data.</param>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);

			// Wheel up scrolls right and wheel down scrolls left.
			if (e.Delta > 0)
				ScrollRight();
			else
				ScrollLeft();
		}

		/// <summary>Raises the <see cref="E:MouseMove" /> event.</summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.MouseEventArgs"></see> that contains the event data.</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			var hovered = visibleItems.FirstOrDefault(x => x.Key.Contains(e.Location));
			// A KeyValuePair struct cannot be null, so no match is found by comparing with the
			// default pair.
			hoveredItem = !hovered.Equals(default(KeyValuePair<Rectangle, Items.IListItem<T>>)) ? hovered.Value : null;
			hoveringLeftArrow = leftArrowBounds.Contains(e.Location);
			hoveringRightArrow = rightArrowBounds.Contains(e.Location);

			this.Invalidate();
		}

		/// <summary>Raises the <see cref="E:Paint" /> event.</summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs"></see> that contains the event data.</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			var pmode = e.Graphics.SmoothingMode;
			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

			if (items.Count > 0 && !visibleItems.Values.Contains(items.First()))
			{
				var pen = hoveringLeftArrow ? SelectedPen : UnselectedPen;
				e.Graphics.DrawLine(pen, leftArrowBounds.Left, leftArrowBounds.Bottom - leftArrowBounds.Height / 2, leftArrowBounds.Right, leftArrowBounds.Top);
				e.Graphics.DrawLine(pen, leftArrowBounds.Left, leftArrowBounds.Bottom - leftArrowBounds.Height / 2, leftArrowBounds.Right, leftArrowBounds.Bottom);
			}
			// The && binds before ||, so the right arrow is also drawn whenever the last shown
			// item is cut short, and when the strip is empty.
			if (items.Count > 0 && !visibleItems.Values.Contains(items.Last()) || !IsLastItemFullyVisible())
			{
				var pen = hoveringRightArrow ? SelectedPen : UnselectedPen;
				e.Graphics.DrawLine(pen, rightArrowBounds.Right, rightArrowBounds.Bottom - rightArrowBounds.Height / 2, rightArrowBounds.Left, rightArrowBounds.Top);
				e.Graphics.DrawLine(pen, rightArrowBounds.Right, rightArrowBounds.Bottom - rightArrowBounds.Height / 2, rightArrowBounds.Left, rightArrowBounds.Bottom);
			}

			foreach (var kvp in visibleItems)
			{
				DrawItem(kvp.Value, e.Graphics, kvp.Key, kvp.Value == hoveredItem);
			}

			e.Graphics.SmoothingMode = pmode;
		}

		/// <summary>Raises the <see cref="E:System.Windows.Forms.Control.ClientSizeChanged" /> event.</summary>
		/// <param name="e">An <see cref="T:System.EventArgs"></see> that contains the event data.</param>
		protected override void OnClientSizeChanged(EventArgs e)
		{
			base.OnClientSizeChanged(e);

			UpdateArrowBounds();
			Relayout();
		}

		private void ScrollRight()
		{
			// Scrolling right keeps going while some later item is hidden or the last shown item
			// is cut short.
			if (visibleItems.Count > 0 && (visibleItems.Values.Max(x => items.IndexOf(x)) < items.Count - 1 || !IsLastItemFullyVisible()))
			{
				scrollOffset++;
				Relayout();
			}
		}

		private bool IsLastItemFullyVisible()
		{
			if (visibleItems.Count > 0)
			{
				// Relies on Dictionary enumeration order following insertion order, which holds
				// while entries are only added after Clear.
				var lastRect = visibleItems.Last().Key;
				var lastItem = visibleItems.Last().Value;
				var width = MeasureItemWidth(lastItem);
				return lastRect.Width >= width;
			}
			return false;
		}

		private void ScrollLeft()
		{
			if (visibleItems.Count > 0 && scrollOffset > 0)
			{
				scrollOffset--;
				Relayout();
			}
		}

		private void UpdateArrowBounds()
		{
			leftArrowBounds = new Rectangle(6, (this.Height - 11) / 2, 6, 11);
			// Uses the control's own width, so the arrow stays in client coordinates.
			rightArrowBounds = new Rectangle(this.Width - 6 - 6, (this.Height - 11) / 2, 6, 11);

			this.Invalidate();
		}

		private void DrawItem(Items.IListItem<T> item, Graphics gr, Rectangle rect, bool hovered)
		{
			if (item == null || isRelayouting) return;
			int curX = rect.X;
			var img = item.GetImage(hovered);
			if (img != null)
			{
				// The image is placed from the item's left edge at full item height, then cut at
				// the item's right edge.
				var r = AppContext2.ResizeImageForBox(new Rectangle(curX, rect.Top, img.Width, rect.Height), img.Size);
				r.Width = Math.Min(r.Width, rect.Right - curX);
				gr.DrawImageUnscaledAndClipped(img, r);
				curX += img.Width + ImageSpacing;
			}
			var brush = item.GetBrush(item.Selected, hoveredItem == item);
			if (curX < rect.Right && !string.IsNullOrEmpty(item.Text) && brush != null)
			{
				string text = GetItemText(item);
				var size = gr.MeasureString(text, this.Font);
				var y = rect.Top + (rect.Height - size.Height) / 2f;
				// One line, cut with an ellipsis where the item's rect ends.
				gr.DrawString(text, this.Font, brush, new RectangleF(curX, y, Math.Min(size.Width, rect.Right - curX), size.Height), Infrastructure.RenderResources.NearFormat);
			}

			if (item.Selected && !HideText)
			{ //Draws the item's line at either the bottom of the control or at the bottom of the item's rect
				// With AlignBottom the line uses the control's own height, in client coordinates
				// like the arrow bounds.
				var y = AlignBottom ? this.Height - item.SelectedLineThickness : rect.Bottom - item.SelectedLineThickness;
				gr.FillRectangle(brush, new Rectangle(rect.X, y, rect.Width, item.SelectedLineThickness));
				
			}
		}

		private string GetItemText(Items.IListItem<T> item)
		{
			// Items whose Type is the default value of T never show a count.
			if (!item.Type.Equals(default(T)) && ShowCounts && !HideText)
				return $"{item.Text} ({item.Count})";
			return item.Text;
		}

		/// <summary>Selects the given item in the carousel.</summary>
		public void SelectItem(Items.IListItem<T> item)
		{
			if (item == null)
			{
				SelectedItem = null;
				this.Invalidate();
				return;
			}

			// Every other item is cleared so at most one item stays selected; the event fires even
			// when the item was already selected.
			item.Selected = true;
			items.Where(x => x != item).ToList().ForEach(y => y.Selected = false);

			SelectedItem = item;

			SelectionChanged?.Invoke(item);

			this.Invalidate();
		}

		/// <summary>
		/// Selects the first tab in the carousel.
		/// </summary>
		public void SelectFirst()
		{
			SelectItem(items.FirstOrDefault());
			// scrollOffset is reset after selection and the view is relaid out so the first item
			// is shown.
			scrollOffset = 0;
			Relayout();
		}

		/// <summary>Called by the ThemeManager to reflect a theme change.</summary>
		public void ThemeChanged()
		{
			foreach (var item in items.OfType<Resources.IThemeable>())
			{
				item.ThemeChanged();
			}
		}

		/// <summary>Releases unmanaged and - optionally - managed resources.</summary>
		/// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Name = "CarouselControl";
			this.Size = new Size(396, 36);
			this.DoubleBuffered = true;
			this.ResumeLayout(false);
		}

		private int GetItemIndex(Items.IListItem<T> x) => items.IndexOf(x);
	}
}
