namespace ICSharpCode.SharpDevelop.Dom
{
    /// <summary>
    /// A region of a source file, as the code model gives the place of a member, its body, a using scope, a
    /// parameter or a comment tag (IMemberInfo.Region/BodyRegion, IPropertyInfo.GetterRegion/SetterRegion ...).
    /// </summary>
    public struct DomRegion
    {
    }
}
