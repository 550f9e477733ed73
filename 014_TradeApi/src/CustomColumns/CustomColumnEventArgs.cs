/*
 * Event data that carries one custom column cell action type, fixed at construction; only this
 * assembly can create instances.
 */
using System;
using CellActionType = Runtime.Script.CustomColumnCellActionType;

namespace TradeApi.CustomColumns
{
    public class CustomColumnEventArgs : EventArgs
    {
        public CellActionType CellActionType { get; private set; }

        internal CustomColumnEventArgs(CellActionType cellActionType)
        {
            this.CellActionType = cellActionType;
        }

    }
}
