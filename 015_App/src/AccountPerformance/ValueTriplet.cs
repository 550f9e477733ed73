namespace AccountPerformance
{
    public class ValueTriplet
    {
        int primaryCount;
        int secondaryCount;
        int tertiaryCount;

        public int PrimaryCount
        {
            get { return primaryCount; }
            set { primaryCount = value; }
        }

        public int SecondaryCount
        {
            get { return secondaryCount; }
            set { secondaryCount = value; }
        }

        public int TertiaryCount
        {
            get { return tertiaryCount; }
            set { tertiaryCount = value; }
        }
    }
}
