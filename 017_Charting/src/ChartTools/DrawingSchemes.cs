namespace ChartTools
{
    /// <summary>
    /// The drawing schemes: a drawing's saved appearance, one file a scheme in the schemes folder.
    /// </summary>
    public static class DrawingSchemes
    {
        /// <summary>The scheme files' extension (their XML root is &lt;scheme&gt;).</summary>
        public const string SchemeExtension = "scheme";
    }
}
