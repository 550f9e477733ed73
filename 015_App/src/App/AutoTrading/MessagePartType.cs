namespace App.AutoTrading
{
    /// <summary>What a notice's piece holds: the text itself, or a key of the program's texts.</summary>
    public enum MessagePartType
    {
        Text,
        ResourceKey
    }
}
