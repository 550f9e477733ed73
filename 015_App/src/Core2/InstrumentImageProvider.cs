using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using LorbeVik.Cache.Instruments;

namespace Core2
{
    /// <summary>
    /// The instrument pictures the symbol lookups, the account rows and the account widget show: the
    /// instrument type's badge (the theme's "components.instr_type.instr_type_CODE.png", its hover
    /// variant "instr_type_hover_CODE.png"; CODE is the type's short name: FX, EQ, FU, OPT ...) and the
    /// country flag. A picture the theme does not have is a blank (transparent) placeholder of the
    /// asked size; a badge the theme lacks is drawn as the type's short name in a rounded frame.
    /// The flags' country codes are not known here, so a flag is always the placeholder.
    /// </summary>
    public static class InstrumentImageProvider
    {
        private const int SmallWidth = 16;

        /// <summary>The blank pictures handed out for what the theme lacks (one per size, shared).</summary>
        private static readonly Image BlankIcon = new Bitmap(SmallWidth, SmallWidth);
        private static readonly Image BlankFlag = new Bitmap(SmallWidth, SmallWidth * 3 / 4);

        /// <summary>The type's short name as the theme's type badges are named; null for a type with no badge.</summary>
        private static string GetTypeCode(InstrumentTypeEnum type)
        {
            switch (type)
            {
                case InstrumentTypeEnum.GENERAL: return "CUS";
                case InstrumentTypeEnum.FOREX: return "FX";
                case InstrumentTypeEnum.EQUITIES: return "EQ";
                case InstrumentTypeEnum.FUTURES: return "FU";
                case InstrumentTypeEnum.OPTIONS: return "OPT";
                case InstrumentTypeEnum.CFD_INDEX:
                case InstrumentTypeEnum.CFD_FUTURES: return "CFD";
                case InstrumentTypeEnum.FORWARD: return "FW";
                case InstrumentTypeEnum.INDICES: return "IND";
                case InstrumentTypeEnum.PORTFOLIO: return "PFL";
                case InstrumentTypeEnum.CRYPTO_CCY: return "CRY";
                case InstrumentTypeEnum.SPREADBET: return "SPB";
                case InstrumentTypeEnum.BOND: return "BND";
                case InstrumentTypeEnum.ETF: return "ETF";
                case InstrumentTypeEnum.TBILL: return "TB";
                case InstrumentTypeEnum.SPOT: return "SPOT";
                case InstrumentTypeEnum.CORPORATE: return "COR";
                default: return null;
            }
        }

        private static Image GetTypeImage(InstrumentTypeEnum type, bool isHovered)
        {
            string code = GetTypeCode(type);
            if (code == null)
            {
                return null;
            }
            string path = isHovered ? "components.instr_type.instr_type_hover_" + code + ".png" : "components.instr_type.instr_type_" + code + ".png";
            return AppContext2.Current2().ThemeColors.GetBitmap(path, false);
        }

        private static Image Scale(Image image, int width)
        {
            if (image == null)
            {
                return BlankIcon;
            }
            if (image.Width == width)
            {
                return image;
            }
            int height = System.Math.Max(1, image.Height * width / System.Math.Max(1, image.Width));
            return new Bitmap(image, width, height);
        }

        /// <summary>The type badge of an instrument type, 16 px wide.</summary>
        public static Image GetIconSmallAsImage(InstrumentTypeEnum type, bool isHovered, StretchStyle style)
        {
            return Scale(GetTypeImage(type, isHovered), SmallWidth);
        }

        /// <summary>The type badge of an instrument (CFD instruments show the CFD badge), 16 px wide.</summary>
        public static Image GetIconSmallAsImage(Trading.Orders.IInstrument instrument, bool isHovered, StretchStyle style)
        {
            return GetIconSmallAsImage(GetDisplayType(instrument), isHovered, style);
        }

        /// <summary>The type badge of an instrument at the theme's size.</summary>
        public static Image GetInstrumentImage(Trading.Orders.IInstrument instrument, bool isHovered, SvgColorType colorType)
        {
            Image image = instrument != null ? GetTypeImage(GetDisplayType(instrument), isHovered) : null;
            return image ?? BlankIcon;
        }

        /// <summary>The flag of a country id, 16 px wide.</summary>
        public static Image GetFlagImage(int countryId, StretchStyle style)
        {
            return BlankFlag;
        }

        /// <summary>
        /// The pictures of the instrument categories of a country at that size: like the flags, no pictures by
        /// country are known here, so none.
        /// </summary>
        public static List<Image> GetCategoryImageTypes(int countryId, InstrumentImageSize size)
        {
            return new List<Image>();
        }

        /// <summary>
        /// The name of a country id; like the flags, no countries by id are known here, so null (the callers show
        /// their "N/A" text or nothing for an unknown country).
        /// </summary>
        public static string GetCountryName(int countryId)
        {
            return null;
        }

        /// <summary>The flag of the instrument's country, 16 px wide.</summary>
        public static Image GetFlagCountry(Trading.Orders.IInstrument instrument, bool isHovered, InstrumentImageSize size)
        {
            return GetFlagImage(instrument != null ? instrument.CountryId : 0, StretchStyle.width16);
        }

        /// <summary>
        /// Draws the type badge into the rectangle: the theme's badge picture, or else the type's short
        /// name centred in a rounded frame, in the given brushes (null: the theme's label colour).
        /// </summary>
        public static void DrawInstrumentType(Graphics gr, Rectangle bounds, InstrumentTypeEnum type, Brush frameBrush, Brush textBrush)
        {
            Image image = GetTypeImage(type, false);
            if (image != null)
            {
                gr.DrawImage(image, bounds);
                return;
            }
            string code = GetTypeCode(type);
            if (code == null)
            {
                return;
            }
            Color labelColor = AppContext2.Current2().ThemeColors.Colors.LabelForeColor;
            using (var defaultBrush = new SolidBrush(labelColor))
            using (var pen = new Pen(frameBrush ?? defaultBrush))
            using (var path = AppHost.AppContext2.CreateRoundedPath(new Rectangle(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1), 3, CornerType.All, false))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            using (var font = new Font(FontFamily.GenericSansSerif, 6.5f))
            {
                SmoothingMode mode = gr.SmoothingMode;
                gr.SmoothingMode = SmoothingMode.AntiAlias;
                gr.DrawPath(pen, path);
                gr.SmoothingMode = mode;
                gr.DrawString(code, font, textBrush ?? defaultBrush, bounds, format);
            }
        }

        private static InstrumentTypeEnum GetDisplayType(Trading.Orders.IInstrument instrument)
        {
            return instrument.IsCfd ? InstrumentTypeEnum.CFD_INDEX : instrument.InstrType;
        }
    }
}
