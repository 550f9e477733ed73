using com.TalnoNor.Trading.Util.FullLogs;
using Serialization;

namespace App.Content2
{
    /// <summary>
    /// One log message with its timestamp, direction, size and connection details.
    /// </summary>
    partial class MessageRecord : IJsonExportable
    {
        /// <summary>
        /// Дата и время создания сообщения лога
        /// </summary>
        public System.DateTime Timestamp;

        /// <summary>
        /// Код сообщения
        /// </summary>
        public int Code;

        /// <summary>
        /// Сообщение
        /// </summary>
        public IContentItem Payload;

        /// <summary>
        /// Исходная точка обмена данными
        /// </summary>
        public string Address;

        /// <summary>
        /// Направление сообщения
        /// </summary>
        public FulLogMessageDirection Side;

        /// <summary>
        /// Размер сообщения
        /// </summary>
        public int Length;

        /// <summary>
        /// Режим сервера
        /// </summary>
        public LorbeVik.Connection.ServerConnectionMode Mode;

        /// <summary>
        /// Сессия подключения
        /// </summary>
        public string Session;

        /// <summary>
        /// Set once at construction; either drawn from the shared counter or supplied by the
        /// caller.
        /// </summary>
        private readonly long _id;

        private static long _idCounter = 0;

        public long Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Interlocked keeps ids unique across threads; the first record built this way gets 1.
        /// </summary>
        public MessageRecord() : this(System.Threading.Interlocked.Increment(ref _idCounter))
        {
            // Only this constructor sets these defaults; records built with an explicit id keep
            // null Address and Session.
            Address = "";
            Session = "";
            Side = FulLogMessageDirection.Input;
        }

        /// <summary>
        /// Does not advance the counter, so an id passed here may later repeat one the counter
        /// hands out.
        /// </summary>
        public MessageRecord(long id)
        {
            _id = id;
        }

        public string ExportToJson()
        {
            return JsonMessage.FromMessageRecord(this).ExportToJson();
        }
    }
}
