/*
 * Holds an optional custom list id and name and trades them with the property system: Properties
 * writes out only the values that are set, and callBack reads back only entries of the right type,
 * leaving the rest unchanged.
 */
using System.Collections;
using Resources;

namespace Heatmap2;

    class CustomListSettings : IPropertyProvider
    {
        public int? CustomListId
        {
            get;
            set;
        }

        public string CustomListName
        {
            get;
            set;
        }

        public CustomListSettings()
        {
        }

        public CustomListSettings(int listId, string listName)
        {
            CustomListId = listId;
            CustomListName = listName;
        }

        public ArrayList Properties
        {
            get
            {
                ArrayList arrayList = new ArrayList();
                if (CustomListId.HasValue)
                {
                    // Both items carry the "property.hidden" key; a null id or an empty name is
                    // simply not written.
                    arrayList.Add(new PropertyItem("CustomListId", CustomListId!.Value, 0, "property.hidden"));
                }
                if (!string.IsNullOrEmpty(CustomListName))
                {
                    arrayList.Add(new PropertyItem("CustomListName", CustomListName, 3, "property.hidden"));
                }
                return arrayList;
            }
        }

        public void callBack(ArrayList properties)
        {
            object value = PropertyItem.Find(properties, "CustomListId")?.Value;
            // An absent entry or a non-int value keeps the current id, so a list without it never
            // clears the id.
            if (value is int)
            {
                int id = (int)value;
                CustomListId = id;
            }
            string text = PropertyItem.Find(properties, "CustomListName")?.Value as string;
            if (text != null)
            {
                CustomListName = text;
            }
        }
    }
