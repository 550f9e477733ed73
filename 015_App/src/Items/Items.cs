/*
 * Defines sortable, comparable list items, each keyed by a value of type T, that supply an image
 * and a brush chosen by hover and selection flags.
 */
using System;
using System.Drawing;

namespace Items
{
	public interface IListItem<T> : IComparable<IListItem<T>>, IEquatable<IListItem<T>>, ITypedItem<T>
	{
		Image GetImage(bool isHovered);
		int Count { get; set; }
		string Text { get; }
		bool Selected { get; set; }
		int SelectedLineThickness { get; }
		Brush GetBrush(bool isSelected, bool isHovered);
	}

	public interface ITypedItem<T>
	{
		T Type { get; }
	}
}
