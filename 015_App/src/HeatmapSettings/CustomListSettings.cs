/*
 * Holds an optional custom list id and name as a settings group. Properties turns each value that
 * is set into a hidden ConnectionField, and callBack reads them back by the same two key strings,
 * so the keys in both members must stay in step.
 */
using System.Collections;

namespace HeatmapSettings;

internal class CustomListSettings : AppPaths.ISettingsGroup
{
    private int? m_customListId;
    private string m_customListName;

    public int? ListId
    {
        get
        {
            return m_customListId;
        }
        set
        {
            m_customListId = value;
        }
    }

    public string ListName
    {
        get
        {
            return m_customListName;
        }
        set
        {
            m_customListName = value;
        }
    }

    #region Конструкторы
    public CustomListSettings()
    {
    }

    public CustomListSettings(int listId, string listName)
    {
        ListId = listId;
        ListName = listName;
    }
    #endregion

    #region ISettingsGroup Members

    public ArrayList Properties
    {
        get
        {
            var tt = new ArrayList();

            if (ListId.HasValue)
            {
                // Added only when an id exists, so an unset id produces no CustomListId entry at
                // all.
                tt.Add(new AppPaths.ConnectionField("CustomListId", ListId.Value, 0, "property.hidden"));
            }

            if (!string.IsNullOrEmpty(ListName))
            {
                tt.Add(new AppPaths.ConnectionField("CustomListName", ListName, 3, "property.hidden"));
            }

            return tt;
        }
    }

    public void callBack(ArrayList properties)
    {
        AppPaths.ConnectionField propertyVo = AppPaths.ConnectionField.getPropertyVo(properties, "CustomListId");
        object val = propertyVo?.Value;
        // Only a boxed int is taken; a missing field or a value of another type leaves ListId
        // unchanged.
        if (val is int)
        {
            int id = (int)val;
            ListId = id;
        }

        propertyVo = AppPaths.ConnectionField.getPropertyVo(properties, "CustomListName");
        if (propertyVo != null)
        {
            string name = propertyVo.Value as string;
            // A null or non-string value keeps the current ListName.
            if (name != null)
            {
                ListName = name;
            }
        }
    }
    #endregion


}
