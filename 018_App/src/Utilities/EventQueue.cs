using System;
using System.Collections.Generic;
using System.Threading;

namespace Utilities
{
	/// <summary>
	/// A message stream with a worker thread of its own: Push queues a message and returns at once;
	/// the worker hands the messages, in the order pushed, to OnProcess, which raises Process. A
	/// disabled stream drops what is pushed. An exception of a handler is logged and the worker goes
	/// on with the next message.
	/// </summary>
	public class EventQueue<T> : IMessageStream<T>
	{
		/// <summary>
		/// The messages not handled yet (lock on it).
		/// </summary>
		protected readonly Queue<T> udh = new Queue<T>();

		private readonly string name;

		private Thread worker;

		private bool enabled;

		private bool disposed;

		public event StreamHandler<T> Process;

		public EventQueue(string name, bool enabled)
		{
			this.name = name;
			this.enabled = enabled;
		}

		public bool Enabled
		{
			get
			{
				return this.enabled;
			}
			set
			{
				this.enabled = value;
			}
		}

		/// <summary>
		/// How many messages wait.
		/// </summary>
		public int Count
		{
			get
			{
				lock (this.udh)
				{
					return this.udh.Count;
				}
			}
		}

		/// <summary>
		/// Queues the message; returns how many messages wait now.
		/// </summary>
		public virtual int Push(T message)
		{
			if (!this.enabled || this.disposed)
			{
				return 0;
			}
			lock (this.udh)
			{
				this.udh.Enqueue(message);
				if (this.worker == null)
				{
					this.worker = new Thread(this.Run) { IsBackground = true, Name = this.name };
					this.worker.Start();
				}
				Monitor.Pulse(this.udh);
				return this.udh.Count;
			}
		}

		public void ClearBuffer()
		{
			lock (this.udh)
			{
				this.udh.Clear();
			}
		}

		/// <summary>
		/// Takes up to max waiting messages off the queue (for a handler that sends them together).
		/// </summary>
		protected List<T> udr(int max)
		{
			List<T> list = new List<T>();
			lock (this.udh)
			{
				while (list.Count < max && this.udh.Count > 0)
				{
					list.Add(this.udh.Dequeue());
				}
			}
			return list;
		}

		/// <summary>
		/// Handles one message: raises Process.
		/// </summary>
		protected virtual void OnProcess(T message)
		{
			this.Process?.Invoke(message);
		}

		private void Run()
		{
			while (true)
			{
				T message;
				lock (this.udh)
				{
					while (this.udh.Count == 0 && !this.disposed)
					{
						Monitor.Wait(this.udh);
					}
					if (this.disposed)
					{
						return;
					}
					message = this.udh.Dequeue();
				}
				try
				{
					this.OnProcess(message);
				}
				catch (Exception e)
				{
					com.TalnoNor.Trading.util.Utils.LogException(e, this.name);
				}
			}
		}

		/// <summary>
		/// Stops the worker; messages still waiting are dropped.
		/// </summary>
		public virtual void Dispose()
		{
			lock (this.udh)
			{
				this.disposed = true;
				this.udh.Clear();
				Monitor.PulseAll(this.udh);
			}
		}
	}
}
