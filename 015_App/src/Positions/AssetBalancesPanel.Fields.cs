using AccountSelection;
using Accounts;
using Controls2;
using Core2;
using QuickTableControls;
using Resources;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading;

namespace Positions
{
	/// <summary>
	/// The fields of AssetBalancesPanel that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class AssetBalancesPanel
	{
		private ToolStripMenuItem importMenuItem;
	}
}
