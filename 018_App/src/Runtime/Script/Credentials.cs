using System;
using System.Reflection;

namespace Runtime.Script
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public sealed class Credentials : ICredentials
	{
		private CSharpScript _script;

		private string author;

		public string Author
		{
			get
			{
				return author;
			}
			set
			{
				// A null value is ignored and the current value is kept; Version alone accepts
				// null.
				if (value != null)
				{
					author = value;
				}
			}
		}

		private string description;

		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				if (value != null)
				{
					description = value;
				}
			}
		}

		private string company;

		public string Company
		{
			get
			{
				return company;
			}
			set
			{
				if (value != null)
				{
					company = value;
				}
			}
		}

		private string copyrights;

		public string Copyrights
		{
			get
			{
				return copyrights;
			}
			set
			{
				if (value != null)
				{
					copyrights = value;
				}
			}
		}

		public DateTime DateOfCreation
		{
			get;
			set;
		}

		public DateTime ExpirationDate
		{
			get;
			set;
		}

		public string Password
		{
			get;
			set;
		}

		private string projectName;

		public string ProjectName
		{
			get
			{
				return projectName;
			}
			set
			{
				if (value != null)
				{
					projectName = value;
				}
			}
		}

		private string version;

		public string Version
		{
			get
			{
				return version;
			}
			set
			{
				version = value;
			}
		}

		internal Credentials(CSharpScript script)
		{
			_script = script;
		}
	}
}
