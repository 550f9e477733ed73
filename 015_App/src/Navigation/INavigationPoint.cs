namespace Navigation
{
    /// <summary>A place in a script the editor's back/forward navigation can return to.</summary>
    public interface INavigationPoint
    {
        string FileName { get; }
        int Line { get; }
        /// <summary>Moves the editor's caret back to the place.</summary>
        void JumpTo();
    }
}
