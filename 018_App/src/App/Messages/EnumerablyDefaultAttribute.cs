/*
 * Declares two Message subclasses, each setting its own Code in the constructor. One holds a
 * plan's id, name and description in public fields. The other wraps a plan id and name in
 * properties and carries a list of OrderTypes.MarkupRow entries.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.message;

namespace App.Messages;

public class ChargingPlanMessage : Message
{
	public long PlanId;

	public string PlanName;

	public string PlanDescription;

	public ChargingPlanMessage()
	{
		Code = CODE_CHARGING_PLAN;
	}
}
public class CustodialPlanMessage : Message
{
	private long planId;

	private string planName;

	/// <summary>
	/// Starts as an empty list rather than null, and the setter is private, so callers fill this
	/// same list in place.
	/// </summary>
	private List<OrderTypes.MarkupRow> items = new List<OrderTypes.MarkupRow>();

	public long PlanId
	{
		get
		{
			return planId;
		}
		set
		{
			planId = value;
		}
	}

	public string PlanName
	{
		get
		{
			return planName;
		}
		set
		{
			planName = value;
		}
	}

	public List<OrderTypes.MarkupRow> Items
	{
		get
		{
			return items;
		}
		private set
		{
			items = value;
		}
	}

	public CustodialPlanMessage()
	{
		Code = CODE_SELVIFEN_CUSTODIAL_PLAN_MESSAGE;
	}
}
