using JetBrains.Annotations;

namespace CodeModel
{
	/// <summary>
	/// Возвращаемое значение для метода, осуществляющего поиск идентификатора в блоке.
	/// </summary>
	public struct ImportResult
	{
		/// <summary>
		/// Because this is a struct, default(ImportResult) also has both fields null, so it reads
		/// the same as Empty.
		/// </summary>
		private readonly ITypeInfo resolution;
		private readonly IUsingScope usedUsing;

		/// <summary>
		/// Use this overload when no using scope was involved; UsedUsing stays null.
		/// </summary>
		public ImportResult([CanBeNull] ITypeInfo result) : this(result, null)
		{ }

		public ImportResult([CanBeNull] ITypeInfo result, [CanBeNull] IUsingScope usedUsing)
		{
			resolution = result;
			this.usedUsing = usedUsing;
		}

		/// <summary>
		/// Встретившийся идентификатор.
		/// </summary>
		[CanBeNull]
		public ITypeInfo Resolution => resolution;

		/// <summary>
		/// Последний использованный блок using.
		/// </summary>
		[CanBeNull]
		public IUsingScope UsedUsing => usedUsing;

		/// <summary>
		/// Идентификатор не найден.
		/// </summary>
		public static readonly ImportResult Empty = new ImportResult(null);
	}
}
