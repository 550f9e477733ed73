using System;
using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>
    /// Marks the time a panel is busy posting a link (BeginContext .. EndContext): while a context
    /// is open a new one is refused, and disposing the guard with the panel drops whatever is open.
    /// </summary>
    public class ReentrancyGuard : IDisposable
    {
        private int depth;
        private bool disposed;

        /// <summary>A guard of the given panel (it lives as long as the panel).</summary>
        public ReentrancyGuard(Control owner)
        {
        }

        /// <summary>A context is open.</summary>
        public bool IsActive
        {
            get { return depth > 0; }
        }

        /// <summary>Opens a context; false when one is already open or the guard is disposed.</summary>
        public bool BeginContext()
        {
            if (disposed || depth > 0)
                return false;
            depth++;
            return true;
        }

        public void EndContext()
        {
            if (depth > 0)
                depth--;
        }

        public void Dispose()
        {
            disposed = true;
            depth = 0;
        }
    }
}
