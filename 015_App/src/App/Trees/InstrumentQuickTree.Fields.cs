using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls;
using Controls2;
using App.Shared;

namespace App.Trees
{
    partial class InstrumentQuickTree
    {
        private bool isInstrumentDefaultsMode;

        // The header column whose image button the pointer is over (hovered while the pointer stays
        // inside its bounds), the one captured before the last move (set back to normal once the
        // pointer leaves it) and the tree's mouse state. This tree draws no header columns of its
        // own, so none is captured unless a derived tree sets one.
        private CapturedColumn fOldCapturedColumn;
        private CapturedColumn fRestoreColumn;
        private readonly MouseState fMouseState = new MouseState();

        /// <summary>A header column the pointer captured: its wrapper holds the column's image button.</summary>
        private sealed class CapturedColumn
        {
            public ColumnWrapper wrp;
        }

        private sealed class ColumnWrapper
        {
            public NodeButton ImgButton;
        }

        private sealed class MouseState
        {
            /// <summary>The pointer moved over a captured column since the last press.</summary>
            public bool IsMoving;
        }
    }
}
