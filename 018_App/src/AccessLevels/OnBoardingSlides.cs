/*
 * Holds a fixed table of onboarding slide content and turns it into an ordered list of slides,
 * each pairing an image file name with positioned, styled text items. The item table is a static
 * dictionary keyed 0 to 14, and the static constructor runs BuildSlides once; BuildSlides walks
 * the table in key order and publishes the result through Slides. The first and last slides use
 * fixed image names, while each slide in between gets a name that carries a locale prefix when the
 * current locale is "pt". SlideInfo and SlideItem are plain holders, and the item lists are shared
 * by reference between the table and the built slides.
 */
using System.Collections.Generic;
using OnBoardingModel;

namespace AccessLevels
{
    public static class OnBoardingSlides
    {
        /// <summary>
        /// Font sizes shared by the item table: headers on slides 1 to 13 use HeaderFontSize and
        /// their body text uses TextFontSize, slide 0 uses TitleFontSize and SmallTextFontSize, and
        /// slide 14 uses DoneFontSize.
        /// </summary>
        private const double TextFontSize = 24.0,
            HeaderFontSize = 32.0,
            TitleFontSize = 80.0,
            SmallTextFontSize = 18.0,
            DoneFontSize = 72.0;
        /// <summary>
        /// Backing store for Slides; the static constructor fills it through BuildSlides, and each
        /// later BuildSlides call replaces it with a new list.
        /// </summary>
        private static List<SlideInfo> slides;
        /// <summary>
        /// Items per slide, keyed by slide index. BuildSlides reads keys 0 through Count - 1
        /// directly, so keys must stay contiguous from 0; a gap throws KeyNotFoundException, and
        /// the highest key always becomes the closing slide. Each SlideItem takes the text string,
        /// the underline flag, then x, y, width and height as whole numbers, then font size, text
        /// alignment and item horizontal alignment. Header entries pass 0 for width and true for
        /// underline, except slide 0's title, which passes false.
        /// </summary>
        private static Dictionary<int, List<SlideItem>> slideItems = new Dictionary<int, List<SlideItem>>()
        {
            {
                0,
                new List<SlideItem>()
                {
                    new SlideItem("onBoarding.slide0.header1", false, 549, 328, 0, 93, TitleFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Right),
                    new SlideItem("onBoarding.slide0.text1", false, 565, 430, 309, 63, SmallTextFontSize, OnBoardingAlignment.Right, OnBoardingAlignment.Left)
                }
            },
            {
                1,
                new List<SlideItem>()
                {
                    new SlideItem("onBoarding.slide1.header1", true, 500, 640, 0, 55, HeaderFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    new SlideItem("onBoarding.slide1.text1", false, 500, 712, 700, 84, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                }
            },
            {
                2,
                new List<SlideItem>()
                {
                    new SlideItem("onBoarding.slide2.header1", true, 466, 482, 0, 55, HeaderFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    new SlideItem("onBoarding.slide2.text1", false, 550, 564, 600, 56, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    new SlideItem("onBoarding.slide2.text2", false, 550, 681, 600, 56, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                }
            },
            {
                3,
                new List<SlideItem>()
                {
                    new SlideItem("onBoarding.slide3.header1", true, 828, 142, 0, 55, HeaderFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    new SlideItem("onBoarding.slide3.text1", false, 904, 228, 600, 56, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    new SlideItem("onBoarding.slide3.header2", true, 828, 373, 0, 55, HeaderFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    new SlideItem("onBoarding.slide3.text2", false, 900, 457, 600, 56, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    new SlideItem("onBoarding.slide3.header3", true, 828, 616, 0, 55, HeaderFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    new SlideItem("onBoarding.slide3.text3", false, 904, 705, 600, 56, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                }
            },
            {
                4,
                new List<SlideItem>()
                {
                    new SlideItem("onBoarding.slide4.header1", true, 914, 337, 0, 55, HeaderFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    new SlideItem("onBoarding.slide4.text1", false, 985, 423, 600, 56, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    new SlideItem("onBoarding.slide4.header2", true, 914, 553, 0, 55, HeaderFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    new SlideItem("onBoarding.slide4.text2", false, 985, 638, 600, 28, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                }
            },
            {
                5,
                    new List<SlideItem>()
                    {
                        new SlideItem("onBoarding.slide5.header1", true, 505, 385, 0, 55, HeaderFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                        new SlideItem("onBoarding.slide5.text1", false, 558, 465, 600, 84, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    }
            },
            {
                6,
                    new List<SlideItem>()
                    {
                        new SlideItem("onBoarding.slide6.header1", true, 834, 238, 0, 55, HeaderFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                        new SlideItem("onBoarding.slide6.text1", false, 895, 299, 600, 84, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                        new SlideItem("onBoarding.slide6.text2", false, 820, 470, 600, 56, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                        new SlideItem("onBoarding.slide6.text3", false, 895, 583, 600, 112, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    }
            },
            {
                7,
                    new List<SlideItem>()
                    {
                        new SlideItem("onBoarding.slide7.header1", true, 808, 519, 0, 55, HeaderFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                        new SlideItem("onBoarding.slide7.text1", false, 891, 593, 600, 56, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                        new SlideItem("onBoarding.slide7.text2", false, 891, 736, 600, 56, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    }
            },
            {
                8,
                    new List<SlideItem>()
                    {
                        new SlideItem("onBoarding.slide8.header1", true, 596, 25, 0, 55, HeaderFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                        new SlideItem("onBoarding.slide8.text1", false, 691, 107, 600, 56, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                        new SlideItem("onBoarding.slide8.text2", false, 691, 210, 600, 28, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    }
            },
            {
                9,
                    new List<SlideItem>()
                    {
                        new SlideItem("onBoarding.slide9.header1", true, 902, 79, 0, 55, HeaderFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                        new SlideItem("onBoarding.slide9.text1", false, 980, 156, 600, 84, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    }
            },
            {
                10,
                new List<SlideItem>()
                {
                    new SlideItem("onBoarding.slide10.header1", true, 751, 282, 0, 55, HeaderFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    new SlideItem("onBoarding.slide10.text1", false, 835, 348, 600, 56, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                }
            },
            {
                11,
                new List<SlideItem>()
                {
                    new SlideItem("onBoarding.slide11.header1", true, 915, 100, 0, 55, HeaderFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    new SlideItem("onBoarding.slide11.text1", false, 957, 178, 600, 28, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                }
            },
            {
                12,
                new List<SlideItem>()
                {
                    new SlideItem("onBoarding.slide12.header1", true, 859, 565, 0, 55, HeaderFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    new SlideItem("onBoarding.slide12.text1", false, 927, 644, 600, 56, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    new SlideItem("onBoarding.slide12.text2", false, 859, 732, 600, 56, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                }
            },
            {
                13,
                    new List<SlideItem>()
                    {
                        new SlideItem("onBoarding.slide13.header1", true, 174, 290, 0, 55, HeaderFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                        new SlideItem("onBoarding.slide13.text1", false, 175, 364, 600, 56, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                        new SlideItem("onBoarding.slide13.header2", true, 462, 676, 0, 55, HeaderFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                        new SlideItem("onBoarding.slide13.text2", false, 465, 750, 600, 56, TextFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                    }
            },
            {
                14,
                new List<SlideItem>()
                {
                    new SlideItem("onBoarding.slide14.header1", true, 475, 310, 0, 200, DoneFontSize, OnBoardingAlignment.Center, OnBoardingAlignment.Left),
                }
            }
        };

        /// <summary>
        /// C# runs the slideItems initializer before this body, so BuildSlides sees the full table,
        /// and Slides is ready on first use of the class without any setup call.
        /// </summary>
        static OnBoardingSlides()
        {
            BuildSlides();
        }

        /// <summary>
        /// Builds a new list rather than editing the old one and reads the locale at call time.
        /// Calling it again after the locale changes therefore swaps in slides with matching image
        /// names, while callers holding the old list keep it unchanged.
        /// </summary>
        public static void BuildSlides()
        {
            Slides = new List<SlideInfo>();
            // Only the exact value "pt" yields a prefix. Any other locale, null included, gives an
            // empty string. Example: for "pt", slide 3 gets onboarding.ptslide3.png; otherwise it
            // gets onboarding.slide3.png.
            string textLockalecode = global::Charting.Localization2.CurrentLocale == "pt" ? "pt" : string.Empty;
            // The first slide keeps the same image whatever the locale.
            Slides.Add(new SlideInfo() { Items = slideItems[0], ImageName = $@"onboarding.slide0.png" });
            // Covers only the middle keys: with 15 entries, i runs from 1 to 13, which leaves key
            // 0 and key 14 to the fixed-name slides on either side.
            for (int i = 1; i < slideItems.Count - 1; i++)
            {
                // The image name embeds the key, so the image files must follow the table's
                // numbering.
                Slides.Add(new SlideInfo { Items = slideItems[i], ImageName = $"onboarding.{textLockalecode}slide{i}.png" });
            }
            // The highest key always becomes the closing slide with a GIF image, also without a
            // locale prefix.
            Slides.Add(new SlideInfo() { Items = slideItems[slideItems.Count - 1], ImageName = $@"onboarding.done.gif" });
        }

        /// <summary>
        /// Callers can only read this; BuildSlides is the only place that assigns it.
        /// </summary>
        public static List<SlideInfo> Slides
        {
            get { return slides; }
            private set { slides = value; }
        }
    }
    /// <summary>
    /// Pairs one slide's image file name with its text items. Items holds the same list object
    /// stored in slideItems, not a copy, so changing an item through a slide also changes it for
    /// every later BuildSlides call.
    /// </summary>
    public class SlideInfo
    {
        private string imageName;
        private List<SlideItem> items;
        public string ImageName
        {
            get { return imageName; }
            set { imageName = value; }
        }
        public List<SlideItem> Items
        {
            get { return items; }
            set { items = value; }
        }

    }

    /// <summary>
    /// One positioned text element on a slide. Text, underline flag and the box (left, top, width,
    /// height) are fixed at construction, while font size and both alignments can still be changed
    /// afterwards.
    /// </summary>
    public class SlideItem
    {
        private readonly bool underlined;
        private double fontSize;
        private readonly string text;
        private readonly double left, top, width, height;
        private OnBoardingAlignment textAlignment, itemHorizontalAlignment;
        /// <summary>
        /// Integer coordinates and sizes are widened to double when stored. When omitted, font size
        /// defaults to 0, text alignment to Center and item horizontal alignment to Left, though
        /// every entry in slideItems passes all three explicitly.
        /// </summary>
        public SlideItem(string text, bool underlied, int x, int y, int width, int height,
            double fontSize = 0, OnBoardingAlignment textAlighnment = OnBoardingAlignment.Center, OnBoardingAlignment itemHorizontalAlignment = OnBoardingAlignment.Left)
        {
            underlined = underlied;
            this.text = text;
            left = x;
            top = y;
            this.width = width;
            this.height = height;
            FontSize = fontSize;
            TextAlignment = textAlighnment;
            ItemHorizontalAlignment = itemHorizontalAlignment;
        }
        public bool Underlined { get { return underlined; } }
        public double FontSize { get { return fontSize; } set { fontSize = value; } }
        public string Text { get { return text; } }
        public double Left { get { return left; } }
        public double Top { get { return top; } }
        public double Width { get { return width; } }
        public double Height { get { return height; } }
        public OnBoardingAlignment TextAlignment { get { return textAlignment; } set { textAlignment = value; } }
        public OnBoardingAlignment ItemHorizontalAlignment { get { return itemHorizontalAlignment; } set { itemHorizontalAlignment = value; } }
    }
}
