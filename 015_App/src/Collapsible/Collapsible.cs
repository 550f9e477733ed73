/*
 * An element that switches between a collapsed height and an expanded height and raises an event
 * that passes itself. An internal coordinator interface takes such an element to adjust heights
 * and invalidate the parent.
 */
using System;

namespace Collapsible
{
	public interface ICollapsible
	{
		bool Collapsed { get; set; }
		int CollapsedHeight { get; }
		int ExpandedHeight { get; }
		bool CanRemoveExpanded { get; }
		bool CanRemoveCollapsed { get; set; }
		void UpdateControls();
		event Action<ICollapsible> CollapsedStateChanged;
	}

	internal interface IHeightCoordinator
	{
		void UpdateHeigh(ICollapsible inside, bool collapse);
		void InvalidateParent();
	}
}
