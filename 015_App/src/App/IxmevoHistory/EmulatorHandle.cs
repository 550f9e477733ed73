namespace App.IxmevoHistory
{
    /// <summary>
    /// The simulated trade server as the back-tester drives it at the end of a run.
    /// </summary>
    public interface EmulatorHandle
    {
        bool IsEmptyBalance { get; }

        void CloseAllPositions();
    }
}
