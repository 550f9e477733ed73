/*
 * An alert holds user condition groups, system condition groups and a list of actions, and
 * supplies copying plus saving to and loading from an XML element. Check always returns false
 * here, so deciding whether the alert fires comes from overrides. Loading rebuilds groups and
 * actions in place through CreateConditionInstance and CreateActionInstance, so a subclass picks
 * the concrete condition and action types by overriding those factories.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

namespace OrderTypes
{
	public partial class Alert : ICloneable
	{
		/// <summary>
		/// Disable and Remove share the numbers of Once and None, so they compare equal to them and
		/// are saved as 1 and 0.
		/// </summary>
		public enum ExecuteStateKind
		{
			None = 0,
			Once = 1,
			Repeat = 2,
			Always = 3,
			// What the alert list does after the alert fired (AlertCollection.CheckAlerts): switch
			// it off after one run, or drop it.
			Disable = Once,
			Remove = None
		}

		public bool Enabled2 = true;
		public bool Enabled { get => Enabled2; set => Enabled2 = value; }

		public bool FilterAlert;

		public bool IsFlagged;

		public bool ColoringAlert;

		public bool Marked;

		public List<ConditionGroup> SystemConditionGroups = new List<ConditionGroup>();

		public List<ConditionGroup> ConditionGroups = new List<ConditionGroup>();

		public List<AlertAction2> Actions = new List<AlertAction2>();

		public string Name = "";

		public string Comment = "";

		public string AssignedAlert;

		public bool IsReady = true;

		public ExecuteStateKind ExecuteState = ExecuteStateKind.Once;

		/// <summary>
		/// Only the first user group is checked: groups [empty, {x}] with one action give false.
		/// </summary>
		public void UpdateReadyFlag()
		{
			IsReady = ConditionGroups.Count > 0 && ConditionGroups[0].Conditions.Count > 0 && Actions.Count > 0;
		}

		public virtual bool Check(object obj, List<ObjectHandler> actionsRun)
		{
			return false;
		}

		protected virtual Alert CreateInstance()
		{
			return new Alert();
		}

		public virtual Condition CreateConditionInstance()
		{
			return new Condition();
		}

		public virtual AlertAction2 CreateActionInstance(int code, Alert alert)
		{
			return new AlertAction2(alert);
		}

		/// <summary>
		/// CreateInstance lets a subclass get its own type back. Groups are rebuilt, so they get
		/// fresh Ids, and each action is cloned against the copy so its OwnerAlert is the new
		/// alert.
		/// </summary>
		public virtual object Clone()
		{
			Alert alert2 = CreateInstance();
			alert2.Name = Name;
			alert2.Enabled2 = Enabled2;
			alert2.FilterAlert = FilterAlert;
			alert2.IsFlagged = IsFlagged;
			alert2.ColoringAlert = ColoringAlert;
			alert2.ExecuteState = ExecuteState;
			alert2.AssignedAlert = AssignedAlert;
			for (int i = 0; i < ConditionGroups.Count; i++)
			{
				ConditionGroup group2 = new ConditionGroup();
				for (int j = 0; j < ConditionGroups[i].Conditions.Count; j++)
				{
					group2.Conditions.Add((Condition)ConditionGroups[i].Conditions[j].Clone());
				}
				alert2.ConditionGroups.Add(group2);
			}
			for (int k = 0; k < SystemConditionGroups.Count; k++)
			{
				ConditionGroup group3 = new ConditionGroup();
				for (int l = 0; l < SystemConditionGroups[k].Conditions.Count; l++)
				{
					group3.Conditions.Add((Condition)SystemConditionGroups[k].Conditions[l].Clone());
				}
				alert2.SystemConditionGroups.Add(group3);
			}
			for (int m = 0; m < Actions.Count; m++)
			{
				alert2.Actions.Add((AlertAction2)Actions[m].Clone(alert2));
			}
			return alert2;
		}

		/// <summary>
		/// Enabled "A" gives "A " with a trailing space; disabled gives "A (Disabled)".
		/// </summary>
		public override string ToString()
		{
			return Name + " " + (Enabled2 ? "" : "(Disabled)");
		}

		/// <summary>
		/// Searches user groups only; null when no Id matches.
		/// </summary>
		public ConditionGroup FindConditionGroup(int id)
		{
			for (int i = 0; i < ConditionGroups.Count; i++)
			{
				if (ConditionGroups[i].Id == id)
				{
					return ConditionGroups[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Flattens user groups in order into a new list that shares the Condition objects.
		/// </summary>
		public List<Condition> GetAllConditions()
		{
			List<Condition> list = new List<Condition>();
			for (int i = 0; i < ConditionGroups.Count; i++)
			{
				for (int j = 0; j < ConditionGroups[i].Conditions.Count; j++)
				{
					list.Add(ConditionGroups[i].Conditions[j]);
				}
			}
			return list;
		}

		/// <summary>
		/// System groups are cleared first, user groups are not. User list [{a}] with [x, y] gives
		/// [{a, x, y}] when and is true, or [{a}, {x}, {y}] when false; with and set on an empty
		/// list, one new group takes them all.
		/// </summary>
		public void SetConditions(List<Condition> conditions, bool and, bool isSystem)
		{
			List<ConditionGroup> list = (isSystem ? SystemConditionGroups : ConditionGroups);
			if (isSystem)
			{
				list.Clear();
			}
			if (and)
			{
				if (list.Count == 0)
				{
					ConditionGroup group2 = new ConditionGroup();
					group2.Conditions.AddRange(conditions);
					list.Add(group2);
					return;
				}
				list[0].Conditions.AddRange(conditions);
			}
			else
			{
				for (int i = 0; i < conditions.Count; i++)
				{
					ConditionGroup item = new ConditionGroup();
					item.Conditions.Add(conditions[i]);
					list.Add(item);
				}
			}
		}

		[Browsable(false)]
		public XmlElement XmlSettings
		{
			get
			{
				XmlElement xmlElement = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("alert");
				xmlElement.SetAttribute("Name", Name);
				xmlElement.SetAttribute("Enabled", Enabled2.ToString());
				xmlElement.SetAttribute("FilterAlert", FilterAlert.ToString());
				xmlElement.SetAttribute("ColoringAlert", ColoringAlert.ToString());
				xmlElement.SetAttribute("ExecuteState", ((int)ExecuteState).ToString());
				xmlElement.SetAttribute("AssignedAlert", AssignedAlert);
				// The setter reads children by position, so the conditions container must stay
				// first and ActionsList second. SystemConditionGroups, IsFlagged, Comment and
				// Marked are not written.
				XmlElement xmlElement2 = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("ConditionGroup");
				for (int i = 0; i < ConditionGroups.Count; i++)
				{
					XmlElement xmlElement3 = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("ConditionsList");
					for (int j = 0; j < ConditionGroups[i].Conditions.Count; j++)
					{
						xmlElement3.AppendChild(ConditionGroups[i].Conditions[j].XmlSettings);
					}
					xmlElement2.AppendChild(xmlElement3);
				}
				xmlElement.AppendChild(xmlElement2);
				XmlElement xmlElement4 = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("ActionsList");
				for (int k = 0; k < Actions.Count; k++)
				{
					xmlElement4.AppendChild(Actions[k].XmlSettings);
				}
				xmlElement.AppendChild(xmlElement4);
				return xmlElement;
			}
			set
			{
				try
				{
					// Name and Enabled are required; absent optional attributes keep current
					// values. Any exception ends the load silently, keeping whatever was assigned
					// before it.
					Name = value.Attributes["Name"].Value;
					Enabled2 = bool.Parse(value.Attributes["Enabled"].Value);
					if (value.HasAttribute("FilterAlert"))
					{
						FilterAlert = bool.Parse(value.Attributes["FilterAlert"].Value);
					}
					if (value.HasAttribute("ColoringAlert"))
					{
						ColoringAlert = bool.Parse(value.Attributes["ColoringAlert"].Value);
					}
					if (value.HasAttribute("ExecuteState"))
					{
						ExecuteState = (ExecuteStateKind)Convert.ToInt32(value.Attributes["ExecuteState"].Value);
					}
					if (value.HasAttribute("AssignedAlert"))
					{
						AssignedAlert = value.Attributes["AssignedAlert"].Value;
					}
					ConditionGroups.Clear();
					XmlElement xmlElement = value.ChildNodes[0] as XmlElement;
					for (int i = 0; i < xmlElement.ChildNodes.Count; i++)
					{
						ConditionGroup group2 = new ConditionGroup();
						for (int j = 0; j < xmlElement.ChildNodes[i].ChildNodes.Count; j++)
						{
							Condition condition2 = CreateConditionInstance();
							condition2.XmlSettings = xmlElement.ChildNodes[i].ChildNodes[j] as XmlElement;
							group2.Conditions.Add(condition2);
						}
						ConditionGroups.Add(group2);
					}
					// Old actions are disposed before removal; each saved ActionCode then picks
					// the type through CreateActionInstance before that action reads its own
					// element.
					for (int k = 0; k < Actions.Count; k++)
					{
						Actions[k].Dispose();
					}
					Actions.Clear();
					XmlElement xmlElement2 = value.ChildNodes[1] as XmlElement;
					for (int l = 0; l < xmlElement2.ChildNodes.Count; l++)
					{
						int code = int.Parse(xmlElement2.ChildNodes[l].Attributes["ActionCode"].Value);
						AlertAction2 action2 = CreateActionInstance(code, this);
						action2.XmlSettings = xmlElement2.ChildNodes[l] as XmlElement;
						Actions.Add(action2);
					}
				}
				catch
				{
				}
			}
		}

		public virtual void ClearCache()
		{
		}

		/// <summary>
		/// True once any user group exists, even an empty one.
		/// </summary>
		public virtual bool HaveAnyConditions
		{
			get
			{
				if (ConditionGroups != null)
				{
					return ConditionGroups.Count > 0;
				}
				return false;
			}
		}
	}
}
