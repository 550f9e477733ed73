namespace Resources
{
    /// <summary>A text message of the script runner (back-tester, optimizer) for the builder's panels.</summary>
    public delegate void MessageHandler(string message);
}
