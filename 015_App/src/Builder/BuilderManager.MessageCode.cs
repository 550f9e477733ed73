namespace Builder
{
    public partial class BuilderManager
    {
        /// <summary>
        /// The outcome of opening script files in the builder, as ShowFileError reports it: no error, a file not
        /// found, the limit of open editor tabs reached, a file type the builder does not open (one file, several
        /// files, or a compiled dll).
        /// </summary>
        public enum MessageCode
        {
            noError = 0,
            NotFound = 1,
            MaximumOpenedTabsLimit = 2,
            NotSupported = 3,
            NotAllSupported = 4,
            DllNotSupported = 5
        }
    }
}
