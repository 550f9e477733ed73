namespace Runtime.Script.Charts
{
    using System;
    using System.Drawing;
    using App.Panels;

    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public sealed class Window : IDisposable
    {
        /// <summary>
        /// Becomes null on Dispose, and each property below then dereferences null and throws
        /// NullReferenceException.
        /// </summary>
        private IChartWindow window;
        // keep internal constructor so the only way this type can be created is if window is passed to it.
        internal Window(IChartWindow window)
        {
            this.window = window;
        }

        // explicitly declare dispose so it can be called from the finalizer. Set window to null.
        void IDisposable.Dispose()
        {
            this.window = null;
        }

        // Following a good practice to have finalize method that calls dispose.
        ~Window()
        {
            ((IDisposable)this).Dispose();
        }
        public override bool Equals(object obj)
        {
            Window w = obj as Window;
            // Null and non-Window arguments are unequal. Once disposed, this wrapper falls back to
            // reference identity.
            if (w == null)
                return false;
            else if (window != null)
                return window.Equals(w.window);
            else
                return base.Equals(obj);
        }
        public bool Equals(Window obj)
        {
            // Through this overload, a disposed wrapper is unequal to every Window, itself
            // included.
            return (this.window != null && obj != null) ? window.Equals(obj.window) : false;
        }
        public override int GetHashCode()
        {
            // Hashes the wrapped window so wrappers that Equals matches share a hash. After
            // Dispose the identity hash is used.
            if (window != null)
                return window.GetHashCode();
            else
                return base.GetHashCode();
        }

        // same instance, or both wrapping the same window.
        public static bool operator ==(Window w1, Window w2)
        {
            if (ReferenceEquals(w1, w2))
                return true;
            if (ReferenceEquals(w1, null) || ReferenceEquals(w2, null))
                return false;
            // Compares the wrapped references rather than calling window.Equals, so two disposed
            // wrappers compare equal here.
            return ReferenceEquals(w1.window, w2.window);
        }
        public static bool operator !=(Window w1, Window w2)
        {
            return !(w1 == w2);
        }

        // simply pass all of these properties back from the window
        public Rectangle WindowRectangle
        {
            get { return window.WindowRectangle; }
        }
        public double HighestPrice
        {
            get { return window.HighestPrice; }
        }
        public double LowestPrice
        {
            get { return window.LowestPrice; }
        }
        public bool IsMainWindow
        {
            get { return window.IsMainWindow; }
        }
        public int WindowNumber
        {
            get { return window.WindowNumber; }
        }
    }
}
