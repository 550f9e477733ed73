/*
 * Carries a reply made of named ReportGroup entries plus a completion flag, and the constructor
 * sets the report-group response code.
 */
using com.TalnoNor.Trading.message;
using System.Collections.Generic;

namespace App.Alerts
{
	public class ReportGroupResponseMessage : Message
	{
		private bool isComplete;

		private List<ReportGroup> groups = new List<ReportGroup>();

		public bool IsComplete
		{
			get
			{
				return isComplete;
			}
			set
			{
				isComplete = value;
			}
		}

		public List<ReportGroup> Groups
		{
			get
			{
				return groups;
			}
			set
			{
				groups = value;
			}
		}

		public ReportGroupResponseMessage()
			: base()
		{
			Code = CODE_REPORT_GROUP_RESPONSE;
		}
	}
	public class ReportGroup
	{
		private string name;

		/// <summary>
		/// Unlike Groups, Lines and Notes start as null, so code reading a ReportGroup must check
		/// them before iterating.
		/// </summary>
		private List<ColumnDefinition> lines;

		private List<ColumnNamesMessage> notes;

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public List<ColumnDefinition> Lines
		{
			get
			{
				return lines;
			}
			set
			{
				lines = value;
			}
		}

		public List<ColumnNamesMessage> Notes
		{
			get
			{
				return notes;
			}
			set
			{
				notes = value;
			}
		}
	}
}
