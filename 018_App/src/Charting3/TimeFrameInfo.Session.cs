namespace Charting3
{
    public partial class TimeFrameInfo
    {
        /// <summary>The time and sales panel's hashed name of the main-session-only switch (OnlyMainSession).</summary>
        public void __n7d1f8eac72930b856ed8ca32(bool onlyMainSession) { OnlyMainSession = onlyMainSession; }
    }
}
