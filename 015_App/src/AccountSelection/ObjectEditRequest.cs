using System.Collections;
using ControlLayout;

namespace AccountSelection
{
	/// <summary>
	/// A list of properties to edit in the property editor (App.Binding.PropertiesForm.ShowModal) on behalf of an owner:
	/// on OK the edited list goes back to the owner's callBack (an indicator module or another property provider).
	/// </summary>
	public class ObjectEditRequest : ButtonBarInfo
	{
		/// <param name="mode">Default shows the editor's usual buttons; Setup asks OK / Cancel (OK starts the module).</param>
		public ObjectEditRequest(ArrayList properties, object owner, EditMode mode)
			: base(properties, new EditedProperties(properties, owner), mode == EditMode.Setup ? FormMode.OkCancel : FormMode.Default)
		{
			Owner = owner;
		}

		/// <summary>The editor's title (its header).</summary>
		public string Title
		{
			get { return HeaderText; }
			set
			{
				HeaderText = value;
				ShowHeader = !string.IsNullOrEmpty(value);
			}
		}

		/// <summary>The editor keeps the size it opens with (held: the editor opened at a place is not resized).</summary>
		public bool LockSize { get; set; }

		/// <summary>The editor offers a symbol search (held: the editor's own symbol properties carry their lookups).</summary>
		public bool ShowSymbolSearch { get; set; }

		private sealed class EditedProperties : AppPaths.ISettingsGroup
		{
			private readonly ArrayList properties;
			private readonly object owner;

			public EditedProperties(ArrayList properties, object owner)
			{
				this.properties = properties;
				this.owner = owner;
			}

			public ArrayList Properties => properties;

			public void callBack(ArrayList edited)
			{
				if (owner is Resources.IPropertyProvider provider)
					provider.callBack(edited);
				else if (owner is Indicators.ScriptIndicator module)
					module.callBack(edited);
			}
		}
	}
}
