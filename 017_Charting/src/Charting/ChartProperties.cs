/*
 * Holds one chart's settings (aggregation options, account, data selection, drawing style, history
 * mode, history period and session flags) and reports each change to listeners through
 * ChartSettingUpdateCommand notifications. The setters cascade: Chart, Account and ShowAllSessions
 * call EnsureSelection, which reassigns CurrentSelection to itself so that the selection setter
 * re-derives it against the current chart, account and session settings. That setter then
 * refreshes the drawing types, checks the history mode (which may set HistoryMode and re-enter the
 * setter) and rebuilds the period list, which ends in ApplyPeriod computing _historyStart.
 * Properties exports the settings as DynProperty entries for a property editor, and callBack reads
 * an edited list back through the same setters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using AppCore;
using ChartModel;
using Localization;
using Notifications;
using TimeUtils;
using LorbeVik.Cache.Instruments;
using __nee6ca4b0510f289048b20f0c;

namespace Charting
{
	public partial class ChartProperties : NotifierBase<ChartSettingId>, IChartItem
	{
		/// <summary>
		/// The previous value is kept in _previousChart before replacing it. EnsureSelection runs
		/// before the Chart notification, so listeners receive the Selection, DrawingType and
		/// Period notifications before this one.
		/// </summary>
		public AggregationOptions Chart
		{
			get { return _chart; }
			set 
			{
				_previousChart = _chart;
				_chart = value;
				EnsureSelection();
				Notify(new ChartSettingUpdateCommand(ChartSettingId.Chart)); 
			}
		}

		public Account Account
		{
			get { return _account; }
			set 
			{
				// A non-null account's SpreadPlan takes priority in the selection setter, so
				// EnsureSelection re-derives the selection with it.
				_account = value; 
				EnsureSelection();
				Notify(new ChartSettingUpdateCommand(ChartSettingId.Account));
			}
		}
		public ChartSelection CurrentSelection
		{
			get { return _selection; }
			set
			{
				// The period counts as changed only when both the old and new selections exist and
				// their periods differ. In that case UpdatePeriods resets the period descriptor to
				// the default.
				bool periodChanged = false;
				if (_selection != null &&
					value != null &&
					value.GetPeriod() != _selection.GetPeriod())
				{
					periodChanged = true;
				}

				if (value != null)
				{
					// The value is re-processed when it differs from the current selection by !=,
					// or when the current selection is out of step with the account's spread plan,
					// the chart's default history type or the ShowAllSessions flag. This is why
					// EnsureSelection's self-assignment has any effect.
					if (value != _selection ||
						(_chart != null && _account != null &&
							(_selection.SpreadPlan != _account.SpreadPlan ||
							 _selection.HistoryType != _chart.DefaultChartHistoryType ||
							 _selection.SessionFlag.GetValue() == ShowAllSessions)))

					{
						// If the session does not allow the function a cluster or profile value
						// needs, the selection is dropped and EnsureSelection builds the default
						// time selection. When _chart is null, EnsureSelection does nothing and
						// the selection stays null.
						if (!ServiceLocator.GetInstance().Session.IsFunctionAllowed("FUNCTION_CHART_CLUSTER") && value.GetKind() == SelectionKind.Cluster)
						{
							_selection = null;
							EnsureSelection();
							return;
						}

						if (!ServiceLocator.GetInstance().Session.IsFunctionAllowed("FUNCTION_CHART_MARKET_PROFILE") && value.GetKind() == SelectionKind.Profile)
						{
							_selection = null;
							EnsureSelection();
							return;
						}

						bool oldSelectIsCluster = (_selection != null && _selection.GetKind() == SelectionKind.Cluster);

						// The spread plan comes from the account first, then from the trading
						// session, and only then from the value itself.
						SpreadPlan selectedSpreadPlan = value.SpreadPlan;

						if (_account != null)
						{
							selectedSpreadPlan = _account.SpreadPlan;
						}
						else if (ServiceLocator.GetInstance().GetTradingSession() != null)
						{
							selectedSpreadPlan = ServiceLocator.GetInstance().GetTradingSession().SpreadPlan;
						}

						if (_chart != null)
						{
							if (value.GetKind() == SelectionKind.Cluster ||
								value.GetKind() == SelectionKind.Profile)
							{
								// For spread instruments, a cluster or profile selection is built
								// anew with period argument 15 and an empty string, rather than
								// derived from the value.
								if (_chart.InstrType == InstrumentTypeEnum.Spread)
								{
									_selection = new ChartSelection(15, SelectionResolver.Resolve(_historyMode, _chart), value.GetDataType(), string.Empty, selectedSpreadPlan, new ResetFlag(!_showAllSessions));
								}
								else
								{
									_selection = value.Derive(SelectionResolver.Resolve(_historyMode, _chart), selectedSpreadPlan, new ResetFlag(!_showAllSessions));
								}
							}
							else
							{
								_selection = value.Derive(SelectionResolver.Resolve(_historyMode, _chart), selectedSpreadPlan, new ResetFlag(!_showAllSessions));
							}
						}
						else
						{
							_selection = value;
						}

						// The order matters: UpdateDrawingTypes needs the new _selection.
						// ValidateHistoryMode may set HistoryMode, which calls this setter again
						// with a derived selection.
						Notify(new ChartSettingUpdateCommand(ChartSettingId.Selection));
						UpdateDrawingTypes();
						ValidateHistoryMode();

						// Entering a cluster selection switches HistoryMode to Cluster when the
						// chart's volume history mode is Default, and leaving one resets it to
						// Auto. The nested setter call stops at this point because the mode
						// already matches, or because the old selection is no longer a cluster.
						if (_selection.GetKind() == SelectionKind.Cluster)
						{
							var currentChart = _chart;
							if ((currentChart == null) ? false : currentChart.VolumeHistoryMode == VolumeMode2.Default)
							{
								if (HistoryMode != HistoryMode.Cluster)
								{
									HistoryMode = HistoryMode.Cluster;
								}
							}
						}
						else if (oldSelectIsCluster)
						{
							HistoryMode = HistoryMode.Auto;
						}
					}

				}
				// This runs even when value is null or nothing was re-derived, so the period list
				// always follows the current selection.
				UpdatePeriods(periodChanged);
			}
		}

		/// <summary>
		/// With no chart, nothing happens. A missing selection becomes a time selection with period
		/// 1 and the chart's default history type. An existing one is assigned to itself to force
		/// the setter to check it again.
		/// </summary>
		private void EnsureSelection()
		{
			if (_chart == null)
			{
				return;
			}

			if (CurrentSelection == null)
			{
				CurrentSelection = new ChartSelection(
					1,
					_chart.DefaultChartHistoryType,
					SelectionFactory.CreateDataDesc(ChartDataType.Time, 1, ""),
					null,
					null);
			}
			else
			{
				CurrentSelection = CurrentSelection;
			}
		}

		/// <summary>
		/// Fields are set directly here, so no notifications fire and no derivation takes place.
		/// The predicate may be null, and Properties then treats ShowEmptyBars as allowed.
		/// </summary>
		public ChartProperties(Func<MenuItemKind, bool> IsChartAllow)
		{
			_selection = new ChartSelection(ChartSelection.ToPeriod(TimePeriods.Minute, 1), -1,
				SelectionFactory.CreateDataDesc(ChartDataType.Time, -1, ""), null, null);

			_drawingType = AdvancedChartDrawingType.Candle;

			_drawingTypes = new List<AdvancedChartDrawingType>();
			_drawingTypeByKey = new Dictionary<string, AdvancedChartDrawingType>();
			_periods = new List<PeriodDesc>();

			_showAllSessions = true;

			_isChartAllowed = IsChartAllow;
		}

		/// <summary>
		/// The choice is remembered per selection key, so returning to, for example, a Range
		/// selection restores the style picked there. UpdateDrawingTypes replaces the value if the
		/// current selection does not offer it.
		/// </summary>
		public AdvancedChartDrawingType DrawingType
		{
			get { return _drawingType; }
			set
			{
				_drawingType = value;
				var sel = GetSelectionKey(_selection);

				if (sel != null)
				{
					_drawingTypeByKey[sel] = _drawingType;
				}

				UpdateDrawingTypes();
			}
		}

		/// <summary>
		/// A null selection yields an empty list. The order of entries matters, because
		/// UpdateDrawingTypes falls back to the first one.
		/// </summary>
		public List<AdvancedChartDrawingType> GetAvailableDrawingTypes(ChartSelection currentSelection)
		{
			List<AdvancedChartDrawingType> rez = new List<AdvancedChartDrawingType>();
			if (currentSelection != null)
			{
				switch (currentSelection.GetDataType())
				{
					case ChartDataType.Time:
						if (currentSelection.GetKind() == SelectionKind.Cluster)
						{
							rez.Add(AdvancedChartDrawingType.Cluster);
						}
						else if (currentSelection.GetKind() == SelectionKind.Profile)
						{
							rez.Add(AdvancedChartDrawingType.Profile);
						}
						else if (currentSelection.GetPeriod() == 0)
						{
							rez.Add(AdvancedChartDrawingType.Line);
						}
						else if ((currentSelection.GetPeriod() % 2011) == 0)
						{
							rez.Add(AdvancedChartDrawingType.Line);
							rez.Add(AdvancedChartDrawingType.Bar);
							rez.Add(AdvancedChartDrawingType.Candle);
							rez.Add(AdvancedChartDrawingType.Dot);
							rez.Add(AdvancedChartDrawingType.DotLine);
							rez.Add(AdvancedChartDrawingType.Forest);
							rez.Add(AdvancedChartDrawingType.Solid);
						}
						else
						{
							rez.Add(AdvancedChartDrawingType.Line);
							rez.Add(AdvancedChartDrawingType.Bar);
							rez.Add(AdvancedChartDrawingType.Candle);
							rez.Add(AdvancedChartDrawingType.Dot);
							rez.Add(AdvancedChartDrawingType.DotLine);
							rez.Add(AdvancedChartDrawingType.Forest);
							rez.Add(AdvancedChartDrawingType.Solid);
						}
						break;
					case ChartDataType.Range:
						rez.Add(AdvancedChartDrawingType.Line);
						rez.Add(AdvancedChartDrawingType.Renko);
						rez.Add(AdvancedChartDrawingType.Dot);
						rez.Add(AdvancedChartDrawingType.DotLine);
						rez.Add(AdvancedChartDrawingType.Forest);
						rez.Add(AdvancedChartDrawingType.Solid);
						break;
					case ChartDataType.ReversalAmount:
						rez.Add(AdvancedChartDrawingType.Kagi);
						break;
					case ChartDataType.NPointReversal:
						rez.Add(AdvancedChartDrawingType.Line);
						rez.Add(AdvancedChartDrawingType.LinesBreak);
						rez.Add(AdvancedChartDrawingType.Dot);
						rez.Add(AdvancedChartDrawingType.DotLine);
						rez.Add(AdvancedChartDrawingType.Forest);
						rez.Add(AdvancedChartDrawingType.Solid);
						break;
					case ChartDataType.PriceChanges:
						rez.Add(AdvancedChartDrawingType.TicTac);
						rez.Add(AdvancedChartDrawingType.Candle);
						break;
					// Volume, and any data type not listed above, offers only Candle.
					default: // Volume
						rez.Add(AdvancedChartDrawingType.Candle);
						break;
				}
			}

			return rez;
		}

		/// <summary>
		/// Precedence: the style stored for the selection key if it is still offered, then Candle
		/// (except for PriceChanges), then Renko, then LinesBreak, then the first entry. For
		/// example, PriceChanges offers TicTac and Candle, skips Candle and gets TicTac, and
		/// ReversalAmount gets Kagi. The fallback steps read _selection's data type and the first
		/// list entry, so they need a non-null selection.
		/// </summary>
		private void UpdateDrawingTypes()
		{
			ChartSelection sel = _selection;
			_drawingTypes = GetAvailableDrawingTypes(sel);

			var selId = GetSelectionKey(_selection);
			if (selId != null && _drawingTypeByKey.ContainsKey(selId) && _drawingTypes.Contains(_drawingTypeByKey[selId]))
			{
				_drawingType = _drawingTypeByKey[selId];
			}
			else if (_drawingTypes.Contains(AdvancedChartDrawingType.Candle) && sel.GetDataType() != ChartDataType.PriceChanges)
			{
				_drawingType = AdvancedChartDrawingType.Candle;
			}
			else if (_drawingTypes.Contains(AdvancedChartDrawingType.Renko))
			{
				_drawingType = AdvancedChartDrawingType.Renko;
			}
			else if (_drawingTypes.Contains(AdvancedChartDrawingType.LinesBreak))
			{
				_drawingType = AdvancedChartDrawingType.LinesBreak;
			}
			else
			{
				_drawingType = _drawingTypes[0];
			}

			Notify(new ChartSettingUpdateCommand(ChartSettingId.DrawingType));
		}

		/// <summary>
		/// _chart is cast to FutureChartManager to read the history types its cache has for the
		/// selection's period.
		/// </summary>
		private void ValidateHistoryMode()
		{
			if (_chart == null || _selection == null)
			{
				return;
			}

			List<int> elist = new List<int>(((FutureChartManager)_chart).DataCache.GetHistoryTypes(_selection.GetPeriod()));
			bool res = false;

			// Auto is always valid. Bar needs a non-zero period and Tick needs period 0, both
			// besides the history type being in the list. Any other mode only needs the history
			// type in the list. A failed check resets the mode to Auto, which re-derives the
			// selection through the HistoryMode setter.
			if (HistoryMode == HistoryMode.Auto)
			{
				res = true;
			}
			else if (HistoryMode == HistoryMode.Bar)
			{
				res = elist.Contains(_selection.HistoryType) && _selection.GetPeriod() != 0;
			}
			else if (HistoryMode == HistoryMode.Tick)
			{
				res = elist.Contains(_selection.HistoryType) && _selection.GetPeriod() == 0;
			}
			else
			{
				res = elist.Contains(_selection.HistoryType);
			}

			if (!res)
			{
				HistoryMode = HistoryMode.Auto;
			}
		}

		/// <summary>
		/// Time selections split into three keys by period ("1Tick" for 0, "Range" for multiples of
		/// 2011, "Time" otherwise). Every other data type uses its enum name. A null selection
		/// gives null, and DrawingType then stores nothing.
		/// </summary>
		private String GetSelectionKey(ChartSelection currentSelection)
		{
			string sss = null;

			if (currentSelection != null)
			{
				ChartDataType ct = currentSelection.GetDataType();

				switch (ct)
				{
					case ChartDataType.Time:

						if (currentSelection.GetPeriod() == 0)
						{
							sss = "1Tick";
						}
						else if ((currentSelection.GetPeriod() % 2011) == 0)
						{
							sss = "Range";
						}
						else
						{
							sss = "Time";
						}
						break;
					case ChartDataType.Range:
					case ChartDataType.ReversalAmount:
					case ChartDataType.NPointReversal:
					case ChartDataType.Volume:
					case ChartDataType.PriceChanges:
					default:
						sss = currentSelection.GetDataType().ToString();
						break;
				}
			}

			return sss;
		}


		public PeriodDesc PeriodDescriptor
		{
			get
			{
				return _periodDescriptor;
			}
			set
			{
				// Only a value that differs by != is applied and notified, so assigning the same
				// descriptor does not recompute the history start.
				if (_periodDescriptor != value)
				{
					_periodDescriptor = value;
					ApplyPeriod(_periodDescriptor);
					Notify(new ChartSettingUpdateCommand(ChartSettingId.Period));
				}
			}
		}

		/// <summary>
		/// Assigning the default through PeriodDescriptor applies it only when it differs from the
		/// current one. Otherwise the kept descriptor is re-applied so the history start follows
		/// the new selection. Period is notified here in every case, so listeners can receive it
		/// twice.
		/// </summary>
		private void UpdatePeriods(bool resetToDefault = false)
		{
			if (CurrentSelection == null)
			{
				return;
			}

			_periods = PeriodHelper.GetPeriods(CurrentSelection.GetPeriod());

			bool foundOldvalInList = false;
			for (int i = 0; i < _periods.Count; i++)
			{
				if (_periodDescriptor == _periods[i])
				{
					foundOldvalInList = true;
					break;
				}
			}

			if (resetToDefault || !foundOldvalInList)
			{
				PeriodDescriptor = PeriodHelper.GetDefaultPeriod(CurrentSelection.GetPeriod());
			}
			else
			{
				ApplyPeriod(_periodDescriptor);
			}

			Notify(new ChartSettingUpdateCommand(ChartSettingId.Period));
		}

		public DateTime SessionDate
		{
			get
			{
				// Fixed and Custom ranges keep the stored date unchanged.
				if (_rangeKind == RangeKind.Fixed || _rangeKind == RangeKind.Custom)
				{
					return _sessionDate;
				}

				DateTime dt = Utils.GetNow();
				// Outside Fixed and Custom ranges the session date follows the clock, moving to
				// 23:59:59 of today once the date changes.
				if (dt.Date != _sessionDate.Date)
				{
					_sessionDate = new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
				}
				return _sessionDate;
			}
			set
			{
				// A value set while the range kind is neither Fixed nor Custom lasts only while it
				// falls on today's date.
				_sessionDate = value;
			}
		}

		public void ApplyPeriod(PeriodDesc descr)
		{
			// The chart's own data cache is used when there is one, otherwise the session cache.
			// Without a trading session, _historyStart is left unchanged.
			DataCacheBase dataCache = (_chart != null && ((FutureChartManager)_chart).DataCache != null) ? ((FutureChartManager)_chart).DataCache : ServiceLocator.GetInstance().Session.DCache;

			if (ServiceLocator.GetInstance().GetTradingSession() == null)
			{
				return;
			}

			DateTime startDate = ServiceLocator.GetInstance().GetTradingSession().GetSessionStart(SessionDate, dataCache, false);

			// When no session start is found for SessionDate, the previous history start is
			// snapped to its session start and the period is not applied.
			if (startDate == DateTime.MinValue)
			{
				startDate = ServiceLocator.GetInstance().GetTradingSession().GetSessionStart(_historyStart, dataCache, false);
				_historyStart = startDate;
				return;
			}
			// Period 1 steps back Koef minutes, from now in a Normal range and from the session
			// start otherwise. For example, Koef 30 in a Normal range gives now minus 30 minutes.
			if (descr.Period == 1)
			{
				if (_rangeKind == RangeKind.Normal)
				{
					startDate = Utils.GetNow().AddMinutes(-descr.Koef);
				}
				else
				{
					startDate = startDate.AddMinutes(-descr.Koef);
				}
			}
			else if (descr.Period == 1440)
			{
				// Without a chart, the days are shifted by Utils.ShiftDays relative to SessionDate
				// and snapped to a session start. With a chart, a plain AddDays is used.
				if (Chart == null)
				{
					Utils.ShiftDays(ref startDate, SessionDate, descr.Koef);
					startDate = ServiceLocator.GetInstance().GetTradingSession().GetSessionStart(startDate, dataCache, false);
				}
				else
				{
					startDate = startDate.AddDays(-descr.Koef);
				}
			}
			else if (descr.Period == 43200)
			{
				int months = -descr.Koef;

				// When the start ticks are below the fixed threshold, the result is set to
				// DateTime.MinValue instead of calling AddMonths, which throws for results before
				// DateTime.MinValue. The year branch below uses the same guard for AddYears.
				if (months < 0 && startDate.Ticks - 26784000000000L < 0L)
				{
					startDate = DateTime.MinValue;
				}
				else
				{
					startDate = startDate.AddMonths(-descr.Koef);
				}
			}
			else if (descr.Period == 525960)
			{
				int years = -descr.Koef;

				if (years < 0 && startDate.Ticks - 316224000000000L < 0L)
				{
					startDate = DateTime.MinValue;
				}
				else
				{
					startDate = startDate.AddYears(-descr.Koef);
				}
			}
			else
			{
				// Any other period keeps the earlier history start, snapped to its session start.
				startDate = ServiceLocator.GetInstance().GetTradingSession().GetSessionStart(_historyStart, dataCache, false);
			}

			_historyStart = startDate;
		}

		public HistoryMode HistoryMode
		{
			get { return _historyMode; }
			set
			{
				// The field is set before deriving, so the nested CurrentSelection call sees the
				// new mode. ValidateHistoryMode may reset the mode to Auto inside that call,
				// before this notification.
				_historyMode = value;
				if (_selection != null)
				{
					CurrentSelection = _selection.Derive(_selection.GetPeriod(), SelectionResolver.Resolve(_historyMode, _chart));
				}
				Notify(new ChartSettingUpdateCommand(ChartSettingId.HistoryMode));
			}
		}

		public bool ShowEmptyBars
		{
			get { return _showEmptyBars; }
			set
			{
				_showEmptyBars = value;
				Notify(new ChartSettingUpdateCommand(ChartSettingId.ShowEmptyBars));
			}
		}

		public bool ShowAllSessions
		{
			get { return _showAllSessions; }
			set
			{
				_showAllSessions = value;
				// Utils.ForceAllSessions overrides any assigned value with true. EnsureSelection
				// then rebuilds the selection with the matching reset flag.
				if (Utils.ForceAllSessions)
				{
					_showAllSessions = true;
				}
				EnsureSelection();
				Notify(new ChartSettingUpdateCommand(ChartSettingId.ShowAllSessions));
			}
		}

		/// <summary>
		/// Only the chart and account references are cleared. No notification is sent.
		/// </summary>
		public override void Dispose()
		{
			_account = null;
			_chart = null;
			_previousChart = null;
		}

		/// <summary>
		/// A new list is built on each read. The drawing-style entry appears only for selections
		/// that are neither cluster nor profile, and the history-mode entry for any non-cluster
		/// selection.
		/// </summary>
		public System.Collections.ArrayList Properties
		{
			get
			{
				ArrayList propArrayList = new ArrayList();

				DynProperty property = null;

				if (CurrentSelection != null && CurrentSelection.GetKind() != SelectionKind.Cluster)
				{
					if (CurrentSelection.GetKind() != SelectionKind.Profile)
					{
						property = new DynProperty("property.gr_type", (int)DrawingType, 185, "property.Data Style");
						List<AdvancedChartDrawingType> alist = GetAvailableDrawingTypes(CurrentSelection);
						property.ObjectVariants = new object[alist.Count];
						for (int i = 0; i < alist.Count; i++)
						{
							((object[])property.ObjectVariants)[i] = new Utils.ComboItem(Localizer.Translate("chart.tool." + alist[i].ToString().ToLower()), (int)alist[i]);
						}
						property.SortIndex = 0;
						property.COMBOBOX_TYPE = 0;
						property.AssignedProperty.AddRange(new string[] { "property.bodyColor", "property.borderColor", "property.wickColor", "property.Doji", "property.barsHiLowColor", "property.solidPriceColor", "property.HistogramLineColor" });
						property.DynPropertyRelationType = DynPropertyRelation.Dependent;
						propArrayList.Add(property);
					}

					property = new DynProperty("HistoryType", (int)HistoryMode, 185, "property.Data Style");
					Array allValues = Enum.GetValues(typeof(HistoryMode));
					ArrayList allValuesList = new ArrayList();

					if (_selection != null)
					{
						for (int i = 0; i < allValues.Length; i++)
						{
							// Only the history modes ContextMenuBuilder reports as enabled for
							// this period and chart are offered. With none, the entry is moved to
							// the hidden group.
							ActionState state = ContextMenuBuilder.GetState(new SelectionResolver((HistoryMode) allValues.GetValue(i)), _selection.GetPeriod(), Chart, HistoryMode);
							if (state.IsEnabled)
							{
								allValuesList.Add(new Utils.ComboItem(Localizer.Translate(state.TitleKey), (int)(HistoryMode) allValues.GetValue(i)));
							}
						}
					}

					if (allValuesList.Count > 0)
					{
						property.ObjectVariants = allValuesList.ToArray();
					}
					else
					{
						property.Group = "property.hidden";
					}

					property.SortIndex = 1;
					property.COMBOBOX_TYPE = 0;
					property.AssignedProperty.AddRange(new string[] { "property.BidLineColor", "property.AskLineColor", "property.LastPriceLineColor" });
					property.DynPropertyRelationType = DynPropertyRelation.Dependent;
					propArrayList.Add(property);
				}

				String separatorGroup = "#2#" + Localizer.Translate("property.SeparatorGroup.Show");

				if (_isChartAllowed == null || _isChartAllowed.Invoke(MenuItemKind.ShowEmptyBars))
				{
					property = new DynProperty("property.ShowEmptyBars", ShowEmptyBars, 4, "property.Time Scale");
					property.SeparatorGroup = separatorGroup;
					property.SortIndex = 1;
					propArrayList.Add(property);
				}

				if (!Utils.ForceAllSessions)
				{
					property = new DynProperty("property.showAllSessions", ShowAllSessions, 4, "property.Time Scale");
					property.SeparatorGroup = separatorGroup;
					property.SortIndex = 2;
					propArrayList.Add(property);
				}

				// The serialized selection and the period's Period and Koef go into hidden entries
				// so that callBack can restore them.
				if (_selection != null)
				{
					property = new DynProperty("timeFrameInfo", _selection.Serialize(), 3, "property.hidden");
					property.SortIndex = 2;
					propArrayList.Add(property);
				}

				if (_periodDescriptor != null)
				{
					propArrayList.Add(new DynProperty("HistoryPeriod", _periodDescriptor.Period, 0, "property.hidden"));
					propArrayList.Add(new DynProperty("HistoryKoef", _periodDescriptor.Koef, 0, "property.hidden"));
				}

				return propArrayList;
			}
		}

		/// <summary>
		/// Entries are applied in a fixed order: history mode, sessions, empty bars, time frame,
		/// period, then drawing style last, so the style is stored under the key of the selection
		/// just applied. res records whether a final self-assignment is needed to re-derive the
		/// selection.
		/// </summary>
		public void callBack(System.Collections.ArrayList v)
		{
			bool res = false;

			var prop = DynProperty.FindProperty(v, "HistoryType");
			if (prop != null && prop.Value is int && ((int)HistoryMode) != (int) prop.Value)
			{
				HistoryMode = (HistoryMode) (int) prop.Value;
				res = true;
			}

			prop = DynProperty.FindProperty(v, "property.showAllSessions");
			if (prop != null && prop.Value is bool && ShowAllSessions != (bool) prop.Value)
			{
				ShowAllSessions = (bool) prop.Value;
				res = true;
			}

			prop = DynProperty.FindProperty(v, "property.ShowEmptyBars");
			if (prop != null && prop.Value is bool && ShowEmptyBars != (bool) prop.Value)
			{
				ShowEmptyBars = (bool) prop.Value;
				res = true;
			}

			prop = DynProperty.FindProperty(v, "timeFrameInfo");
			// The time frame is ignored while Utils.IsTimeFrameLocked. Assigning it re-derives the
			// selection already, so res is cleared.
			if (!Utils.IsTimeFrameLocked && prop != null && prop.Value is String)
			{
				ChartSelection selection = ChartSelection.Parse((string) prop.Value);
				SpreadPlan selSP = _account != null ? _account.SpreadPlan : null;
				ResetFlag resetFlag = new ResetFlag(!_showAllSessions);

				CurrentSelection = selection.Derive(selection.HistoryType, selSP, resetFlag);

				res = false;
			}

			int hPeriod = -1;
			int hKoef = -1;

			prop = DynProperty.FindProperty(v, "HistoryPeriod");
			if (prop != null && prop.Value is int)
			{
				hPeriod = (int) prop.Value;
			}

			prop = DynProperty.FindProperty(v, "HistoryKoef");
			if (prop != null && prop.Value is int)
			{
				hKoef = (int) prop.Value;
			}

			// The period is applied only when both HistoryPeriod and HistoryKoef are present as
			// non-negative integers. Both default to -1 when absent.
			if (hPeriod >= 0 && hKoef >= 0)
			{
				PeriodDescriptor = new PeriodDesc(hKoef, hPeriod);
			}

			prop = DynProperty.FindProperty(v, "property.gr_type");
			if (prop != null && prop.Value is int)
			{
				DrawingType = (AdvancedChartDrawingType) (int) prop.Value;
			}

			if (res)
			{
				CurrentSelection = CurrentSelection;
			}
		}
	}
}
