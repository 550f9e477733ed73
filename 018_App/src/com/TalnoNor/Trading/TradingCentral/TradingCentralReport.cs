/*
 * Describes the XML layout of Trading Central replies for XmlSerializer. The items root holds
 * article elements, each a report whose analysis content has a header and a story. The header's
 * option element carries the chart data, such as levels, expected moves, period and indicator
 * readings.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace com.TalnoNor.Trading.TradingCentral
{
    /// <summary>
    /// Класс, описывающий структуру данных по запросу
    /// </summary>
    [Serializable]
    [XmlRoot("items")]
    public class ReportCollection
    {
        /// <summary>
        /// Each article element directly under items becomes one entry; there is no wrapper
        /// element.
        /// </summary>
        [XmlElement("article")]
        public Report[] Reports;
    }

    /// <summary>
    /// Информация, соответствующая одному инструменту Trading Central
    /// </summary>
    [Serializable, XmlRoot("article")]
    public class Report
    {
        /// <summary>
        /// Parsed as an unsigned number, so text that is not a non-negative integer makes the whole
        /// deserialization fail.
        /// </summary>
        [XmlAttribute("id")]
        public uint Id;

        [XmlAttribute("status")]
        public string Status;

        [XmlElement("analysis")]
        public Analysis Analysis;
    }

    [Serializable, XmlRoot("analysis")]
    public class Analysis
    {
        [XmlAttribute("type")]
        public string Type;

        [XmlElement("content")]
        public Content Content;
    }

    [Serializable, XmlRoot("content")]
    public class Content
    {
        [XmlElement("header")]
        public Header Header;

        [XmlElement("story")]
        public Story Story;
    }

    [Serializable, XmlRoot("header")]
    public class Header
    {
        /// <summary>
        /// Date and hour stay as raw strings and are not parsed here.
        /// </summary>
        [XmlElement("date")]
        public string Date;

        [XmlElement("hour")]
        public string Hour;

        [XmlElement("author")]
        public string Author;

        [XmlElement("media")]
        public Media Media;

        [XmlElement("country")]
        public string Country;

        [XmlElement("name")]
        public string Name;

        [XmlElement("product")]
        public string Product;

        [XmlElement("term")]
        public string Term;

        [XmlElement("option")]
        public Option Option;
    }

    [Serializable, XmlRoot("media")]
    public class Media
    {
        [XmlAttribute("type")]
        public string Type;

        /// <summary>
        /// The element's text becomes Link, while its type attribute goes to Type.
        /// </summary>
        [XmlText]
        public string Link;
    }

    /// <summary>
    /// Параметры графика
    /// </summary>
    [Serializable, XmlRoot("option")]
    public class Option
    {
        /// <summary>
        /// Repeated watch elements inside option collect into this array in document order.
        /// </summary>
        [XmlElement("watch")]
        public Watch[] Watch;

        // Ожидаемые результаты (в пунктах)
        [XmlElement("expectedmove1_absolute", IsNullable = true)]
        public decimal? ExpectedMove1_Absolute;

        /// <summary>
        /// Like the other nullable fields in this class, stays null when the element is absent or
        /// marked nil.
        /// </summary>
        [XmlElement("expectedmove2_absolute", IsNullable = true)]
        public decimal? ExpectedMove2_Absolute;

        // Ожидаемые результаты (в пипсах)
        [XmlElement("expectedmove1_pips", IsNullable = true)]
        public int? ExpectedMove1_Pips;

        [XmlElement("expectedmove2_pips", IsNullable = true)]
        public int? ExpectedMove2_Pips;

        // Ожидаемые результаты (в процентах)
        [XmlElement("expectedmove1_percent", IsNullable = true)]
        public decimal? ExpectedMove1_Percent;

        [XmlElement("expectedmove2_percent", IsNullable = true)]
        public decimal? ExpectedMove2_Percent;

        /// <summary>
        /// Levels use non-nullable decimals, so a missing child element leaves 0, which cannot be
        /// told apart from a real 0.
        /// </summary>
        [XmlElement("chartlevels")]
        public ChartLevels Chartlevels;

        // информация о периоде unit может принимать следующие значения:
        //  M1-min, M5-min, H1- Часов, H4-Часов, D-дней, W-недели
        [XmlElement("period_unit")]
        public string PeriodUnit;

        [XmlElement("period_unit_count", IsNullable = true)]
        public int? PeriodUnitCount;

        /// <summary>
        /// Trend, volatility, momentum and strength each map repeated elements of one name to an
        /// array of type and integer value pairs.
        /// </summary>
        [XmlElement("trend")]
        public Trend[] Trends;

        [XmlElement("volatility")]
        public Volatility[] Volatilities;

        [XmlElement("momentum")]
        public Momentum[] Momentums;

        [XmlElement("strength")]
        public Strength[] Strengths;

        // Описание свечей
        [XmlElement("candlestick")]
        public string CandleStickName;

        /// <summary>
        /// Nullable here, unlike ChartLevels.Last, so an absent value stays null.
        /// </summary>
        [XmlElement("last", IsNullable = true)]
        public decimal? Last;

        [XmlElement("invalidation", IsNullable = true)]
        public decimal? Invalidation;
    }

    /// <summary>
    /// Описание направления
    /// </summary>
    [Serializable, XmlRoot("watch")]
    public class Watch
    {
        [XmlAttribute("type")]
        public string Type;

        [XmlText]
        public int Value;
    }

    /// <summary>
    /// Уровни графика
    /// </summary>
    [Serializable, XmlRoot("chartlevels")]
    public class ChartLevels
    {
        /// <summary>
        /// All eight levels are parsed as decimals; element text that is not a number fails the
        /// whole parse.
        /// </summary>
        [XmlElement("resistance1")]
        public decimal Resistance1;

        [XmlElement("resistance2")]
        public decimal Resistance2;

        [XmlElement("resistance3")]
        public decimal Resistance3;

        [XmlElement("support1")]
        public decimal Support1;

        [XmlElement("support2")]
        public decimal Support2;

        [XmlElement("support3")]
        public decimal Support3;

        [XmlElement("last")]
        public decimal Last;

        [XmlElement("pivot")]
        public decimal Pivot;
    }

    [Serializable, XmlRoot("story")]
    public class Story
    {
        [XmlAttribute("lang")]
        public string Lang;

        [XmlElement("keywords")]
        public string Keywords;

        [XmlElement("title")]
        public string Title;

        [XmlElement("summary")]
        public string Summary;

        /// <summary>
        /// Backing field, filled only through the Paragraph setter.
        /// </summary>
        private string[] _paragraph;

        /// <summary>
        /// For example, paragraphs "Intro", "" and "Body" are stored as "Intro" and "Body", so
        /// readers of this property get no empty entries.
        /// </summary>
        [XmlElement("paragraph")]
        public string[] Paragraph
        {
            get
            {
                return _paragraph;
            }
            set
            {
                // Assigning null keeps null; otherwise empty paragraphs are filtered out.
                _paragraph = value == null ? null : value.Where((str) => !string.IsNullOrEmpty(str)).ToArray();
            }
        }
    }

    [Serializable, XmlRoot("trend")]
    public class Trend
    {
        [XmlAttribute("type")]
        public string Type;

        /// <summary>
        /// Read from the element text as an integer, so a value such as 1.5 fails deserialization.
        /// The same holds for the other type and value classes.
        /// </summary>
        [XmlText]
        public int Value;
    }

    [Serializable, XmlRoot("volatility")]
    public class Volatility
    {
        [XmlAttribute("type")]
        public string Type;

        [XmlText]
        public int Value;
    }

    [Serializable, XmlRoot("momentum")]
    public class Momentum
    {
        [XmlAttribute("type")]
        public string Type;

        [XmlText]
        public int Value;
    }

    [Serializable, XmlRoot("strength")]
    public class Strength
    {
        [XmlAttribute("type")]
        public string Type;

        [XmlText]
        public int Value;
    }
}
