namespace OrderEntry
{
	/// <summary>
	/// What the modify screen reads and sets on its panel: the order or position being changed
	/// and whether it is changed for its whole group.
	/// </summary>
	public partial class ModifyOrderPanel
	{
		public bool IsByGroup
		{
			get { return isByGroup; }
			set { isByGroup = value; }
		}

		public BaseOrderPosition Position => orderPosition;
	}
}
