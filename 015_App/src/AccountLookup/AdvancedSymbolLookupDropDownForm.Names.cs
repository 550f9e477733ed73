using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using App.Trees;
using Bindings2;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Instruments2;
using Resources;
using Screens;
using LorbeVik.Cache.Instruments;

namespace AccountLookup
{
	/// <summary>
	/// The names under which the compact symbol popup (SymbolLookup.SymbolLookupForm, derived from this form) reaches
	/// the form's parts: the header panel with the filter box and the type and exchange filters, the collapse-all
	/// button and the name filter the next reload uses.
	/// </summary>
	partial class AdvancedSymbolLookupDropDownForm
	{
		protected Panel headerPanel
		{
			get { return this.topPanel; }
		}

		protected MultiCheckBoxSelector typeFilterButton
		{
			get { return this.typeDropDown; }
		}

		protected MultiCheckBoxSelector exchangeFilterButton
		{
			get { return this.exchDropDown; }
		}

		protected AdvancedButton collapseAllButton
		{
			get { return this.collapceAllButton; }
		}

		protected string searchText
		{
			get { return this.currentFilter; }
			set { this.currentFilter = value; }
		}
	}
}
