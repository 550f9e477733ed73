namespace Builder
{
    public partial class BuilderManager
    {
        /// <summary>
        /// How OpenFiles treats the files it is given: open each in an editor and watch it (the default), open
        /// without watching the file, hand indicators and strategies to the builder process that converts them
        /// (a running one, or a new one started with /f:), open into a clean builder, or only check them.
        /// </summary>
        public enum CheckType
        {
            None = 0,
            LoadOpenInBuilder = 1,
            LoadOpenInBuilderWithoutWatching = 2,
            LoadConvertsIndicatorsStrategies = 3,
            LoadOpenInBuilderInCleanMode = 4
        }
    }
}
