/*
 * Holds a list of Charting3.BaseInterval items, a nullable confirmation flag and a visibility
 * flag, each behind a get/set property with no checks.
 */
using System.Collections.Generic;


using Newtonsoft.Json;
using com.TalnoNor.Trading.wpBuilder.security.shared;
using LorbeVik;
using LorbeVik.Cache.User;
using LorbeVik.Cache.Instruments;
using LorbeVik.Common.Constants;
using LorbeVik.Core_API.Services;
using LorbeVik.Core_API.WebSocket;


namespace App.Messaging
{
	internal partial class PositionFilter
	{
		private bool? isConfirmed;

		private List<Charting3.BaseInterval> items;

		private bool isVisible;

		public List<Charting3.BaseInterval> Items
		{
			get
			{
				return this.items;
			}
			set
			{
				this.items = value;
			}
		}

		/// <summary>
		/// Because it is nullable it holds true, false or null, and a new instance starts at null.
		/// </summary>
		public bool? IsConfirmed
		{
			get
			{
				return this.isConfirmed;
			}
			set
			{
				this.isConfirmed = value;
			}
		}

		public bool IsVisible
		{
			get
			{
				return this.isVisible;
			}
			set
			{
				this.isVisible = value;
			}
		}
	}
}
