/*
 * Declares a named, described document with a last-update time, and a disposable, hover-aware view
 * of a T model that raises additional-action and remove events.
 */
using System;

namespace PortfolioModelDialogs
{
	public interface INamedDocument
	{
		string Name { get; set; }
		string Description { get; set; }
		DateTime LastUpdate { get; set; }
	}

	public interface IHoverableView<T> : IDisposable
	{
		T Model { get; set; }
		bool Hovered { get; set; }
		event EventHandler OnAdditionalAction;
		event EventHandler OnRemove;
	}
}
