using System.Drawing;

namespace Charting
{
    /// <summary>
    /// The names the send-by-mail dialog and the bug report screen use for the mailer.
    /// </summary>
    public partial class SmtpMailer
    {
        public static SmtpMailer Current() { return Instance; }
    }

    public partial class EmailMessage
    {
    }
}
