/*
 * Holds tooltip content for display: the constructor stores a header, text and style once in
 * read-only fields, and the getters return them unchanged. Localize does nothing, so the text
 * stays as it was passed in.
 */
using ITooltip = Resources.ITooltipData;
using TooltipStyle = Resources.TooltipType;

namespace App.Tooltips
{
    /////////////////////////////////////////////////////////////////////////
    /// Текст
	public class TooltipData
        :    ITooltip, ILocalizable
    {
        private readonly string _header;
        private readonly string _text;
        private readonly TooltipStyle _type;
        private readonly object _tag;

        #region // Constructor
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="header">Заголовок</param>
        public TooltipData (string header, string text, TooltipStyle type, object tag = null)
        {
            _header = header;
            _text = text;
            _type = type;
            _tag = tag;
        }
        #endregion // Constructor

        #region // Interface member
        public string GetHeader() { return _header; }
        public string GetText() { return _text; }

        public TooltipStyle TooltipType { get { return _type; } }
        /// <summary>
        /// Returns the same stored style as TooltipType, so the drawing style can never differ from
        /// the tooltip type here.
        /// </summary>
        public TooltipStyle TooltipDrawType { get { return _type; } }

        /// <summary>
        /// The body is empty, so calling this never rewrites the header or the text.
        /// </summary>
        public void Localize()
        {
        }
        #endregion // Interface method
    }
}
