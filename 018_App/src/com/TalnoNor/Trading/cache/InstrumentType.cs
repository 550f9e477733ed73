using System;
using com.TalnoNor.Trading.cache.instruments;
using TradeHistory;
using com.TalnoNor.Trading.message;

namespace com.TalnoNor.Trading.cache
{
	/// <summary>
	/// Тип финансового инструмента.
	/// </summary>
	[Serializable]
	public class InstrumentType : DataCacheBusinessObject
	{
		/// <summary>
		/// Ключ экстра-поля с коэффициентом мин. Disclosed qty в % от обычной заявки.
		/// </summary>
		private const String DISCLOSED_QUANTITY_MIN_COEFFICIENT_KEY = "Disclosed qty";

		/// <summary>
		/// Название типа инструмента.
		/// </summary>
		private String name = "";
		/// <summary>
		/// Номер по списку.
		/// </summary>
		private int FSortId;
		/// <summary>
		/// Переводы названия типа инструмента.
		/// </summary>
		private InstrumentTypeLanguageAliases FLanguageAliases = new InstrumentTypeLanguageAliases();


		/// <summary>
		/// Наименование типа.
		/// </summary>
		public virtual String Name
		{
			get => name;

			set => name = value;
		}

		/// <summary>
		/// Идентификатор типа.
		/// </summary>
		public virtual Int32 GroupId
		{
			get => groupId;

			set => groupId = value;
		}
		private Int32 groupId;

		/// <summary>
		/// Идентификатор супергруппы.
		/// </summary>
		public virtual Int32 SuperGroupId
		{
			get => groupSuperId;

			set => groupSuperId = value;
		}
		private Int32 groupSuperId;

		/// <summary>
		/// Номер по списку.
		/// </summary>
		public int SortId
		{ get { return FSortId; } set { FSortId = value; } }

		/// <summary>
		/// Минимальный размер лота
		/// </summary>
		public decimal? MinimalLot
		{
			get => minimalLot;

			set => minimalLot = value;
		}
		Decimal? minimalLot;

		/// <summary>
		/// Максимальный размер лота
		/// </summary>
		public int? MaximalLot
		{
			get => maximalLot;

			set => maximalLot = value;
		}
		Int32? maximalLot;

		/// <summary>
		/// Создаёт из данных типа инструмента пакет
		/// </summary>
		public InstrumentTypeMessage CreateInstrumentTypeMessage()
		{
			// Aliases are sent as a clone, so changes to the message do not reach this object's
			// translations. ExtendedFields is passed as the same reference, not copied.
			return new InstrumentTypeMessage
			{
				TypeId = groupId,
				SuperTypeId = groupSuperId,
				TypeName = name,
				LanguageAliases = FLanguageAliases != null ? FLanguageAliases.GetClone() : null,
				MinimalLot = minimalLot,
				MaximalLot = maximalLot,
				ExtendedFields = ExtendedFields
			};
		}

		/// <summary>
		/// Коэффициент мин. Disclosed qty в % от обычной заявки. Либо null, если не указан.
		/// </summary>
		public decimal? DisclosedQuantityMinCoefficient
		{
			get
			{
				string s;
				decimal d;
				// The value is parsed with InvariantCulture and Float style, so "0.5" and "5e-1"
				// are read the same under any locale. A missing key or text that does not parse
				// gives null, never an exception.
				if (ExtendedFields != null && ExtendedFields.TryGetValue(DISCLOSED_QUANTITY_MIN_COEFFICIENT_KEY, out s) &&
					decimal.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
					return d;
				return null;
			}
		}

		/// <summary>
		/// Дополнительные поля, если имеются
		/// </summary>
		public System.Collections.Generic.Dictionary<string, string> ExtendedFields { get; private set; }

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="mess">Пакет с данными типа инструмента.</param>
		/// <param name = "dataCache">Кэш, в котором используется данный метод.</param>
		public InstrumentType(InstrumentTypeMessage mess, DataCache2 dataCache) : base(dataCache)
		{
			groupId = mess.TypeId;
			groupSuperId = mess.SuperTypeId;
			name = mess.TypeName;
			minimalLot = mess.MinimalLot;
			maximalLot = mess.MaximalLot;
			// The dictionary from the message is kept as is and may be null, so every reader has
			// to check for null.
			ExtendedFields = mess.ExtendedFields;
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="mess">Пакет с данными типа инструмента.</param>
		/// <param name = "dataCache">Кэш, в котором используется данный метод.</param>
		/// <param name = "languageAliases">Переводы названия типа инструмента.</param>
		public InstrumentType(
			InstrumentTypeMessage mess, 
			DataCache2 dataCache,
			InstrumentTypeLanguageAliases languageAliases)
			: this (mess, dataCache)
		{
			// A null value is allowed here. DisplayName then falls back to the base name, and the
			// created message carries no aliases.
			FLanguageAliases = languageAliases;
		}

		/// <summary>
		/// Отображаемое имя финансового инструмента. (Приоритет: перевод имени -> базовое имя)
		/// </summary>
		public string DisplayName
		{
			get
			{
				// A null or empty translation for the current language falls back to the base
				// name.
				var alias = FLanguageAliases != null ? FLanguageAliases.GetCurrentAlias() : null;

				return !string.IsNullOrEmpty(alias) ? alias : name;
			}
		}

		/// <summary>
		/// Возвращает строковое преставление типа инструмента.
		/// </summary>
		/// <returns>Название типа инструмента.</returns>
		public override String ToString()
		{
			return name;
		}
	}
}
