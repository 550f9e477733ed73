namespace Runtime.Script.Settings
{
    /// <summary>
    /// Whether a setting of an external component is shown in the settings grid (group
    /// "property.appearance") or kept out of sight (group "property.hidden").
    /// </summary>
    [global::System.Reflection.Obfuscation( ApplyToMembers = true, Exclude = true )]
    public enum VisibilityMode
    {
        Visible,
        Hidden
    }
}
