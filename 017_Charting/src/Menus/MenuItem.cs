/*
 * Holds a context menu entry's images, texts, checked state and child items. An entry is built
 * either around a chart action or around a numeric code with a localisation key.
 */
using System.Collections.Generic;
using System.Drawing;
using Charting;
using ContextMenuFactory = global::Charting.ChartAction;

namespace Menus;

public partial class MenuItem
{
	public Image Image
	{
		get
		{
			return _image;
		}
		set
		{
			_image = value;
		}
	}

	public Image HoverImage
	{
		get
		{
			return _hoverImage;
		}
		set
		{
			_hoverImage = value;
		}
	}

	public Image DisabledImage
	{
		get
		{
			return _disabledImage;
		}
		set
		{
			_disabledImage = value;
		}
	}

	public string Name
	{
		get
		{
			return _name;
		}
		set
		{
			_name = value;
		}
	}

	public string Description
	{
		get
		{
			return _description;
		}
		set
		{
			_description = value;
		}
	}

	public string Hint
	{
		get
		{
			return _hint;
		}
		set
		{
			_hint = value;
		}
	}

	public bool IsChecked
	{
		get
		{
			return _isChecked;
		}
		set
		{
			_isChecked = value;
		}
	}

	/// <summary>
	/// Both constructors start pos_ at -1 with an empty child list. This one sets only the action,
	/// so the code stays 0 and the key stays null.
	/// </summary>
	public MenuItem(ContextMenuFactory action)
	{
		pos_ = -1;
		ChildrenItems = new List<MenuItem>();
		action_ = action;
	}

	public MenuItem(int code, string localizationKey)
	{
		pos_ = -1;
		ChildrenItems = new List<MenuItem>();
		_menuItemLocalizeKey = localizationKey;
		_menuItemCode = code;
	}

	/// <summary>
	/// Returns the localisation key, which is null for items built from an action.
	/// </summary>
	public override string ToString()
	{
		return _menuItemLocalizeKey;
	}

        #region Fields the code above uses

        protected internal string _description;
        protected internal Image _disabledImage;
        protected internal string _hint;
        protected internal Image _hoverImage;
        protected internal Image _image;
        protected internal bool _isChecked;
        protected internal int _menuItemCode;
        protected internal string _menuItemLocalizeKey;
        protected internal string _name;
        protected internal ContextMenuFactory action_;
        public List<MenuItem> ChildrenItems { get; set; }
        /// <summary>The chart action the item runs (null for a plain localised item).</summary>
        public ContextMenuFactory Action => action_;
        protected internal int pos_;

        #endregion
    }
