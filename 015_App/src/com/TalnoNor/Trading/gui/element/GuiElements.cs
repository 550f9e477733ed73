/*
 * Defines the cell colouring modes, each with display text, and a serializable trigger state in
 * which several actions come in both a plain form and an AndConsume form.
 */
using System;
using com.TalnoNor.Trading.gui.element.hittester;
using System.Windows.Forms;
using com.TalnoNor.Trading.tooltip;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using com.TalnoNor.Trading.controls.element.Browsers;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Instruments.Products;
using com.TalnoNor.Trading.gui.element.renderer;
using DdeNative2;
using GridCellEditors;
using App.Binding;
using PortfolioModelDialogs;
using Items;

namespace com.TalnoNor.Trading.gui.element
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum ColouringModes
    {
        [Description("None")]
        None,
        /// <summary>
        /// The display text differs from the member name: Previous shows as "By difference" and
        /// Signed as "By sign", so matching on text must use the attribute.
        /// </summary>
        [Description("By difference")]
        Previous,
        [Description("By sign")]
        Signed,
        [Description("By manual")]
        Manual
    }

    /// <summary>
    /// Stored as its int value, from None at 0 to SelectAndConsume at 6, so reordering members
    /// changes what saved data means.
    /// </summary>
    [Serializable]
    public enum TriggerState
    {
        None,
        Show,
        ShowAndConsume,
        Hide,
        HideAndConsume,
        Select,
        SelectAndConsume
    }    
}
