/*
 * Represents one instrument-type entry in a carousel list. It holds the type, a count, a selection
 * flag and, for every type except UNKNOWN, a normal and a hover image fetched once in the
 * constructor. Text supplies the display label, which CompareTo uses for ordering, while Equals
 * matches items by type alone. GetBrush goes through GetStateBrush, which uses a per-type theme
 * brush only for a selected item of a known type. Brushes are read from the current theme on each
 * call rather than stored on the item.
 */
namespace Carousel;

using System;
using System.Drawing;
using Themes;
using Items;
using LorbeVik.Cache.Instruments;

/// <summary>
/// List item for one instrument type, with the image, brush, label, ordering and equality that the
/// list interfaces ask of it.
/// </summary>
internal class CarouselInstrumentItem : IListItem<InstrumentTypeEnum>, IComparable<IListItem<InstrumentTypeEnum>>, IEquatable<IListItem<InstrumentTypeEnum>>, ITypedItem<InstrumentTypeEnum>
{
    private const int LineThickness = 2;
    /// <summary>
    /// Left null for UNKNOWN, because the constructor loads images only for known types, so
    /// GetImage returns null for that item.
    /// </summary>
    private Image _image;
    private Image _hoverImage;
    private InstrumentTypeEnum _type;
    private bool _selected;

    public InstrumentTypeEnum Type
    {
        get
        {
            return _type;
        }
        private set
        {
            _type = value;
        }
    }

    /// <summary>
    /// Starts at 1 from the constructor; the setter accepts any int without a range check.
    /// </summary>
    public int Count
    {
        get
        {
            return _count;
        }
        set
        {
            _count = value;
        }
    }

    /// <summary>
    /// Computed on every read rather than stored: UNKNOWN gets the translated "All" label and any
    /// other type gets its category name from the utility lookup.
    /// </summary>
    public string Text
    {
        get
        {
            if (Type.Equals(InstrumentTypeEnum.UNKNOWN))
            {
                return Charting.Localization2.Translate("panel.tradingIdeasV2.CarouselControl.All");
            }
            return com.TalnoNor.Trading.util.Utils.GetInstrumentCategory(Type, false);
        }
    }

    public bool Selected
    {
        get
        {
            return _selected;
        }
        set
        {
            _selected = value;
        }
    }

    /// <summary>
    /// Fixed at 2, the same value as the LineThickness constant.
    /// </summary>
    public int SelectedLineThickness
    {
        get
        {
            return 2;
        }
    }

    /// <summary>
    /// Count starts at 1 and both images are requested at the UI scale mode, first with the hover
    /// flag false and then true.
    /// </summary>
    public CarouselInstrumentItem(InstrumentTypeEnum type)
    {
        _count = 1;
        // Type must be assigned before the check below, since that check reads the property.
        Type = type;
        if (!Type.Equals(InstrumentTypeEnum.UNKNOWN))
        {
            _image = App.Rendering.InstrumentImageCache.GetInstrumentTypeImage(Type, false, App.Runtime.ScaleMode.UI);
            _hoverImage = App.Rendering.InstrumentImageCache.GetInstrumentTypeImage(Type, true, App.Runtime.ScaleMode.UI);
        }
    }

    private int _count;

    /// <summary>
    /// Picks between the two images cached at construction, for example isHovered true returns
    /// _hoverImage; for UNKNOWN both choices are null.
    /// </summary>
    public Image GetImage(bool isHovered)
    {
        if (!isHovered)
        {
            return _image;
        }
        return _hoverImage;
    }

    public Brush GetBrush(bool isSelected, bool isHovered)
    {
        return GetStateBrush(Type, isSelected, isHovered);
    }

    /// <summary>
    /// Orders items by their Text labels using string.CompareTo, which compares by the current
    /// culture. A null argument, or an item of another IListItem implementation, gives 0, so such
    /// items rank level with this one.
    /// </summary>
    public int CompareTo(IListItem<InstrumentTypeEnum> other)
    {
        if (other != null)
        {
            CarouselInstrumentItem a = other as CarouselInstrumentItem;
            if (a != null)
            {
                return Text.CompareTo(a.Text);
            }
        }
        return 0;
    }

    /// <summary>
    /// Two carousel items are equal when their Type values match, whatever their Count or Selected
    /// state. Null, or another IListItem implementation, gives false.
    /// </summary>
    public bool Equals(IListItem<InstrumentTypeEnum> other)
    {
        if (other != null)
        {
            CarouselInstrumentItem a = other as CarouselInstrumentItem;
            if (a != null)
            {
                return a.Type == Type;
            }
        }
        return false;
    }

    /// <summary>
    /// Only a selected item with a known type gets a type-specific brush. A selected UNKNOWN item,
    /// and every unselected item, falls through to the theme's item brush. Both of those branches
    /// return ItemBrush(), so for these items hovering does not change the brush.
    /// </summary>
    private static Brush GetStateBrush(InstrumentTypeEnum type, bool isSelected, bool isHovered)
    {
        if (isSelected && !type.Equals(InstrumentTypeEnum.UNKNOWN))
        {
            return GetTypeBrush(type, isHovered);
        }
        if (!isHovered)
        {
            return ThemeManager.GetCurrent().ActiveTheme.Brushes.ItemBrush();
        }
        return ThemeManager.GetCurrent().ActiveTheme.Brushes.ItemBrush();
    }

    /// <summary>
    /// Maps each listed type to a pair of theme brushes and uses isHovered to choose between them,
    /// for example Currency with isHovered false gives the Forex default brush. Energy and FUTURES
    /// share the futures pair.
    /// </summary>
    private static Brush GetTypeBrush(InstrumentTypeEnum type, bool isHovered)
    {
        switch (type)
        {
            case InstrumentTypeEnum.Currency:
            {
                if (!isHovered)
                {
                    return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselForexDefaultBrush;
                }
                return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselForexHoveredBrush;
            }
            case InstrumentTypeEnum.Metal:
            {
                if (!isHovered)
                {
                    return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselSpotDefaultBrush;
                }
                return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselSpotHoveredBrush;
            }
            case InstrumentTypeEnum.INDICES:
            {
                if (!isHovered)
                {
                    return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselIndicesDefaultBrush;
                }
                return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselIndicesHoveredBrush;
            }
            case InstrumentTypeEnum.CFD:
            {
                if (!isHovered)
                {
                    return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselCfdDefaultBrush;
                }
                return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselCfdHoveredBrush;
            }
            case InstrumentTypeEnum.EQUITIES:
            {
                if (!isHovered)
                {
                    return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselEquitiesDefaultBrush;
                }
                return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselEquitiesHoveredBrush;
            }
            case InstrumentTypeEnum.CRYPTO_CCY:
            {
                if (!isHovered)
                {
                    return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselCryDefaultBrush;
                }
                return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselCryHoveredBrush;
            }
            case InstrumentTypeEnum.Energy:
            {
                if (!isHovered)
                {
                    return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselFuturesDefaultBrush;
                }
                return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselFuturesHoveredBrush;
            }
            case InstrumentTypeEnum.OPTIONS:
            {
                if (!isHovered)
                {
                    return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselOptionsDefaultBrush;
                }
                return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselOptionsHoveredBrush;
            }
            case InstrumentTypeEnum.BOND:
            {
                if (!isHovered)
                {
                    return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselBondDefaultBrush;
                }
                return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselBondHoveredBrush;
            }
            case InstrumentTypeEnum.FORWARD:
            {
                if (!isHovered)
                {
                    return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselForwardDefaultBrush;
                }
                return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselForwardHoveredBrush;
            }
            case InstrumentTypeEnum.FUTURES:
            {
                if (!isHovered)
                {
                    return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselFuturesDefaultBrush;
                }
                return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselFuturesHoveredBrush;
            }
            case InstrumentTypeEnum.Spread:
            {
                if (!isHovered)
                {
                    return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselSbDefaultBrush;
                }
                return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselSbHoveredBrush;
            }
            case InstrumentTypeEnum.Combination:
            {
                if (!isHovered)
                {
                    return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselPflDefaultBrush;
                }
                return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselPflHoveredBrush;
            }
            case InstrumentTypeEnum.FUND:
            {
                if (!isHovered)
                {
                    return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselEtfDefaultBrush;
                }
                return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselEtfHoveredBrush;
            }
        }
        // Reached for any type that no case above matches, such as UNKNOWN, which then gets the
        // corporate brush pair; GetStateBrush never passes UNKNOWN here.
        if (!isHovered)
        {
            return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselCorporateDefaultBrush;
        }
        return ThemeManager.GetCurrent().ActiveTheme.Brushes.TradingIdeaCarouselCorporateHoveredBrush;
    }
}
