using System;
using System.Collections.Generic;
using OrderPhase = com.TalnoNor.Trading.util.QuickTableComparingType;

namespace OrderTypes
{
    /// <summary>
    /// Класс передачи состояния столбца потоковой таблицы
    /// </summary>
    public class ValueInfoItem : com.TalnoNor.Trading.util.AdditionalInfoItem
    {
        /// <summary>
        /// Ссылка на тип данных.
        /// </summary>
        public OrderPhase DataType;
        /// <summary>
        /// Количество цифр после запятой
        /// </summary>
        public int? Scale;


        /// <summary>
        /// Обновление информации в столбце потоковой таблице
        /// </summary>
        public override void Update(com.TalnoNor.Trading.util.AdditionalInfoItem item)
        {
            base.Update(item);
            // Type and scale are copied only from another ValueInfoItem; for other items only the
            // base state is updated.
            if (item is ValueInfoItem)
            {
                var i = item as ValueInfoItem;
                DataType = i.DataType;
                Scale = i.Scale;
            }
        }
        /// <summary>
        /// Конвертация значения
        /// </summary>
        public string FormatValue(com.TalnoNor.Trading.cache.AssetBalance assetBalance)
        {
            // An empty cell is shown as an empty string, never as a null reference.
            if (Value == null)
                return string.Empty;

            if (DataType == OrderPhase.Price)
            {
                // Price formatting is applied only to double values with a known balance; any
                // other value falls back to its plain string form.
                if (assetBalance != null && Value is double force)
                    return assetBalance.formatTruncatePrice(force);

                return Value.ToString();
            }
            return Value.ToString();
        }
    }

    /// <summary>
    /// Структура для группы инструментов с общей информацией между ними
    /// </summary>
    public class StringSelection
    {
        public bool IsSingle;
        /// <summary>
        /// Список инструментов с общей информацией. Если количество инструментов в группе более 1, то спрячем общую информацию в заголовке
        /// А для всех будем отображать настройки
        /// </summary>
        public List<string> Items;
        internal StringSelection() 
        {
            // Starting with an empty list keeps Items non-null until SetItems is called.
            Items = new List<string>();
        }
        public void SetItems(List<string> list)
        {
            // The list is stored by reference, so later changes to it are seen here, but IsSingle
            // is set only at this call. A null list throws on Count.
            Items = list;
            IsSingle = Items.Count == 1;
        }
    }
    /// <summary>
    /// Информация о заявке на ликвидацюю
    /// </summary>
    public partial class AccountOperationRecord
    {
        /// <summary>
        /// Идентификатор ликвидацию
        /// </summary>
        public string Id;
        /// <summary>
        /// Идентификатор основной позиции
        /// </summary>
        public string Text;
        /// <summary>
        /// Идентификатор аккаунта
        /// </summary>
        public string AccountCode;
        /// <summary>
        /// Идентификатор инструмента
        /// </summary>
        public int InstrumentId;
        /// <summary>
        /// Пояснения к операции
        /// </summary>
        public string Comment;
        /// <summary>
        /// Дата принятия решения
        /// </summary>
        public DateTime Time;
        /// <summary>
        /// Тип операции с заявками
        /// </summary>
        public int OperationType;
        /// <summary>
        /// Результат операции с заявками.
        /// </summary>
        public int Status;
        /// <summary>
        /// Объем операции с заявками.
        /// </summary>
        public double Quantity;
        /// <summary>
        /// Объем операции с заявками с учетом возможного множителя.
        /// </summary>
        public double Total;
        /// <summary>
        /// Множитель стоимости лота.
        /// </summary>
        public double LotMultiplier;
        /// <summary>
        /// Операция со стороны клиента со сменой направления позиции
        /// </summary>
        public const int KindMarket = 3;
        public const int KindOther = 8;
        /// <summary>
        /// Операция по ликвидации
        /// </summary>
        public const int KindLiquidation = 17;
        /// <summary>
        /// Статус операции: открыта
        /// </summary>
        public const int StatusOpen = 0;
        /// <summary>
        /// Статус операции: в работе 
        /// </summary>
        public const int StatusActive = 1;
        /// <summary>
        /// Статус операции: выполнена
        /// </summary>
        public const int StatusDone = 2;

        public AccountOperationRecord()
        {

        }
        public AccountOperationRecord(App.Alerts.PositionMessage2 accOperMess)
        {
            Load(accOperMess);
        }
        public void Load(App.Alerts.PositionMessage2 accOperMess)
        {
            // A null message leaves every field as it was instead of clearing it.
            if (accOperMess == null)
                return;

            this.Id = accOperMess.Isin;
            this.Text = accOperMess.counterId;
            // A null account code becomes an empty string, so the account lookup below always
            // receives a non-null key.
            if (accOperMess.operId != null)
            {
                this.AccountCode = accOperMess.operId;
            }
            else
            {
                this.AccountCode = "";
            }
            
            this.Time = accOperMess.opertime;
            this.OperationType = accOperMess.Decimals;
            this.Status = accOperMess.LotSize;
            this.Quantity = accOperMess.amount;
            // When Limit is null the multiplier keeps its previous value, so reloading a record
            // can carry an old multiplier into the total.
            if (accOperMess.Limit != null)
            {
                this.LotMultiplier = accOperMess.Limit.Value;
            }
            this.Comment = accOperMess.Venue;
            this.InstrumentId = accOperMess.opertype;

            var a = TradeHistory.TradeApplication.Instance.TradeManager.AccountsStore.FindAccount(this.AccountCode);
            //calculation of opVol
            var ass = a == null || a.AccountType == com.TalnoNor.Trading.cache.AccountType.MultiAsset || a.assetBalanceDefault == null ? TradeHistory.TradeApplication.Instance.TradeManager.DCache.FindAsset(this.InstrumentId) : a.assetBalanceDefault.Asset;

            // A zero multiplier counts as unset and the raw quantity is used; the sign is dropped
            // either way, so -3 lots with multiplier 10 gives a total of 30.
            if (this.LotMultiplier != 0)
                this.Total = Math.Abs(this.Quantity * this.LotMultiplier);
            else
                this.Total = Math.Abs(this.Quantity);

            // The total is rounded to the asset's Point digits, e.g. 12.3456 with Point 2 becomes
            // 12.35; with no asset it stays unrounded.
            if (ass != null)
                this.Total = Math.Round(this.Total, ass.Point);
        }
    }
}
