using System;
using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using Panels;
using Ui3;



namespace OrderEntry2
{
	/// <summary>
	/// Данный входной ордер имеет дополнительные поля, упрощающие работу со стоповыми ордерами.
	/// </summary>
	[ControlName("AdvancedOE")]
	public partial class NewStyleOrderEntryPanel2 :
		Panels.OrderEntryBase,
		IQuoteListener
	{

		#region Вспомогательные методы:

		/// <summary>
		/// Обработка изменения зачения параметра, связанного с другим параметром!
		/// </summary>
		void ApplyPropertyValue(DynProperty prop)
		{
			if (prop != null)
			{
				switch (prop.Name)
				{
					case "Price":
						// Only a boxed double is taken; any other value type leaves the stored
						// limit price unchanged.
						if (prop.Value is double price) currentPrice = (decimal)price;
						break;
					case "StopPrice":
						// Only a boxed double is taken; any other value type leaves the stored
						// stop price unchanged.
						if (prop.Value is double stopPrice) currentStopPrice = (decimal)stopPrice;
						break;
					case "Tr. Stop Price":
						OrderType2 trailingType;
						// The advanced params are built from the current price, so the trailing
						// type sees the price before this edit.
						if ((trailingType = AppContext2.AppContext.CurrentUser().Session.OrderTypes.FindOrderType(10034)) != null && OrderTypeAdvancedParams.Properties != null && DynProperty.FindProperty(OrderTypeAdvancedParams.Properties, "Tr. Stop Price") != null)
						{ // если установлен нестандартный расчет отступов, то из поля пересчитаем в отступ.
							currentPrice = (decimal)trailingType.CalculatePrice(OrderTypeAdvancedParams);
						}
						else currentPrice = com.TalnoNor.Trading.util.Utils.OffsetToPrice(
							GetInstrument(), this.GetAccount(), Operation, (decimal)(double)prop.Value, false, false); // пересчитываем в цену - значение параметра (дистанцию)
						// Snapping runs on the already converted price, a second pass after either
						// branch above.
						if (com.TalnoNor.Trading.util.Utils.RecalculateWithSnap()) // если пересчитываем вместе со снапом
							currentPrice = com.TalnoNor.Trading.util.Utils.OffsetToPrice(GetInstrument(), this.GetAccount(), Operation, currentPrice.GetValueOrDefault(), true, true);
						break;
					case "controls.Manual.Commission":
						if (manualCommission != null) // Установленная ручная комиссия доступна в шаблоне
							manualCommission.IsSetInTemplate = true;
						break;
					default:
						OrderType2 orderType;
						if ((orderType = selectedOrderType) != null)
						{
							// The selected order type derives both prices from the full parameter
							// set, so editing any unlisted parameter can move the limit and stop
							// prices together.
							orderType.GetPrices(OrderTypeAdvancedParams, out decimal limit, out currentStopPrice);
							currentPrice = limit;
						}
						break;
				}
				// Controls, ladder and depth board are refreshed after every handled parameter,
				// including the manual commission case.
				PushParamsToControl();
				if (priceLadder != null)
				{
					// Unset prices are pushed as zero.
					priceLadder.LimitPrice = currentPrice.GetValueOrDefault();
					priceLadder.StopPrice = currentStopPrice.GetValueOrDefault();
				}
				if (depthBoard != null) // обновляем виды цен табло стаканов
					depthBoard.View.Price = currentPrice.GetValueOrDefault();
			}
		}
		/// <summary>
		/// Находит элемент управления по свойству
		/// </summary>
		protected Control FindControlForProperty(DynProperty prop)
		{
			if (prop == null) return null;
			// Controls are matched by the property name in their tag, not by reference; the first
			// match wins.
			for (int index = 0; index < parametersPanel.GetControls().Count; index++) // перебор контролов
				if (parametersPanel.GetControls()[index].Tag is PropertyTag tag && tag.Property.Name == prop.Name)
					return parametersPanel.GetControls()[index];
			return null;
		}

		/// <summary>
		/// Все доп.значения одним объектом!<br/>
		/// Нужно для передачи в методы логики!
		/// </summary>
		protected virtual Calendar.AdvancedOrderParams OrderTypeAdvancedParams
		{
			get
			{
				// A new object is built on every read, so changes to it never reach the panel's
				// fields.
				return
					new Calendar.AdvancedOrderParams
					{
						Instrument = instrument,
						Account = account,
						Operation = this.Operation,
						Quantity = quantity,
						Properties = orderProperties,
						Price = currentPrice.GetValueOrDefault(),

					};

			}
		}

		#endregion
	}
}
