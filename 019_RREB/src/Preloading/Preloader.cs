namespace Preloading
{
    /// <summary>
    /// Loads, before the main window is made, what the program's parts only read later: the table
    /// of the notices' sound files and the player that plays them (until they are set, QueueSound
    /// and PlayFile play nothing, and the main window queues its intro sound at start).
    /// </summary>
    public static class Preloader
    {
    }
}
