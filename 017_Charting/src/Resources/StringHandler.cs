namespace Resources
{
    /// <summary>A text handed to a handler (the positions panel passes an order response back to its grid's thread with it).</summary>
    public delegate void StringHandler(string text);
}
