/*
 * Plain data holder pairing a Name string with an integer Priority.
 */
namespace App.ConnectionSetup
{
	internal class LookupItem
	{
		public string Name;

		public int Priority;
	}
}
