namespace StepModels
{
    /// <summary>
    /// One step of a step-by-step screen (its place in the row and the localization key of its
    /// name), as the progress row of the screen draws it.
    /// </summary>
    public class ProgressStep
    {
        private string name;

        public int Index { get; private set; }

        public string NameKey { get; private set; }

        public ProgressStep(int index, string nameKey)
        {
            Index = index;
            NameKey = nameKey;
        }

        /// <summary>The step's name in the current language.</summary>
        public string GetStepName()
        {
            return name ?? (name = Charting.Localization2.Translate(NameKey));
        }

        /// <summary>The language changed: the name is read again in the new one.</summary>
        public void Localize()
        {
            name = Charting.Localization2.Translate(NameKey);
        }
    }
}
