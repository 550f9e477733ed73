namespace OrderEntry2
{
	/// <summary>
	/// Told when an account group is renamed: its old and its new name.
	/// </summary>
	public delegate void RenameHandler(string oldName, string newName);
}
