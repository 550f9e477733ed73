/*
 * A single algorithm parameter held as plain settable properties: a key, a value kept as text, a
 * position and a required flag. AlgorithmParameterSet holds these in its Parameters list.
 */
namespace App.Alerts
{
	public class AlgorithmParameter
	{
		private string key;
		private string value;
		private int position;
		private bool isRequired;

		public string Key
		{
			get => this.key;
			set => this.key = value;
		}

		public string Value
		{
			get => this.value;
			set => this.value = value;
		}

		public int Position
		{
			get => this.position;
			set => this.position = value;
		}

		public bool IsRequired
		{
			get => this.isRequired;
			set => this.isRequired = value;
		}
	}
}
