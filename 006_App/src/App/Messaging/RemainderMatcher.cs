/*
 * Waits until the position behind OrderNumber has shrunk to a given remaining quantity, or until a
 * commented order dialog about it arrives. A position message for the order both decides the match
 * and stores its close, open and position ids, so that later dialogs bound to any of those ids are
 * recognised. Open order messages never match, and every other message type goes to the base
 * rules.
 */
namespace App.Messaging
{
    using com.TalnoNor.Trading.message;

    internal class RemainderMatcher : OrderMatcher
    {
        private double remainQuantity;
        private string closeOrderId;
        private string openOrderId;
        private string positionId;

        internal RemainderMatcher(double remainQuantity)
        {
            this.remainQuantity = remainQuantity;
        }

        public override bool Matches(Message message, out string comment)
        {
            comment = "";
            if (message is OpenOrderMessage)
            {
                return false;
            }
            string str = this.OrderNumber.ToString();
            if (message is ClosePositionMessage)
            {
                return (((ClosePositionMessage) message).Id == str);
            }
            if (message is PositionMessage)
            {
                if ((((PositionMessage) message).CloseOrderId == str) || ((((PositionMessage) message).OpenOrderId == str) || (((PositionMessage) message).PositionId == str)))
                {
                    this.closeOrderId = ((PositionMessage) message).CloseOrderId;
                    this.openOrderId = ((PositionMessage) message).OpenOrderId;
                    this.positionId = ((PositionMessage) message).PositionId;
                    // With remainQuantity 0, a position with Amount 0.5 keeps the wait going and
                    // one with Amount 0 matches.
                    return (((PositionMessage) message).Amount <= this.remainQuantity);
                }
                return false;
            }
            if (message is OrderDialogMessage)
            {
                if (((((OrderDialogMessage) message).BoundToOrderId == str) || (((OrderDialogMessage) message).BoundToOrderId == this.closeOrderId)) || ((((OrderDialogMessage) message).BoundToOrderId == this.openOrderId) || (((OrderDialogMessage) message).BoundToOrderId == this.positionId)))
                {
                    // A dialog with this comment never matches, and neither does one with no
                    // comment.
                    if (((OrderDialogMessage) message).Comment == "Removed by server")
                    {
                        return false;
                    }
                    return !string.IsNullOrEmpty(((OrderDialogMessage) message).Comment);
                }
                return false;
            }
            return base.Matches(message, out comment);
        }
    }
}
