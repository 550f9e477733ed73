namespace TalnoNor.Messages
{
    using System;
    using FieldModel;

    // message 10
    internal class NotificationMessage : FieldSet
    {
        public NotificationMessage() : base(10) { }
        public NotificationMessage(App.Messaging.BinaryBuffer buffer) : base(10, buffer) { }

        /// <summary>
        /// NotificationId is stored in the NewsId field.
        /// </summary>
        public long GetNotificationId() { return GetLong(Schema.NewsId); }
        public void SetNotificationId(long id) { SetValue(Schema.NewsId, id); }
        public int GetPriority() { return GetInt(Schema.Priority); }
        public void SetPriority(int priority) { SetValue(Schema.Priority, priority); }
        public int GetLevelId() { return GetInt(Schema.RouteId); }
        public void SetLevelId(int id) { SetValue(Schema.RouteId, id); }
        public string GetCategory() { return GetString(Schema.NewsCategory); }
        public void SetCategory(string category) { SetValue(Schema.NewsCategory, category); }
        public DateTime GetTime() { return GetDateTime(Schema.Date); }
        public void SetTime(DateTime time) { SetValue(Schema.Date, time); }
        public string GetTheme() { return GetString(Schema.Theme); }
        public void SetTheme(string theme) { SetValue(Schema.Theme, theme); }
        public string GetSource() { return GetString(Schema.Source); }
        public void SetSource(string source) { SetValue(Schema.Source, source); }
        public string GetSymbol() { return GetString(Schema.Symbol); }
        public void SetSymbol(string symbol) { SetValue(Schema.Symbol, symbol); }
        /// <summary>
        /// The link is stored in the Text field and shares it with no other accessor here.
        /// </summary>
        public string GetLink() { return GetString(Schema.Text); }
        public void SetLink(string link) { SetValue(Schema.Text, link); }
    }
}
