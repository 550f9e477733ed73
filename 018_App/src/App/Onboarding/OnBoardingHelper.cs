/*
 * Defines the static content of an onboarding slideshow: for each slide, a list of positioned text
 * elements and an image file name. The static constructor fills _slideElements with keys 0 to 14,
 * one element list per slide. It then calls BuildSlides, which turns that dictionary into the
 * ordered Slides list and picks image names by locale. Slide and SlideElement only hold data;
 * SlideElement keeps its text, underline flag and geometry fixed after construction, while its
 * font size and alignments can still be set.
 */
using System.Collections.Generic;
using Charting;

namespace App.Onboarding
{
    public static class OnboardingSlides
    {
        #region Общее

        /// <summary>
        /// Font size of the body text elements on slides 1 to 13.
        /// </summary>
        private const double TextFontSize = 24.0;

        /// <summary>
        /// Used by every element built with the underline flag on slides 1 to 13.
        /// </summary>
        private const double HeaderFontSize = 32.0;
        /// <summary>
        /// Title and subtitle sizes are used only by slide 0, and DoneFontSize only by the single
        /// element of slide 14.
        /// </summary>
        private const double TitleFontSize = 80.0;
        private const double SubtitleFontSize = 18.0;
        private const double DoneFontSize = 72.0;

        #endregion

        /// <summary>
        /// Список слайдов
        /// </summary>
        private static List<Slide> _slides;

        /// <summary>
        /// Keyed by slide index; BuildSlides assumes the keys run from 0 to Count - 1 without gaps,
        /// since it looks each one up by index.
        /// </summary>
        private static Dictionary<int, List<SlideElement>> _slideElements = new Dictionary<int, List<SlideElement>>();

        /// <summary>
        /// Runs on first use of the class, so Slides is already built by the time any caller reads
        /// it.
        /// </summary>
        static OnboardingSlides()
        {
            // Slide 0 is the only slide whose header is not underlined and whose alignments
            // differ: the header has Center text with Right item alignment, and the subtitle has
            // Right text with Left item alignment.
            _slideElements.Add(0, new List<SlideElement>
            {
                new SlideElement("onBoarding.slide0.header1", false, 549, 328, 0, 93, TitleFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Right),
                new SlideElement("onBoarding.slide0.text1", false, 565, 430, 309, 63, SubtitleFontSize, OnBoardingModel.OnBoardingAlignment.Right, OnBoardingModel.OnBoardingAlignment.Left)
            });

            // Arguments follow the constructor order: key, underline flag, x, y, width, height,
            // font size, text alignment, item alignment; headers on slides 1 to 13 pass width 0
            // and height 55, while body texts pass an explicit width.
            _slideElements.Add(1, new List<SlideElement>
            {
                new SlideElement("onBoarding.slide1.header1", true, 294, 549, 0, 55, HeaderFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),

                new SlideElement("onBoarding.slide1.text1", false, 294, 621, 700, 84, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),
            });

            // Two body texts share width 600 and height 56 and are stacked below the header at y
            // 567 and 677.
            _slideElements.Add(2, new List<SlideElement>
            {
                new SlideElement("onBoarding.slide2.header1", true, 320, 497, 0, 55, HeaderFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),

                new SlideElement("onBoarding.slide2.text1", false, 395, 567, 600, 56, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),
                new SlideElement("onBoarding.slide2.text2", false, 400, 677, 600, 56, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left)
            });


            // Three header and text pairs; the headers share x 426 and the texts sit to their
            // right at x 498, apart from the last one at 496.
            _slideElements.Add(3, new List<SlideElement>
            {
                new SlideElement("onBoarding.slide3.header1", true, 426, 144, 0, 55, HeaderFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),
                new SlideElement("onBoarding.slide3.text1", false, 498, 230, 600, 56, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),

                new SlideElement("onBoarding.slide3.header2", true, 426, 353, 0, 55, HeaderFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),
                new SlideElement("onBoarding.slide3.text2", false, 498, 443, 600, 56, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),

                new SlideElement("onBoarding.slide3.header3", true, 426, 585, 0, 55, HeaderFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),
                new SlideElement("onBoarding.slide3.text3", false, 496, 667, 600, 56, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left)

            });


            // Two header and text pairs; the last text has height 28, half the usual 56.
            _slideElements.Add(4, new List<SlideElement>
            {
                new SlideElement("onBoarding.slide4.header1", true, 538, 327, 0, 55, HeaderFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),
                new SlideElement("onBoarding.slide4.text1", false, 609, 407, 600, 56, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),

                new SlideElement("onBoarding.slide4.header2", true, 538, 543, 0, 55, HeaderFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),
                new SlideElement("onBoarding.slide4.text2", false, 609, 637, 600, 28, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left)
            });


            // One pair; the body text height of 84 appears here and on slides 1, 6 and 9.
            _slideElements.Add(5, new List<SlideElement>
            {
               new SlideElement("onBoarding.slide5.header1", true, 490, 385, 0, 55, HeaderFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),
               new SlideElement("onBoarding.slide5.text1", false, 550, 465, 600, 84, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left)
            });


            // One header followed by three body texts; the last has height 112, the tallest body
            // text in the set.
            _slideElements.Add(6, new List<SlideElement>
            {
                new SlideElement("onBoarding.slide6.header1", true, 820, 243, 0, 55, HeaderFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),
                new SlideElement("onBoarding.slide6.text1", false, 895, 326, 600, 84, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),

                new SlideElement("onBoarding.slide6.text2", false, 820, 470, 600, 56, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),
                new SlideElement("onBoarding.slide6.text3", false, 895, 583, 600, 112, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left)
            });


            // Both texts share x 891 and lie below the header, at y 611 and 738.
            _slideElements.Add(7, new List<SlideElement>
            {
               new SlideElement("onBoarding.slide7.header1", true, 801, 535, 0, 55, HeaderFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),
               new SlideElement("onBoarding.slide7.text1", false, 891, 611, 600, 56, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),

               new SlideElement("onBoarding.slide7.text2", false, 891, 738, 600, 56, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left)
            });

            // The second text sits at x 689, not lined up with the first at 664.
            _slideElements.Add(8, new List<SlideElement>
            {
               new SlideElement("onBoarding.slide8.header1", true, 601, 11, 0, 55, HeaderFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),
               new SlideElement("onBoarding.slide8.text1", false, 664, 107, 600, 56, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),
               new SlideElement("onBoarding.slide8.text2", false, 689, 210, 600, 28, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left)
            });



            _slideElements.Add(9, new List<SlideElement>
            {
               new SlideElement("onBoarding.slide9.header1", true, 903, 86, 0, 55, HeaderFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),
               new SlideElement("onBoarding.slide9.text1", false, 980, 166, 600, 84, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left)
            });


            _slideElements.Add(10, new List<SlideElement>
            {
               new SlideElement("onBoarding.slide10.header1", true, 751, 275, 0, 55, HeaderFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),
               new SlideElement("onBoarding.slide10.text1", false, 814, 346, 600, 56, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left)
            });


            // Slides 9 to 11 each hold one header and one text.
            _slideElements.Add(11, new List<SlideElement>
            {
               new SlideElement("onBoarding.slide11.header1", true, 909, 95, 0, 55, HeaderFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),
               new SlideElement("onBoarding.slide11.text1", false, 950, 190, 600, 28, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left)
            });

            // The body texts sit at x 1024 and 963; 1024 is the largest x in the set.
            _slideElements.Add(12, new List<SlideElement>
            {
                new SlideElement("onBoarding.slide12.header1", true, 963, 157, 0, 55, HeaderFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),
                new SlideElement("onBoarding.slide12.text1", false, 1024, 243, 600, 56, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),

                new SlideElement("onBoarding.slide12.text2", false, 963, 335, 600, 56, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left)
            });

            // Two header and text pairs with headers at x 683 and 688.
            _slideElements.Add(13, new List<SlideElement>
            {
                new SlideElement("onBoarding.slide13.header1", true, 683, 130, 0, 55, HeaderFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),
                new SlideElement("onBoarding.slide13.text1", false, 746, 214, 600, 56, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),

                new SlideElement("onBoarding.slide13.header2", true, 688, 367, 0, 55, HeaderFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left),
                new SlideElement("onBoarding.slide13.text2", false, 768, 451, 600, 56, TextFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left)
            });

            // The final slide holds one underlined element with DoneFontSize and height 200;
            // BuildSlides gives it the done image because its key is the highest.
            _slideElements.Add(14, new List<SlideElement>
            {
                new SlideElement("onBoarding.slide14.header1", true, 475, 310, 0, 200, DoneFontSize, OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment.Left)
            });

            // Must come after every Add above, because BuildSlides reads _slideElements.Count to
            // find the last slide.
            BuildSlides();
        }

        /// <summary>
        /// Public, so callers can rebuild after a locale change: it replaces Slides with a new
        /// list, but the element lists are shared references from _slideElements.
        /// </summary>
        public static void BuildSlides()
        {
            Slides = new List<Slide>();

            // Only the exact locale string pt selects the localized image prefix; every other
            // locale, including variants such as pt-BR, uses the plain names.
            string langType = Localization2.CurrentLocale == "pt" ? "pt" : string.Empty;

            // Slide 0 always uses the same image whatever the locale.
            Slides.Add(new Slide { Elements = _slideElements[0], ImageFileName = "onboarding.slide0.png" });
            // With 15 entries this covers keys 1 to 13; the first and last slides are handled
            // outside the loop.
            for (int i = 1; i < _slideElements.Count - 1; i++)
            {
                // Example: for i = 3 the name is onboarding.ptslide3.png under the pt locale and
                // onboarding.slide3.png otherwise.
                Slides.Add(new Slide { Elements = _slideElements[i], ImageFileName = string.Format("onboarding.{0}slide{1}.png", langType, i) });
            }
            // The last key gets a gif instead of a numbered png, and its name is never localized.
            Slides.Add(new Slide { Elements = _slideElements[_slideElements.Count - 1], ImageFileName = "onboarding.done.gif" });
        }
        /// <summary>
        /// Получить список слайдов
        /// </summary>
        /// <returns>Возвращает слайды в виде соответсвующих List'ов</returns>
        public static List<Slide> Slides { get => _slides; private set => _slides = value; }
    }

    /// <summary>
    /// Описание слайда
    /// </summary>
    public class Slide
    {
        /// <summary>
        /// Both properties have public setters, so any caller can change a Slide built by
        /// BuildSlides.
        /// </summary>
        private string _imageFileName;
        private List<SlideElement> _elements;

        /// <summary>
        /// Имя файла с картинкой слайда
        /// </summary>
        public string ImageFileName { get => _imageFileName; set => _imageFileName = value; }

        /// <summary>
        /// Список строк на слайде
        /// </summary>
        public List<SlideElement> Elements { get => _elements; set => _elements = value; }
    }

    /// <summary>
    /// Описание строки на слайде
    /// </summary>
    public class SlideElement
    {
        /// <summary>
        /// Размер текста (FontSize)
        /// </summary>
        public double FontSize { get => _fontSize; set => _fontSize = value; }

        /// <summary>
        /// Подчеркнута или нет
        /// </summary>
        public bool IsUnderlined => _isUnderlined;

        /// <summary>
        /// Размер текста (FontSize)
        /// </summary>
        private double _fontSize;

        /// <summary>
        /// Текст строки
        /// </summary>
        public string Text => _text;

        /// <summary>
        /// Расположение текста по горизонтали (TextAlignment="Center")
        /// </summary>
        public OnBoardingModel.OnBoardingAlignment TextAlignment { get => _textAlignment; set => _textAlignment = value; }

        /// <summary>
        /// Set from the last constructor argument; every element in this file uses Left except the
        /// slide 0 header, which uses Right.
        /// </summary>
        public OnBoardingModel.OnBoardingAlignment ItemHorizontalAlignment { get => _itemHorizontalAlignment; set => _itemHorizontalAlignment = value; }

        /// <summary>
        /// Положение "Х"
        /// </summary>
        public double X => _x;

        /// <summary>
        /// Положение "У"
        /// </summary>
        public double Y => _y;

        /// <summary>
        /// Ширина строки
        /// </summary>
        public double Width => _width;

        /// <summary>
        /// Высота строки
        /// </summary>
        public double Height => _height;

        /// <summary>
        /// Fields assigned only in the constructor are readonly, so an element's text, underline
        /// flag and geometry cannot change after creation.
        /// </summary>
        private readonly bool _isUnderlined; // Подчеркнута или нет
        private readonly string _text; // Текст
        private readonly double _x; // Положение "Х"
        private readonly double _y; // Положение "Y"
        private readonly double _width; // Ширина
        private readonly double _height;// Высота
        /// <summary>
        /// Unlike the readonly fields, the alignments and the font size can be reassigned through
        /// their public setters.
        /// </summary>
        private OnBoardingModel.OnBoardingAlignment _textAlignment; // Расположение текста по горизонтали
        private OnBoardingModel.OnBoardingAlignment _itemHorizontalAlignment;

        /// <summary>
        /// The int geometry arguments are widened to double when stored; omitted optional arguments
        /// give font size 0, Center text alignment and Left item alignment.
        /// </summary>
        public SlideElement(string text, bool underlied, int x, int y, int width, int height, double fontSize = 0, OnBoardingModel.OnBoardingAlignment textAlighnment = OnBoardingModel.OnBoardingAlignment.Center, OnBoardingModel.OnBoardingAlignment itemHorizontalAlignment = OnBoardingModel.OnBoardingAlignment.Left)
        {
            _isUnderlined = underlied;
            _text = text;
            _x = x;
            _y = y;
            _width = width;
            _height = height;
            // Goes through the property setters, which only write the backing fields.
            FontSize = fontSize;
            TextAlignment = textAlighnment;
            ItemHorizontalAlignment = itemHorizontalAlignment;
        }
    }
}
