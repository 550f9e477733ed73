namespace TableAlerts
{
    /// <summary>The sound file the action plays.</summary>
    public partial class PlaySoundAction
    {
        private string cym;
    }
}
