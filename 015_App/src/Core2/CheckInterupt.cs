namespace Core2
{
    /// <summary>
    /// The condition a wait of ThreadPool2 checks between its pauses: true ends the wait.
    /// </summary>
    public delegate bool CheckInterupt();
}
