/*
 * Defines the onboarding deck as a static table of positioned text elements for each slide index,
 * and turns that table into an ordered list of Slide objects, each pairing an image file name with
 * its elements. The first and last slides get fixed image names, while the slides between them get
 * names with a language part. Each SlideElement holds a text key, an underline flag, and a
 * position and size set once in the constructor, plus a font size and two alignments that stay
 * settable.
 */
using System.Collections.Generic;
using dl;

namespace Onboarding
{
    public static class OnboardingSlides
    {
        /// <summary>
        /// Only slide 0 uses WelcomeFontSize and SubtitleFontSize, and only the last slide uses
        /// FinalFontSize; every other slide uses HeaderFontSize and TextFontSize.
        /// </summary>
        private const double TextFontSize = 24.0;
        private const double HeaderFontSize = 32.0;
        private const double WelcomeFontSize = 80.0;
        private const double SubtitleFontSize = 18.0;
        private const double FinalFontSize = 72.0;

        /// <summary>
        /// Each BuildSlides call replaces this with a new list, so a caller that kept the old list
        /// still sees the old slides and the old language.
        /// </summary>
        private static List<Slide> slides;
        /// <summary>
        /// Each list here is handed to a Slide by reference. A rebuilt deck therefore shares the
        /// same SlideElement objects, so setting FontSize or an alignment on one shows in every
        /// build.
        /// </summary>
        private static readonly Dictionary<int, List<SlideElement>> slideItems;
        /// <summary>
        /// The first read of Slides runs the static constructor, which has already built the deck
        /// by the time the value is returned.
        /// </summary>
        public static List<Slide> Slides { get => slides; private set => slides = value; }

        static OnboardingSlides()
        {
            // Keys must run contiguously from 0, since BuildSlides indexes by Count; a gap throws
            // KeyNotFoundException. Slide 0 and the last slide have their own images.
            slideItems = new Dictionary<int, List<SlideElement>>()
            {
                { 0, new List<SlideElement>() { new SlideElement("onBoarding.slide0.header1", false,  549, 328,   0,  93, WelcomeFontSize, LQMB.Center, LQMB.Right), new SlideElement("onBoarding.slide0.text1", false, 565, 430,  309,  63, SubtitleFontSize, LQMB.Right, LQMB.Left) } },
                
                { 1, new List<SlideElement>() {  new SlideElement("onBoarding.slide1.header1", true, 294, 549,   0,  55, HeaderFontSize, LQMB.Center, LQMB.Left), new SlideElement("onBoarding.slide1.text1", false,  294, 621, 700,  84, TextFontSize) } },

                { 2, new List<SlideElement>() {  new SlideElement("onBoarding.slide2.header1", true, 320, 497,   0,  55, HeaderFontSize, LQMB.Center, LQMB.Left), new SlideElement("onBoarding.slide2.text1", false,  395, 567, 600,  56, TextFontSize), new SlideElement("onBoarding.slide2.text2", false,  400, 677, 600,  56, TextFontSize) } },

                { 3, new List<SlideElement>() {  new SlideElement("onBoarding.slide3.header1", true, 426, 144,   0,  55, HeaderFontSize, LQMB.Center, LQMB.Left), new SlideElement("onBoarding.slide3.text1", false,  498, 230, 600,  56, TextFontSize), new SlideElement("onBoarding.slide3.header2", true, 426, 353,   0,  55, HeaderFontSize, LQMB.Center, LQMB.Left), new SlideElement("onBoarding.slide3.text2", false,  498, 443, 600,  56, TextFontSize), new SlideElement("onBoarding.slide3.header3", true, 426, 585,   0,  55, HeaderFontSize, LQMB.Center, LQMB.Left), new SlideElement("onBoarding.slide3.text3", false,  496, 667, 600,  56, TextFontSize) } },

                { 4, new List<SlideElement>() {  new SlideElement("onBoarding.slide4.header1", true, 538, 327,   0,  55, HeaderFontSize, LQMB.Center, LQMB.Left), new SlideElement("onBoarding.slide4.text1", false,  609, 407, 600,  56, TextFontSize), new SlideElement("onBoarding.slide4.header2", true, 538, 543,   0,  55, HeaderFontSize, LQMB.Center, LQMB.Left), new SlideElement("onBoarding.slide4.text2", false,  609, 637, 600,  28, TextFontSize) } },

                { 5, new List<SlideElement>() {  new SlideElement("onBoarding.slide5.header1", true, 490, 385,   0,  55, HeaderFontSize, LQMB.Center, LQMB.Left), new SlideElement("onBoarding.slide5.text1", false,  550, 465, 600,  84, TextFontSize) } },

                { 6, new List<SlideElement>() {  new SlideElement("onBoarding.slide6.header1", true, 820, 243,   0,  55, HeaderFontSize, LQMB.Center, LQMB.Left), new SlideElement("onBoarding.slide6.text1", false,  895, 326, 600,  84, TextFontSize), new SlideElement("onBoarding.slide6.text2", false,  820, 470, 600,  56, TextFontSize), new SlideElement("onBoarding.slide6.text3", false,  895, 583, 600, 112, TextFontSize) } },

                { 7, new List<SlideElement>() {  new SlideElement("onBoarding.slide7.header1", true, 801, 535,   0,  55, HeaderFontSize, LQMB.Center, LQMB.Left), new SlideElement("onBoarding.slide7.text1", false,  891, 611, 600,  56, TextFontSize), new SlideElement("onBoarding.slide7.text2", false,  891, 738, 600,  56, TextFontSize) } },

                { 8, new List<SlideElement>() {  new SlideElement("onBoarding.slide8.header1", true, 601,  11,   0,  55, HeaderFontSize, LQMB.Center, LQMB.Left), new SlideElement("onBoarding.slide8.text1", false,  664, 107, 600,  56, TextFontSize), new SlideElement("onBoarding.slide8.text2", false,  689, 210, 600,  28, TextFontSize) } },

                { 9, new List<SlideElement>() {  new SlideElement("onBoarding.slide9.header1", true, 903,  86,   0,  55, HeaderFontSize, LQMB.Center, LQMB.Left), new SlideElement("onBoarding.slide9.text1", false,  980, 166, 600,  84, TextFontSize) } },

                { 10, new List<SlideElement>() {  new SlideElement("onBoarding.slide10.header1", true, 751, 275,   0,  55, HeaderFontSize, LQMB.Center, LQMB.Left), new SlideElement("onBoarding.slide10.text1", false,  814, 346, 600,  56, TextFontSize) } },

                { 11, new List<SlideElement>() {  new SlideElement("onBoarding.slide11.header1", true, 909,  95,   0,  55, HeaderFontSize, LQMB.Center, LQMB.Left), new SlideElement("onBoarding.slide11.text1", false,  950, 190, 600,  28, TextFontSize) } },

                { 12, new List<SlideElement>() {  new SlideElement("onBoarding.slide12.header1", true, 963, 157,   0,  55, HeaderFontSize, LQMB.Center, LQMB.Left), new SlideElement("onBoarding.slide12.text1", false, 1024, 243, 600,  56, TextFontSize), new SlideElement("onBoarding.slide12.text2", false,  963, 335, 600,  56, TextFontSize) } },

                { 13, new List<SlideElement>() {  new SlideElement("onBoarding.slide13.header1", true, 683, 130,   0,  55, HeaderFontSize, LQMB.Center, LQMB.Left), new SlideElement("onBoarding.slide13.text1", false,  746, 214, 600,  56, TextFontSize), new SlideElement("onBoarding.slide13.header2", true,  688, 367,  0,  55, HeaderFontSize, LQMB.Center, LQMB.Left), new SlideElement("onBoarding.slide13.text2", false,  768, 451, 600,  56, TextFontSize) } },

                { 14, new List<SlideElement>() {  new SlideElement("onBoarding.slide14.header1", true, 475, 310,   0, 200, FinalFontSize) } }
            };

            // Built once when the type is first used; call BuildSlides again to pick up a language
            // change.
            BuildSlides();
        }

        /// <summary>
        /// Walks slideItems by index, so each slide's position in the list matches its key.
        /// </summary>
        public static void BuildSlides()
        {
            Slides = new List<Slide>();
            // Only "pt" changes the names; any other language, or none, leaves this part empty.
            // With "pt", slide 3 becomes "onboarding.ptslide3.png", and otherwise it is
            // "onboarding.slide3.png".
            string currentLanguage = bou.ayou == "pt" ? "pt" : string.Empty;

            Slides.Add(new Slide()
            {
                Elements = slideItems[0],
                ImageFileName = "onboarding.slide0.png"
            });

            // With the 15 keys defined, i runs from 1 to 13, leaving key 14 for the closing slide.
            // If the table held only key 0, this loop would not run and key 0 would be added a
            // second time as the last slide.
            for (int i = 1; i < slideItems.Count - 1; i++)
            {
                Slides.Add(new Slide()
                {
                    Elements = slideItems[i],
                    ImageFileName = string.Format("onboarding.{0}slide{1}.png", currentLanguage, i)
                });
            }

            // The closing slide is always the highest key, so adding a slide to the table moves
            // the done image along with it.
            Slides.Add(new Slide()
            {
                Elements = slideItems[slideItems.Count - 1],
                ImageFileName = "onboarding.done.gif"
            });
        }
    }

    /// <summary>
    /// A plain holder whose two properties stay null until set, as BuildSlides does for each slide.
    /// </summary>
    public class Slide
    {
        private string imageName;
        private List<SlideElement> items;

        public string ImageFileName
        {
            get => imageName;
            set => imageName = value;
        }

        public List<SlideElement> Elements
        {
            get => items;
            set => items = value;
        }
    }

    /// <summary>
    /// Text and geometry are fixed at construction, while the font size and both alignments have
    /// public setters and can be changed later.
    /// </summary>
    public class SlideElement
    {
        private readonly bool isUnderlined;
        private readonly string textKey;
        private readonly double left;
        private readonly double top;
        private readonly double itemWidth;
        private readonly double itemHeight;
        private double currentFontSize;
        private LQMB textAlign;
        private LQMB horizontalAlign;

        /// <summary>
        /// x, y, width and height are taken as ints and stored as doubles. Left at its default,
        /// fontSize is 0, and the alignments default to Center for the text and Left for the item.
        /// The headers on slides 1 to 13 pass these same alignments explicitly, and only slide 0's
        /// elements pass other ones.
        /// </summary>
        public SlideElement(string text, bool underlied, int x, int y, int width, int height, double fontSize = 0, LQMB textAlighnment = LQMB.Center, LQMB itemHorizontalAlignment = LQMB.Left)
        {
            isUnderlined = underlied;
            textKey = text;
            left = x;
            top = y;
            itemWidth = width;
            itemHeight = height;
            FontSize = fontSize;
            TextAlignment = textAlighnment;
            ItemHorizontalAlignment = itemHorizontalAlignment;
        }

        public bool IsUnderlined => isUnderlined;

        public double FontSize
        {
            get => currentFontSize;
            set => currentFontSize = value;
        }

        /// <summary>
        /// Returns the key exactly as given, such as "onBoarding.slide1.header1"; this class does
        /// no lookup of display text.
        /// </summary>
        public string Text => textKey;

        public double X => left;

        public double Y => top;

        public double Width => itemWidth;

        public double Height => itemHeight;

        /// <summary>
        /// TextAlignment and ItemHorizontalAlignment are set independently: on slide 0 the header's
        /// text takes Center while the item takes Right.
        /// </summary>
        public LQMB TextAlignment
        {
            get => textAlign;
            set => textAlign = value;
        }

        public LQMB ItemHorizontalAlignment
        {
            get => horizontalAlign;
            set => horizontalAlign = value;
        }
    }
}
