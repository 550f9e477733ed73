using System;
using System.Windows.Forms;

namespace TradingIdeas2
{
    partial class TradingIdeaCommentControl
    {
        private bool isUpdating;
        private String guid;
        private Signals.TradingIdea signal;
        private CommentPanel commentPanel;
    }
}
