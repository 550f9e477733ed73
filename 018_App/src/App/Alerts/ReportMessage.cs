/*
 * Message with a session id, a title, a domain, two names and a raw byte array named
 * last_cert_md5; the constructor sets Code to 99.
 */
using com.TalnoNor.Trading.message;

namespace App.Alerts
{
    public class ReportMessage : Message
    {
        public long session;
        public string Title;
        public string domain;
        public string name;
        public byte[] last_cert_md5;
        public string alt_name;
        public ReportMessage() { Code = 99; }
    }
}
