namespace App.Binding
{
	/// <summary>
	/// An entry of the settings form's list field of type 127: the option it stands for (stored as the field's
	/// value when chosen), shown in the list by the option's text.
	/// </summary>
	public class ItemValueHolder
	{
		public ItemValueHolder(object value)
		{
			Value = value;
		}

		public object Value { get; private set; }

		public override string ToString()
		{
			return Value != null ? Value.ToString() : string.Empty;
		}
	}
}
