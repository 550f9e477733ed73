using Infrastructure;

namespace AccountSelection
{
	/// <summary>The row's action and its constructors (the table's template row has no action).</summary>
	public partial class UserActionRow
	{
		public UserActionRow()
			: base(null)
		{
			itemId = GuidFactory.NewGuid();
		}

		public UserActionRow(UserActionPair pair)
			: this()
		{
			ActionPair = pair;
		}

		/// <summary>The action the row shows and its group.</summary>
		public UserActionPair ActionPair { get; private set; }
	}
}
