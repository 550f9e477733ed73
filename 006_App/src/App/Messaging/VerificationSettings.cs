/*
 * Holds settings for one verification: a VerificationMode, enabled and required flags, an active
 * flag, and name, description and reference text. Each property stores and returns its value as
 * given.
 */
namespace App.Messaging
{
	public class VerificationSettings
	{
		private com.TalnoNor.Trading.util.VerificationMode mode;

		private bool isEnabled;

		private bool isRequired;

		/// <summary>
		/// Unlike the other members, this is a public field with no property, so it is read and set
		/// directly with no accessor.
		/// </summary>
		public bool IsActive;

		private string name;

		private string description;

		private string reference;

		public com.TalnoNor.Trading.util.VerificationMode Mode
		{
			get
			{
				return this.mode;
			}
			set
			{
				this.mode = value;
			}
		}

		public bool IsEnabled
		{
			get
			{
				return this.isEnabled;
			}
			set
			{
				this.isEnabled = value;
			}
		}

		public bool IsRequired
		{
			get
			{
				return this.isRequired;
			}
			set
			{
				this.isRequired = value;
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				this.description = value;
			}
		}

		public string Reference
		{
			get
			{
				return this.reference;
			}
			set
			{
				this.reference = value;
			}
		}
	}
}
