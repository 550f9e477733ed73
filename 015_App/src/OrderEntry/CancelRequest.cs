namespace OrderEntry
{
    /// <summary>
    /// The cancel token of an order operation shown in a dialog or an order entry: while the
    /// request is pending (sent, no answer yet) the deal confirmation is active and the user may
    /// still cancel it. Every change of the pending state is reported to the cancel action; the end
    /// of the request to the completed handlers.
    /// </summary>
    public class CancelRequest
    {
        private bool pending;
        private RefreshHandler cancelAction;
        private RefreshHandler completedHandlers;

        /// <summary>Set when the user cancelled the pending request.</summary>
        public bool IsCancelled { get; set; }

        /// <summary>Set when the user confirmed the cancel while the deal confirmation was active.</summary>
        public bool CancelConfirmed { get; set; }

        /// <summary>Set when a modification was asked for while the request was active.</summary>
        public bool ModifyRequested { get; set; }

        /// <summary>Set once the answer to the request has been handled.</summary>
        public bool Handled { get; set; }

        /// <summary>
        /// The callback told of every change of the pending state.
        /// </summary>
        public void SetCancelAction(RefreshHandler action)
        {
            cancelAction = action;
        }

        public void SetCompletedHandler(RefreshHandler handler)
        {
            completedHandlers += handler;
        }

        public void RemoveRefreshHandler(RefreshHandler handler)
        {
            completedHandlers -= handler;
            cancelAction -= handler;
        }

        public void SetPending(bool value)
        {
            if (pending == value)
            {
                return;
            }
            pending = value;
            cancelAction?.Invoke();
            if (!value)
            {
                completedHandlers?.Invoke();
            }
        }

        /// <summary>The request is pending.</summary>
        public bool IsActive()
        {
            return pending;
        }

        /// <summary>The deal confirmation is shown: the request is pending and not yet handled.</summary>
        public bool ConfirmDealActive()
        {
            return pending && !Handled;
        }

        /// <summary>The pending request can still be cancelled.</summary>
        public bool CanCancel()
        {
            return pending && !IsCancelled && !Handled;
        }
    }
}
