namespace DateSelector
{
	/// <summary>
	/// Stand-in for the server's check of an account's phone-dealing password (the phone deal check control asks it
	/// whether the password the operator typed belongs to the login). No such check is served here, so no password
	/// is confirmed: the control shows its "incorrect" result.
	/// </summary>
	public static class PasswordVerifier
	{
		public static bool grz(string login, string password)
		{
			return false;
		}
	}
}
