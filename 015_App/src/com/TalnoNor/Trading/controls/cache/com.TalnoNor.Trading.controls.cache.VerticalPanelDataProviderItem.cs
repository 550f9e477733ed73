/*
 * Holds one vertical-panel row's settings and converts them to and from lists of PropertyItem
 * entries. RowPropertyClass keeps the row's id, group, localization key, visibility and a raw
 * property list that its callBack stores and its Properties returns as given.
 * VerticalPanelDataProviderItem overrides both: its Properties builds entries for id, visibility
 * and two colour pairs, and its callBack reads those same names back, so the keys used in the two
 * members have to stay identical.
 */
using Resources;
using System;
using System.Collections;

namespace com.TalnoNor.Trading.controls.cache
{
    [Serializable]
    public partial class VerticalPanelDataProviderItem: RowPropertyClass, IPropertyProvider
    {
        public VerticalPanelDataProviderItem()
        {
            // Control type 3 is the default for every new item, whichever constructor is used.
            DynPropertyControltype = 3;
        }
        /// <summary>
        /// Создает объект с определенными параметрами, заданными в виде списка свойств для свойства Properties
        /// </summary>
        public VerticalPanelDataProviderItem(ArrayList props)
        {
            DynPropertyControltype = 3;
            // Entries absent from the list keep the defaults, such as visible being true from the
            // RowPropertyClass constructor.
            callBack(props);
        }

        public void Apply(VerticalPanelDataProviderItem sourceItem)
        {
            // Copies only the user-adjustable parts; the id, group, sort index and control type of
            // this item stay as they are.
            this.visible = sourceItem.visible;
            this.HeaderBackColor = sourceItem.HeaderBackColor;
            this.HeaderForeColor = sourceItem.HeaderForeColor;
            this.ValueBackColor = sourceItem.ValueBackColor;
            this.ValueForeColor = sourceItem.ValueForeColor;
        }

        public override ArrayList Properties
        {
            get
            {
                var res = new ArrayList();
                PropertyItem b = new PropertyItem("Id", Id, 3, "property.hidden");
                res.Add(b);
                b = new PropertyItem("visible", visible, 4, "property.hidden");
                res.Add(b);
                // The pair is ordered foreground first and background second, and callBack unpacks
                // FirstColor and SecondColor in that same order.
                b = new PropertyItem("HeaderColors", new ColorPair(HeaderForeColor, HeaderBackColor), 183, "property.colors_param");
                b.Caption = Charting.Localization2.Translate("property.LabelColors");
                res.Add(b);
                // The value-colour entry is keyed by its localization string, and callBack looks
                // it up under exactly that name.
                b = new PropertyItem("property.ValueColors", new ColorPair(ValueForeColor, ValueBackColor), 183, "property.colors_param");
                b.Caption = Charting.Localization2.Translate("property.ValueColors");
                res.Add(b);
                return res;
            }
        }

        public override void callBack(ArrayList v)
        {
            // Each entry is optional and type-checked: a missing entry or a value of another type
            // leaves the current field unchanged, so a "visible" value given as the string "true"
            // is ignored.
            PropertyItem a = PropertyItem.Find(v, "Id");
            if (a != null)
            {
                if (a.Value is string)
                    this.Id = (string)a.Value;
            }
            a = PropertyItem.Find(v, "visible");
            if (a != null)
            {
                if (a.Value is bool)
                    this.visible = (bool)a.Value;
            }
            a = PropertyItem.Find(v, "HeaderColors");
            if (a != null)
                if (a.Value is ColorPair)
                {
                    var color = (ColorPair)a.Value;
                    HeaderForeColor = color.FirstColor;
                    HeaderBackColor = color.SecondColor;
                }

            a = PropertyItem.Find(v, "property.ValueColors");
            if (a != null)
                if (a.Value is ColorPair)
                {
                    var color = (ColorPair)a.Value;
                    ValueForeColor = color.FirstColor;
                    ValueBackColor = color.SecondColor;
                }
        }
    }
}

namespace com.TalnoNor.Trading.controls.cache
{
   [Serializable]
    public partial class RowPropertyClass:IPropertyProvider
    {
        /// <summary> Возвращает или задает идентификатор строки.</summary>
        public string Id
        {
            get => id;set=>id=value;
        }
        /// <summary> Возвращает или задает классификацию группы строки.</summary> 
        public string Group
        {
            get => group;set=> group=value;
        }
        /// <summary> Возвращает или задает ключ локализации строки.</summary>
        public string LocalizationKey
        {
            get=>localizationKey;
            set=>localizationKey=value;
        }
        /// <summary> Возвращает или задает список параметров.</summary>
        public virtual ArrayList Properties
        {
            get=>arrayList;
        }
        public virtual void callBack(ArrayList v)
        {
            // Stores the given list itself; the derived callBack does not call this, so for
            // derived items the stored list is not updated by their callBack.
            arrayList = v;
        }

        public void Apply(RowPropertyClass sourceItem)
        {
            this.visible = sourceItem.visible;
            // Takes the source's Properties, which for a VerticalPanelDataProviderItem source is a
            // freshly built list rather than its stored one.
            arrayList = sourceItem.Properties;
        }

        public override string ToString()
        {
            // With group "General" and key "Balance" this gives "General.Balance"; a null part
            // formats as an empty string.
            return string.Format("{0}.{1}", group, localizationKey);
        }

        /// <summary>
        ///  visible=true
        /// </summary>
        public RowPropertyClass()
        {
            visible=true;
        }
    }
}
