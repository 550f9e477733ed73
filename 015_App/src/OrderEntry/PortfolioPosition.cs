/*
 * A Paper position tied to an account, exposing its amount as a signed quantity. Setting Analyze,
 * SignedAmount or ProductType raises PortfolioPositionChanged through NotifyChanged unless
 * isSuspended is set. The constructor stores the absolute quantity, so the sign must be applied
 * later through SignedAmount.
 */
using System;
using System.CodeDom.Compiler;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Calendar;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
namespace OrderEntry
{
	public partial class PortfolioPosition : Paper
	{
		public override Account Account
		{
			get
			{
				return account;
			}
		}

		public Asset UnderlyingAsset => null;

		public override bool Analyze
		{
			get
			{
				return base.Analyze;
			}
			set
			{
				base.Analyze = value;
				NotifyChanged();
			}
		}

		public double SignedAmount
		{
			get
			{
				// 10001 marks a negative position: after SignedAmount = -5, BuySell is 10001 and
				// Amount is 5, so this getter returns -5.
				return (base.BuySell == 10001) ? (0.0 - base.Amount) : base.Amount;
			}
			set
			{
				if (value < 0.0)
				{
					base.BuySell = 10001;
				}
				else
				{
					base.BuySell = 10000;
				}
				// The magnitude is stored separately from the direction; zero goes to the 10000
				// branch.
				base.Amount = Math.Abs(value);
				NotifyChanged();
			}
		}

		public override ProductType ProductType
		{
			get
			{
				return base.ProductType;
			}
			set
			{
				// An unchanged value returns early without notifying, unlike Analyze, which
				// notifies on every set.
				if (base.ProductType == value)
				{
					return;
				}
				base.ProductType = value;
				NotifyChanged();
			}
		}

		public event PositionChangedHandler PortfolioPositionChanged;

		public PortfolioPosition(Account account, Instrument2 instrument, double quantity)
			: base(instrument, instrument.ForwardBaseInstrument, instrument.PutCall, 10031, instrument.StrikePrice, 0.0, 0.0, 10011, 10000, Math.Abs(quantity), instrument.ExpDate, default(DateTime), null, true)
		{
			this.account = account;
		}

		public void ApplyProductType()
		{
			// Goes through the ProductType setter, so listeners hear about it only if RiskPlan
			// returns a different type.
			ProductType = RiskPlan.CorrectProductType(account, base.Instrument, ProductType);
		}

		private void OnPortfolioPositionChanged()
		{
			if (this.PortfolioPositionChanged != null)
			{
				this.PortfolioPositionChanged();
			}
		}

		/// <summary>
		/// Changes the account without raising PortfolioPositionChanged.
		/// </summary>
		public void SetAccount(Account account)
		{
			this.account = account;
		}

		public void NotifyChanged(bool UpdateNotRequared = false)
		{
			// While isSuspended is set, changes are applied silently and no event is raised.
			if (!isSuspended)
			{
				OnPortfolioPositionChanged();
			}
		}
	}
}
