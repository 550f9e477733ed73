/*
 * Builds and caches the images drawn for instruments: an icon for each instrument type in a normal
 * and a hover variant, a flag for each country id, and a logo for each instrument. Each cache
 * stores one BitmapPair per key, and each lookup passes the caller's UiThread value to GetBitmap
 * to obtain the bitmap it returns. Logos are SVG files that LogoFileHelper downloads on demand
 * through FileLogoProvider. When a sized logo is requested and no file loads, a rounded square
 * showing one character of the instrument is drawn instead. Type icons and cached logos are built
 * under one lock, while flags rely on the concurrent dictionary alone.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using LogoFiles;
using LorbeVik.Cache.Instruments;
// The theme's bitmaps kept for drawing on two threads, and the thread a caller draws on.
using CachedBitmap = App.Runtime.BitmapPair;
using UiThread = App.Runtime.ScaleMode;
// The program's context (its theme and fonts) and its image loaders (logo files are SVG).
using ThemeProvider = global::AppContext2;
using AppResources = Charting.Localization2;

namespace App.Rendering
{
    /// <summary>
    /// In-memory storage for instrument images
    /// </summary>
    internal static class InstrumentImageCache
    {
        /// <summary>
        /// Serializes GetInstrumentTypeImage and GetInstrumentLogo, so their check-then-create
        /// steps run once per key. GetCountryFlag and GetInstrumentLogoOfSize do not take it.
        /// </summary>
        private static object locker = new object();
        /// <summary>
        /// Created when the class is first used, and its constructor makes sure the logos folder
        /// exists.
        /// </summary>
        private static IAddressRegistry m_logosProvider = new FileLogoProvider();
        /// <summary>
        /// Centers the character of a drawn logo both horizontally and vertically in its square. It
        /// is shared by every CreateLogo call.
        /// </summary>
        private static StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        /// <summary>
        /// Normal type icons, keyed by instrument type. A miss always fills this dictionary and
        /// hoverImages together.
        /// </summary>
        private static ConcurrentDictionary<InstrumentTypeEnum, CachedBitmap> stateButtonImages = new ConcurrentDictionary<InstrumentTypeEnum, CachedBitmap>();
        private static ConcurrentDictionary<InstrumentTypeEnum, CachedBitmap> hoverImages = new ConcurrentDictionary<InstrumentTypeEnum, CachedBitmap>();
        /// <summary>
        /// Flags by country id, filled lazily by GetCountryFlag.
        /// </summary>
        private static ConcurrentDictionary<int, CachedBitmap> countriesDictionary = new ConcurrentDictionary<int, CachedBitmap>();

        /// <summary>
        /// Maps a country id to the code that names its flag resource,
        /// components.countries.{code}.png, and to the value GetCountryCode returns. An id with no
        /// entry here, such as 115 or 198, has no flag and a null code.
        /// </summary>
        private static readonly Dictionary<int, string> m_CountriesNamesDictionary = new Dictionary<int, string>
        {
            [1] = "AF",
            [2] = "AL",
            [3] = "DZ",
            [4] = "AS",
            [5] = "AD",
            [6] = "AO",
            [7] = "AI",
            [8] = "AQ",
            [9] = "AG",
            [10] = "AR",
            [11] = "AM",
            [12] = "AW",
            [13] = "AU",
            [14] = "AT",
            [15] = "AZ",
            [16] = "BS",
            [17] = "BH",
            [18] = "BD",
            [19] = "BB",
            [20] = "BY",
            [21] = "BE",
            [22] = "BZ",
            [23] = "BJ",
            [24] = "BM",
            [25] = "BT",
            [26] = "BO",
            [27] = "BA",
            [28] = "BW",
            [29] = "BV",
            [30] = "BR",
            [31] = "IO",
            [32] = "BN",
            [33] = "BG",
            [34] = "BF",
            [35] = "BI",
            [36] = "KH",
            [37] = "CM",
            [38] = "CA",
            [39] = "CV",
            [40] = "KY",
            [41] = "CF",
            [42] = "TD",
            [43] = "CL",
            [44] = "CN",
            [45] = "CX",
            [46] = "CC",
            [47] = "CO",
            [48] = "KM",
            [49] = "CG",
            [50] = "CD",
            [51] = "ZR",
            [52] = "CK",
            [53] = "CR",
            [54] = "CI",
            [55] = "HR",
            [56] = "CU",
            [57] = "CY",
            [58] = "CZ",
            [59] = "DK",
            [60] = "DJ",
            [61] = "DM",
            [62] = "DO",
            [63] = "TP",
            [64] = "EC",
            [65] = "EG",
            [66] = "SV",
            [67] = "GQ",
            [68] = "ER",
            [69] = "EE",
            [70] = "ET",
            [71] = "FK",
            [72] = "FO",
            [73] = "FJ",
            [74] = "FI",
            [75] = "FR",
            [76] = "FX",
            [77] = "GF",
            [78] = "PF",
            [79] = "TF",
            [80] = "GA",
            [81] = "GM",
            [82] = "GE",
            [83] = "DE",
            [84] = "GH",
            [85] = "GI",
            [86] = "GR",
            [87] = "GL",
            [88] = "GD",
            [89] = "GP",
            [90] = "GU",
            [91] = "GT",
            [92] = "GN",
            [93] = "GW",
            [94] = "GY",
            [95] = "HT",
            [96] = "HM",
            [97] = "HN",
            [98] = "HK",
            [99] = "HU",
            [100] = "IS",
            [101] = "IN",
            [102] = "ID",
            [103] = "IR",
            [104] = "IQ",
            [105] = "IE",
            [106] = "IL",
            [107] = "IT",
            [108] = "JM",
            [109] = "JP",
            [110] = "JO",
            [111] = "KZ",
            [112] = "KE",
            [113] = "KI",
            [114] = "KP",
            [116] = "KW",
            [117] = "KG",
            [118] = "LA",
            [119] = "LV",
            [120] = "LB",
            [121] = "LS",
            [122] = "LR",
            [123] = "LY",
            [124] = "LI",
            [125] = "LT",
            [126] = "LU",
            [127] = "MO",
            [128] = "MK",
            [129] = "MG",
            [130] = "MW",
            [131] = "MY",
            [132] = "MV",
            [133] = "ML",
            [134] = "MT",
            [135] = "MH",
            [136] = "MQ",
            [137] = "MR",
            [138] = "MU",
            [139] = "YT",
            [140] = "MX",
            [141] = "FM",
            [142] = "MD",
            [143] = "MC",
            [144] = "MN",
            [145] = "MS",
            [146] = "MA",
            [147] = "MZ",
            [148] = "MM",
            [149] = "NA",
            [150] = "NR",
            [151] = "NP",
            [152] = "NL",
            [153] = "AN",
            [154] = "NC",
            [155] = "NZ",
            [156] = "NI",
            [157] = "NE",
            [158] = "NG",
            [159] = "NU",
            [160] = "NF",
            [161] = "MP",
            [162] = "NO",
            [163] = "OM",
            [164] = "PK",
            [165] = "PW",
            [166] = "PA",
            [167] = "PG",
            [168] = "PY",
            [169] = "PE",
            [170] = "PH",
            [171] = "PN",
            [172] = "PL",
            [173] = "PT",
            [174] = "PR",
            [175] = "QA",
            [176] = "RE",
            [177] = "RO",
            [178] = "RU",
            [179] = "RW",
            [180] = "SH",
            [181] = "KN",
            [182] = "LC",
            [183] = "PM",
            [184] = "VC",
            [185] = "WS",
            [186] = "SM",
            [187] = "ST",
            [188] = "SA",
            [189] = "SN",
            [190] = "SC",
            [191] = "SL",
            [192] = "SG",
            [193] = "SK",
            [194] = "SI",
            [195] = "SB",
            [196] = "SO",
            [197] = "ZA",
            [199] = "ES",
            [200] = "LK",
            [201] = "SD",
            [202] = "SR",
            [203] = "SJ",
            [204] = "SZ",
            [205] = "SE",
            [206] = "CH",
            [207] = "SY",
            [208] = "TW",
            [209] = "TJ",
            [210] = "TZ",
            [211] = "TH",
            [212] = "TG",
            [213] = "TK",
            [214] = "TO",
            [215] = "TT",
            [216] = "TN",
            [217] = "TR",
            [218] = "TM",
            [219] = "TC",
            [220] = "TV",
            [221] = "UG",
            [222] = "UA",
            [223] = "AE",
            [224] = "GB",
            [225] = "US",
            [226] = "UM",
            [227] = "UY",
            [228] = "UZ",
            [229] = "VU",
            [230] = "VA",
            [231] = "VE",
            [232] = "VN",
            [233] = "VG",
            [234] = "VI",
            [235] = "WF",
            [236] = "EH",
            [237] = "YE",
            [238] = "YU",
            [239] = "ZM",
            [240] = "ZW",
            [241] = "ME",
            [242] = "GS",
            [243] = "TL",
            [244] = "KR",
            [245] = "AX",
            [246] = "GG",
            [247] = "JE",
            [248] = "IM",
            [249] = "PS",
            [250] = "RS",
            [251] = "BQ",
            [252] = "BL",
            [253] = "CW",
            [254] = "MF",
            [255] = "SS",
            [256] = "SX",
            [257] = "EU",
        };

        /// <summary>
        /// Returns the icon for a type. On the first request for either variant it creates and
        /// caches both the normal and the hover entries, so a later request for the other variant
        /// is a cache hit. A type outside the switch returns null and caches nothing, so every such
        /// call runs the switch again.
        /// </summary>
        public static Image GetInstrumentTypeImage(InstrumentTypeEnum instrumentType, bool isHovered, UiThread callingThread)
        {
            lock (locker)
            {
                var images = isHovered ? hoverImages : stateButtonImages;

                CachedBitmap lazyImage;

                if (images.TryGetValue(instrumentType, out lazyImage))
                {
                    // The cached entry gives the calling thread its own bitmap (GetBitmap) rather
                    // than one shared object.
                    return (Image)lazyImage.GetBitmap(callingThread);
                }

                string imagePath = null;
                string imagePathHover = null;

                switch (instrumentType)
                {
                    case InstrumentTypeEnum.CORPORATE:
                        imagePath = "components.instr_type.instr_type_COR.png";
                        imagePathHover = "components.instr_type.instr_type_hover_COR.png";
                        break;
                    case InstrumentTypeEnum.GENERAL:
                        imagePath = "components.instr_type.instr_type_CUS.png";
                        imagePathHover = "components.instr_type.instr_type_hover_CUS.png";
                        break;
                    case InstrumentTypeEnum.FUTURES:
                        imagePath = "components.instr_type.instr_type_FU.png";
                        imagePathHover = "components.instr_type.instr_type_hover_FU.png";
                        break;
                    case InstrumentTypeEnum.FORWARD:
                        imagePath = "components.instr_type.instr_type_FW.png";
                        imagePathHover = "components.instr_type.instr_type_hover_FW.png";
                        break;
                    case InstrumentTypeEnum.SPOT:
                        // SPOT uses the futures icons when CachedInstrument.IsFuturesSpotPanel is
                        // set at the first request. That choice is cached, so a later change of
                        // the flag does not change the icon.
                        if (CachedInstrument.IsFuturesSpotPanel)
                        {
                            imagePath = "components.instr_type.instr_type_FU.png";
                            imagePathHover = "components.instr_type.instr_type_hover_FU.png";
                        }
                        else
                        {
                            imagePath = "components.instr_type.instr_type_SPOT.png";
                            imagePathHover = "components.instr_type.instr_type_hover_SPOT.png";
                        }
                        break;
                    case InstrumentTypeEnum.SPREADBET:
                        imagePath = "components.instr_type.instr_type_SPB.png";
                        imagePathHover = "components.instr_type.instr_type_hover_SPB.png";
                        break;
                    case InstrumentTypeEnum.BOND:
                        imagePath = "components.instr_type.instr_type_BND.png";
                        imagePathHover = "components.instr_type.instr_type_hover_BND.png";
                        break;
                    case InstrumentTypeEnum.ETF:
                        imagePath = "components.instr_type.instr_type_ETF.png";
                        imagePathHover = "components.instr_type.instr_type_hover_ETF.png";
                        break;
                    case InstrumentTypeEnum.TBILL:
                        imagePath = "components.instr_type.instr_type_TB.png";
                        imagePathHover = "components.instr_type.instr_type_hover_TB.png";
                        break;
                    case InstrumentTypeEnum.OPTIONS:
                        imagePath = "components.instr_type.instr_type_OPT.png";
                        imagePathHover = "components.instr_type.instr_type_hover_OPT.png";
                        break;
                    case InstrumentTypeEnum.FOREX:
                        imagePath = "components.instr_type.instr_type_FX.png";
                        imagePathHover = "components.instr_type.instr_type_hover_FX.png";
                        break;
                    case InstrumentTypeEnum.CRYPTO_CCY:
                        imagePath = "components.instr_type.instr_type_CRY.png";
                        imagePathHover = "components.instr_type.instr_type_hover_CRY.png";
                        break;
                    case InstrumentTypeEnum.CFD:
                        imagePath = "components.instr_type.instr_type_CFD.png";
                        imagePathHover = "components.instr_type.instr_type_hover_CFD.png";
                        break;
                    case InstrumentTypeEnum.INDICES:
                        imagePath = "components.instr_type.instr_type_IND.png";
                        imagePathHover = "components.instr_type.instr_type_hover_IND.png";
                        break;
                    case InstrumentTypeEnum.EQUITIES:
                        imagePath = "components.instr_type.instr_type_EQ.png";
                        imagePathHover = "components.instr_type.instr_type_hover_EQ.png";
                        break;
                    case InstrumentTypeEnum.PORTFOLIO:
                        imagePath = "components.instr_type.instr_type_PFL.png";
                        imagePathHover = "components.instr_type.instr_type_hover_PFL.png";
                        break;
                }

                // Both variants are created even though only one is returned. For example, a first
                // call for FOREX with isHovered true caches instr_type_FX.png and
                // instr_type_hover_FX.png, then returns the hover bitmap.
                if (!string.IsNullOrEmpty(imagePath))
                {
                    Bitmap img = CreateTypeImage(instrumentType, imagePath, stateButtonImages, callingThread);
                    Bitmap imgHover = CreateTypeImage(instrumentType, imagePathHover, hoverImages, callingThread);
                    return isHovered ? imgHover : img;
                }

                return null;
            }
        }

        /// <summary>
        /// Looks up by OriginalInstrType, so a null instrument throws here.
        /// </summary>
        public static Image GetInstrumentTypeImageFor(IInstrument instrument, bool isHovered, UiThread callingThread)
        {
            return InstrumentImageCache.GetInstrumentTypeImage(instrument.OriginalInstrType, isHovered, callingThread);
        }

        /// <summary>
        /// This method does not take the lock. Two threads that miss the same id may each create a
        /// BitmapPair; TryAdd keeps the first, and the other caller still receives a bitmap from
        /// its own pair, which is not cached.
        /// </summary>
        public static Image GetCountryFlag(int countryId, UiThread callingThread)
        {
            CachedBitmap lazyImage;
            if (countriesDictionary.TryGetValue(countryId, out lazyImage))
            {
                return (Image)lazyImage.GetBitmap(callingThread);
            }

            string countryName;
            if (m_CountriesNamesDictionary.TryGetValue(countryId, out countryName))
            {
                lazyImage = new CachedBitmap($"components.countries.{countryName}.png");
                countriesDictionary.TryAdd(countryId, lazyImage);
                return (Image)lazyImage.GetBitmap(callingThread);
            }

            return null;
        }

        /// <summary>
        /// Returns null for an id with no entry in the table.
        /// </summary>
        public static string GetCountryCode(int countryId)
        {
            m_CountriesNamesDictionary.TryGetValue(countryId, out var countryName);
            return countryName;
        }

        /// <summary>
        /// Downloads the logo file if it is not on disk yet, then returns its path. If the download
        /// fails, the path still points to a file that does not exist, so callers must cope with
        /// that. An instrument with no logo address has no logo file: null.
        /// </summary>
        private static string LogoAddress(IInstrument instrument)
        {
            if (string.IsNullOrEmpty(instrument.LogoAddress))
            {
                return null;
            }

            // The file name holds a hash of the address. A changed LogoAddress therefore counts as
            // missing, and triggers a new download that first deletes the instrument's older
            // files.
            if (!LogoFileHelper.HasLogo(m_logosProvider, instrument))
            {
                LogoFileHelper.RefreshLogo(m_logosProvider, instrument);
            }

            return LogoFileHelper.GetLogoPath(m_logosProvider, instrument);
        }

        /// <summary>
        /// The default Size (0, 0) means natural size and goes to the one-argument loader. Any
        /// other size goes to the sized loader.
        /// </summary>
        private static Bitmap CreateBitmapImageFromFile(string key, Size size)
        {
            if (size == default(Size))
            {
                return AppResources.SvgBitmapLoader.Invoke(key);
            }
            else
            {
                return AppResources.SvgBitmapLoader2.Invoke(key, size);
            }
        }

        /// <summary>
        /// Draws a fallback logo as a square whose side is the smaller of width and height, with
        /// corners rounded by a fifth of that side and a font of half the side. For example, a size
        /// of 40x30 gives a 30x30 bitmap, a corner radius of 6 and a font size of 15. Both
        /// dimensions must be positive, because Bitmap rejects a zero side.
        /// </summary>
        private static Bitmap CreateLogo(IInstrument instrument, Size size)
        {
            string logoText;
            if (!string.IsNullOrEmpty(instrument.Description))
            {
                // The first character of Description is uppercased. Characters taken from
                // DisplayName are used as they are.
                logoText = string.Format("{0}", instrument.Description[0]).ToUpperInvariant();
            }
            else if (instrument.IsContiniousContract)
            {
                // Continuous contracts take the second character of DisplayName, so DisplayName
                // needs at least two characters here and at least one in the else branch.
                logoText = string.Format("{0}", instrument.DisplayName[1]);
            }
            else
            {
                logoText = string.Format("{0}", instrument.DisplayName[0]);
            }

            int minSize = Math.Min(size.Width, size.Height);

            // The bitmap goes to the caller, who owns it. Only the drawing objects are disposed
            // here.
            var bmp = new Bitmap(minSize, minSize);
            using (var graphics = Graphics.FromImage(bmp))
            using (Brush fontColor = new SolidBrush(ThemeProvider.Instance.ThemeColors.Colors.InstrumentLogoForegroundColor))
            using (Brush backColor = new SolidBrush(ThemeProvider.Instance.ThemeColors.Colors.InstrumentLogoBackgroundColor))
            using (var font = new Font(ThemeProvider.Instance.GetFonts().DrawingFontFamily, minSize / 2, FontStyle.Regular))
            {
                Rectangle rect = new Rectangle(0, 0, minSize, minSize);

                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                graphics.FillRoundedRectangle(backColor, rect, rect.Height / 5);

                graphics.DrawString(logoText, font, fontColor, rect, sf);
                return bmp;
            }
        }

        /// <summary>
        /// Caches a new BitmapPair for the path and returns the caller's bitmap from it. TryAdd
        /// leaves an existing entry in place, so if the key is already present, the returned bitmap
        /// comes from a pair that is not the cached one.
        /// </summary>
        internal static Bitmap CreateTypeImage(InstrumentTypeEnum instrType, string imagePath, ConcurrentDictionary<InstrumentTypeEnum, CachedBitmap> images, UiThread callingThread)
        {
            CachedBitmap lazyImage = new CachedBitmap(imagePath);
            images.TryAdd(instrType, lazyImage);
            return lazyImage.GetBitmap(callingThread);
        }

        #region Logos support

        /// <summary>
        /// Keyed by TradableId rather than by address. Once a logo is cached, it stays even if the
        /// instrument's LogoAddress changes.
        /// </summary>
        private static System.Collections.Concurrent.ConcurrentDictionary<string, CachedBitmap> logosBitmaps = new System.Collections.Concurrent.ConcurrentDictionary<string, CachedBitmap>();

        /// <summary>
        /// Returns null when there is no logo address or no file exists after the download attempt.
        /// A null result is not cached, so the next call tries again, including another download.
        /// </summary>
        public static Image GetInstrumentLogo(IInstrument instrument, UiThread callingThread)
        {
            lock (locker)
            {
                CachedBitmap lazyImage;
                if (logosBitmaps.TryGetValue(instrument.TradableId, out lazyImage))
                {
                    return (Image)lazyImage.GetBitmap(callingThread);
                }

                string logoImage = LogoAddress(instrument);

                // HasLogo is checked again because LogoAddress returns the path whether or not the
                // download produced a file.
                if (!string.IsNullOrEmpty(logoImage) && LogoFileHelper.HasLogo(m_logosProvider, instrument))
                {
                    // This pair is built from a bitmap already loaded at natural size, whereas the
                    // type icons are built from a resource path.
                    CachedBitmap img = new CachedBitmap(CreateBitmapImageFromFile(logoImage, new Size()));
                    logosBitmaps.TryAdd(instrument.TradableId, img);
                    return (Image)img.GetBitmap(callingThread);
                }

                return null;
            }
        }

        /// <summary>
        /// Nothing here is cached and the lock is not taken, so every call loads or draws a new
        /// bitmap of the requested size. The drawn fallback is used when there is no address or the
        /// loader returns null.
        /// </summary>
        public static Image GetInstrumentLogoOfSize(IInstrument instrument, Size size)
        {
            string logoImage = LogoAddress(instrument);
            Bitmap img = !string.IsNullOrEmpty(logoImage) ? CreateBitmapImageFromFile(logoImage, size) : null;
            if (img == null)
            {
                img = CreateLogo(instrument, size);
            }
            return img;
        }

        #endregion
    }
}
