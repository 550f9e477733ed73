namespace OnBoardingModel
{
    /// <summary>
    /// How a text item of an onboarding slide is placed: at its own design coordinates (Absolute),
    /// or against the left edge, the centre or the right edge of the slide; as a text alignment,
    /// the side the lines are aligned to.
    /// </summary>
    public enum OnBoardingAlignment
    {
        Absolute,
        Left,
        Center,
        Right
    }
}
