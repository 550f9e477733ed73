/*
 * Holds the sequence number and status text copied from the latest StatusMessage passed to Update.
 */
using hr;

namespace Trading.Orders
{
    public class StatusSnapshot
    {
        public long Sequence;
        public string Status;

        public void Update(StatusMessage message)
        {
            Sequence = message.Sequence;
            Status = message.Status;
        }
    }
}
