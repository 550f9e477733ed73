/*
 * Builds code-53 news requests and turns their answers into headline models. ProcessGetNews fills
 * a search from the caller's time range, count and optional quote route, and sends it. It then
 * waits either on a ReferenceCollector, for servers that support news ranges, or on a single
 * OrderMatcher, and converts every NewsListResponse received through ConvertNewsItems.
 * ProcessNewsTableRequest asks for one headline by id and copies the first converted headline's
 * content to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages
{
	// message id = 53
	internal class NewsSearchRequest : TradeMessageBase
	{
		public NewsSearchRequest() : this(new FieldSet())
		{
		}

		public NewsSearchRequest(FieldSet fieldSet) : base(fieldSet)
		{
			Code = 53;
		}

		public string GetTheme()
		{
			// Each getter casts the stored field directly, so the field must hold a value of the
			// matching type.
			return (string)GetField(fieldIds.Theme);
		}
		public void SetTheme(string theme)
		{
			SetField(fieldIds.Theme, theme);
		}
		public string GetSource()
		{
			return (string)GetField(fieldIds.Source);
		}
		public void SetSource(string source)
		{
			SetField(fieldIds.Source, source);
		}
		public string GetSymbol()
		{
			return (string)GetField(fieldIds.Symbol);
		}
		public void SetSymbol(string symbol)
		{
			SetField(fieldIds.Symbol, symbol);
		}
		public bool IsUpperCaseSearch()
		{
			return (bool)GetField(fieldIds.IsUppercaseSearch);
		}
		public void SetUpperCaseSearch(bool isUpperCaseSearch)
		{
			SetField(fieldIds.IsUppercaseSearch, isUpperCaseSearch);
		}
		public bool IsContentSearch()
		{
			return (bool)GetField(fieldIds.IsContentSearch);
		}
		public void SetContentSearch(bool isContentSearch)
		{
			SetField(fieldIds.IsContentSearch, isContentSearch);
		}
		public bool IsEventSearch()
		{
			return (bool)GetField(fieldIds.IsEventSearch);
		}
		public void SetEventSearch(bool isEventSearch)
		{
			SetField(fieldIds.IsEventSearch, isEventSearch);
		}
		public int GetPriority()
		{
			return (int)GetField(fieldIds.Priority);
		}
		public void SetPriority(int priority)
		{
			SetField(fieldIds.Priority, priority);
		}
		public DateTime GetStartTime()
		{
			return (DateTime)GetField(fieldIds.StartTime);
		}
		public void SetStartTime(DateTime time)
		{
			SetField(fieldIds.StartTime, time);
		}
		public DateTime GetEndTime()
		{
			return (DateTime)GetField(fieldIds.EndTime);
		}
		public void SetEndTime(DateTime time)
		{
			SetField(fieldIds.EndTime, time);
		}
		public string GetCategory()
		{
			return (string)GetField(fieldIds.Category);
		}
		public void SetCategory(string category)
		{
			SetField(fieldIds.Category, category);
		}
		public int GetId()
		{
			// This id is kept in the LevelId field.
			return (int)GetField(fieldIds.LevelId);
		}
		public void SetId(int id)
		{
			SetField(fieldIds.LevelId, id);
		}
		public void SetCount(int count)
		{
			SetField(fieldIds.Count, count);
		}
		public static void ProcessGetNews(MessageProcessor2 processor, Messages3.GetNewsMessage getNewsMessage)
		{
			// There is no try/catch here, so exceptions from building, sending or waiting reach
			// the caller.
			var time = getNewsMessage.GetStartTime();
			var endTime = getNewsMessage.GetEndTime();

			var message = new NewsSearchRequest();
			// Apart from the start, end and count taken from the caller, the search uses fixed
			// values: no content or event search, null symbol, source and category, priority 0,
			// upper-case search and an empty theme.
			message.SetContentSearch(false);
			message.SetEventSearch(false);
			message.SetSymbol(null);
			message.SetSource(null);
			message.SetCategory(null);
			message.SetPriority(0);
			message.SetStartTime(time);
			message.SetEndTime(endTime);
			message.SetUpperCaseSearch(true);
			message.SetTheme("");
			message.SetCount(getNewsMessage.GetCount());
			var instrId = getNewsMessage.GetQuoteRouteId();

			// The quote route id, when given, goes in as a group of its own.
			if (instrId != null)
			{
				var instrument = new QuoteRouteFields();
				instrument.SetQuoteRouteId(instrId.Value);
				message.Fields.AddGroup(instrument);
			}

			var reqId = message.ReadRequestId();
			message.SetField(processor.FieldIds.RequestId, (int)reqId);
			processor.SendRequest(message);
			// A server whose maximum field number reaches NewsRange gets a ReferenceCollector,
			// which gathers several responses; otherwise a single result is awaited through an
			// OrderMatcher.
			var mess = processor.ServerMaxFieldNumber >= processor.FieldIds.NewsRange ? new ReferenceCollector() : new OrderMatcher();
			mess.ReferenceId = reqId;
			// When Settings?.Timeout yields null, 10 * 1000 is used.
			var processTimeout = processor.Settings?.Timeout ?? 10 * 1000;
			processor.OrderCache.WaitForResponse(mess, processTimeout, 25);

			var headlineRangeProcessMessage = mess as ReferenceCollector;
			if (headlineRangeProcessMessage != null)
			{
				var headlines = new List<InstrumentModels.HeadlineItem>();
				// The foreach casts every collected item to NewsListResponse and joins the
				// headlines of all responses in the order of Collected. SetHeadlines is called
				// even when the list ends up empty.
				foreach (NewsListResponse headline in headlineRangeProcessMessage.Collected)
				{
					var console = ConvertNewsItems(processor, headline);

					for (int i = 0; i < console.Count; i++)
						headlines.Add(new InstrumentModels.HeadlineItem(console[i], (TradingModels.NewsCallback)null));
				}
				getNewsMessage.SetHeadlines(headlines);
			}
			else
			{
				// In this branch, headlines are set only when a NewsListResponse came back;
				// otherwise the caller's headlines are left untouched.
				var mess1 = mess.ResultMessage as NewsListResponse;
				if (mess1 != null)
				{
					var addToUpdateHachedIdentifire = new List<InstrumentModels.HeadlineItem>();
					var headlines = ConvertNewsItems(processor, mess1);

					for (int i = 0; i < headlines.Count; i++)
						addToUpdateHachedIdentifire.Add(new InstrumentModels.HeadlineItem(headlines[i], (TradingModels.NewsCallback)null));
					getNewsMessage.SetHeadlines(addToUpdateHachedIdentifire);
				}
			}
		}

		public static List<NewsModels.NewsHeadline> ConvertNewsItems(MessageProcessor2 processor, NewsListResponse message)
		{
			var headlines = new List<NewsModels.NewsHeadline>();
			// Each group with id 10, read as a NotificationMessage, gives one headline, in group
			// order.
			var headlinesLst = message.Fields.GetGroups<NotificationMessage>(10);

			for (int j = 0; j < headlinesLst.Count; j++)
			{
				var instrument = headlinesLst[j];

				var headline = new NewsModels.NewsHeadline();
				headlines.Add(headline);

				// Id is the notification id as text, and TimeTicks is the Ticks value of its time.
				headline.Id = instrument.GetNotificationId().ToString();
				var date = instrument.GetTime();
				headline.TimeTicks = date.Ticks;
				headline.Theme = instrument.GetTheme();

				// An optional field missing from a group becomes "": a group with no link gives
				// Link "". A priority of 3, when present, gives "3".
				if (instrument.HasField(processor.FieldIds.Source))
					headline.Source = instrument.GetSource();
				else
					headline.Source = "";

				if (instrument.HasField(processor.FieldIds.Link))
					headline.Link = instrument.GetLink();
				else
					headline.Link = "";

				if (instrument.HasField(processor.FieldIds.Priority))
					headline.Priority = instrument.GetPriority().ToString();//priority
				else
					headline.Priority = "";

				if (instrument.HasField(processor.FieldIds.Category))
				{
					headline.Category = instrument.GetCategory();//category
				}
				else
				{
					headline.Category = "";
				}

				if (instrument.HasField(processor.FieldIds.Symbol))
				{
					headline.Symbol = instrument.GetSymbol();
				}
				else
				{
					headline.Symbol = "";
				}

				// LevelId is left at its default when the field is absent.
				if (instrument.HasField(processor.FieldIds.LevelId))
				{
					headline.LevelId = instrument.GetLevelId();
				}
				headline.Content = TextChunk.JoinContent(instrument);
			}

			return headlines;
		}

		public static void ProcessNewsTableRequest(MessageProcessor2 processor, Messages3.NewsTableMessage pTable)
		{
			var message = new NewsSearchRequest();

			var headlineReference = new HeadlineReference();
			message.Fields.AddGroup(headlineReference);
			// long.Parse throws on a null or non-numeric headline id, and with no catch here the
			// exception reaches the caller before anything is sent.
			headlineReference.SetHeadlineId(long.Parse(pTable.GetHeadlineId()));

			var reqId = message.ReadRequestId();
			message.SetField(processor.FieldIds.RequestId, (int)reqId);
			processor.SendRequest(message);

			var mess = new OrderMatcher();
			mess.ReferenceId = reqId;
			var processTimeout = processor.Settings?.Timeout ?? 10 * 1000;
			processor.OrderCache.WaitForResponse(mess, processTimeout, 25);

			var headlineMessage1 = mess.ResultMessage as NewsListResponse;
			// Content is cleared first, so a missing or empty answer leaves "" rather than an
			// older value.
			pTable.SetContent("");

			if (headlineMessage1 != null)
			{
				var headlines = ConvertNewsItems(processor, headlineMessage1);

				// Only the first headline's content is used.
				if (headlines.Count > 0)
					pTable.SetContent(headlines[0].Content);
			}
		}
	}
}
