using System.Drawing;

namespace Charting
{
    /// <summary>
    /// The names the send-by-mail dialog and the bug report screen use for the mailer.
    /// </summary>
    public partial class SmtpMailer
    {
        public static SmtpMailer Current() { return Instance; }

        public static SmtpMailer Current2() { return Instance; }
    }

    public partial class EmailMessage
    {
        public string[] Recipients
        {
            get { return Addresses; }
            set { Addresses = value; }
        }

        public string[] Attachments
        {
            get { return ImagePaths; }
            set { ImagePaths = value; }
        }

        /// <summary>The images go as attached files rather than embedded in the body (AttachImages).</summary>
        public bool AsFile
        {
            get { return AttachImages; }
            set { AttachImages = value; }
        }
    }
}
