/*
 * Message that carries a table of AccountInfo rows under the code named by
 * CODE_SELVIFEN_OMNIBUS_ACCOUNT_MESSAGE. The list is created with each instance, so a new message
 * starts with an empty, non-null list.
 */
using System.Collections.Generic;
using Accounts;
using com.TalnoNor.Trading.message;

namespace App.Alerts
{
    public class OmnibusAccountMessage : Message
    {
        /// <summary>
        /// Таблица с данными об аккаунтах
        /// </summary>
        public List<AccountInfo> data = new System.Collections.Generic.List<AccountInfo>();
        public OmnibusAccountMessage() { Code = CODE_SELVIFEN_OMNIBUS_ACCOUNT_MESSAGE; }
    }
}
