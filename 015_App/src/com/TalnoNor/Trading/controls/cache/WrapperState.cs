/*
 * Holds per-row settings for the vertical panel. RowPropertyClass keeps id, group, localization
 * key, visibility and a raw property list, and VerticalPanelDataProviderItem adds header and value
 * colors plus extra properties. Properties and callBack turn these settings into editable
 * DynProperty entries and back, and Apply copies saved settings onto a live item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using com.TalnoNor.Trading.util;
using Localization;

namespace com.TalnoNor.Trading.controls.cache
{
    [Serializable]
    public partial class VerticalPanelDataProviderItem : RowPropertyClass, IThemeable
    {
        /// <summary>
        /// Clears all four colors to Color.Empty, which RefreshTable renders as default brushes.
        /// </summary>
        public void Reset(bool Visible)
        {
            this.visible = Visible;
            HeaderForeColor = HeaderBackColor = ValueForeColor = ValueBackColor = Color.Empty;
        }
        /// <summary>
        /// Copies display settings but not id, group or sort index; a null extra-properties list
        /// becomes an empty one.
        /// </summary>
        public void Apply(VerticalPanelDataProviderItem sourceItem)
        {
            this.visible = sourceItem.visible;
            this.HeaderBackColor = sourceItem.HeaderBackColor;
            this.HeaderForeColor = sourceItem.HeaderForeColor;
            this.ValueBackColor = sourceItem.ValueBackColor;
            this.ValueForeColor = sourceItem.ValueForeColor;
            this.AdditionalProperties = sourceItem.AdditionalProperties ?? new List<DynProperty>();
        }
        /// <summary>
        /// Two color pairs come first, with the fore color as Color1 and the back color as Color2,
        /// followed by the extra properties.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList dynPropertyList = new ArrayList();
                DynProperty dp1 = new DynProperty("HeaderColors", new PairColor(
                    HeaderForeColor, HeaderBackColor), 183, "property.colors_param");
                dp1.PropertyComment = "property.LabelColors".Localized();
                dynPropertyList.Add(dp1);

                dp1 = new DynProperty("property.ValueColors", new PairColor(
                    ValueForeColor, ValueBackColor), 183, "property.colors_param");
                dp1.PropertyComment = "property.ValueColors".Localized();
                dynPropertyList.Add(dp1);


                dynPropertyList.AddRange(AdditionalProperties);
                return dynPropertyList;
            }

        }

        /// <summary>
        /// Looks the pairs up by the same names that Properties uses; a missing entry or a value
        /// that is not a PairColor leaves the colors unchanged, and the list itself is not stored.
        /// </summary>
        public override void callBack(ArrayList v)
        {
            DynProperty hd = DynProperty.FindProperty(v, "HeaderColors");
            if (hd != null && hd.Value is PairColor)
            {
                PairColor pt = (PairColor)hd.Value;
                this.HeaderForeColor = pt.Color1;
                this.HeaderBackColor = pt.Color2;
            }
            hd = DynProperty.FindProperty(v, "property.ValueColors");
            if (hd != null && hd.Value is PairColor)
            {
                PairColor pt = (PairColor)hd.Value;
                this.ValueForeColor = pt.Color1;
                this.ValueBackColor = pt.Color2;
            }

        }

        #region .ctor

        /// <summary>
        /// Control type 3 keeps the value cell as plain text in the panel.
        /// </summary>
        public VerticalPanelDataProviderItem()
        {
            DynPropertyControltype = 3;
            AdditionalProperties = new List<DynProperty>();
        }
        #endregion
    }

    [Serializable]
    public partial class RowPropertyClass : IThemeable
    {
        #region interface members
        public string Id { get { return id; } set { id = value; } }
        public string Group { get { return group; } set { group = value; } }
        public string LocalizationKey { get { return localizationKey; } set { localizationKey = value; } }


        public virtual ArrayList Properties
        {
            get { return arrayList; }
        }
        public virtual void callBack(ArrayList v)
        {
            arrayList = v;
        }
        #endregion
        /// <summary>
        /// Takes visibility and the source's Properties, which for a derived source is the list
        /// built by its override.
        /// </summary>
        public void Apply(RowPropertyClass sourceItem)
        {
            this.visible = sourceItem.visible;
            this.arrayList = sourceItem.Properties;
        }
        /// <summary>
        /// Formats as group.localizationKey, for example "General.Balance".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}.{1}", this.group, this.localizationKey);
        }
        public RowPropertyClass()
        {
            this.visible = true;
        }
    }
}
