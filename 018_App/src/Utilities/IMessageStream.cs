/*
 * Disposable stream of T items, with an Enabled switch, a ClearBuffer call, a Push that returns an
 * int, and a Process event.
 */
using System;

namespace Utilities
{
	public interface IMessageStream<T> : IDisposable
	{
		bool Enabled
		{
			set;
			get;
		}

		void ClearBuffer();

		int Push(T what);

		event StreamHandler<T> Process;
	}
}
