using System;
using System.Windows.Forms;
using TradingIdeaInfo = global::TradingIdeas.TradingSignal;

namespace TradingIdeas2
{
    partial class TradingIdeaCommentControl
    {
        private bool isUpdating;
        private String guid;
        private TradingIdeaInfo signal;
        private CommentPanel commentPanel;

        /// <summary>Raised after the comment's height changed (expanded, collapsed or re-measured).</summary>
        public event Action HeightChanged;
    }
}
