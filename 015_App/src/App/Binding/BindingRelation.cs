using System;
using System.Collections;
using System.Collections.Generic;
using AdvancedControls;

namespace App.Binding
{
	/// <summary>
	/// What an editor of the settings form carries in its Tag: the field it edits, the list of
	/// fields the field belongs to (its dependents are looked up there), the form's callbacks
	/// (ValueChanged with the field after each edit, Committed when dependents were updated) and
	/// the names of the fields that depend on it. PropertiesForm.RaiseRelation runs them.
	/// </summary>
	public class BindingRelation
	{
		public readonly AppPaths.ConnectionField Field;

		public readonly ArrayList Target;

		public readonly RefreshHandler Committed;

		public readonly Action<AppPaths.ConnectionField> ValueChanged;

		public readonly List<string> RelatedFields;

		/// <summary>Whether the field was shown when its editor was made (a change makes the form rebuild its list).</summary>
		public readonly bool WasVisible;

		public BindingRelation(AppPaths.ConnectionField field, ArrayList target, RefreshHandler committed, Action<AppPaths.ConnectionField> valueChanged, List<string> relatedFields)
		{
			Field = field;
			Target = target;
			Committed = committed;
			ValueChanged = valueChanged;
			RelatedFields = relatedFields;
			WasVisible = field != null && field.IsVisible;
		}
	}
}
