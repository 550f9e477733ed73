/*
 * Builds the selector's list of generated option entries, one per option, expiration setting and
 * route, each tied to a forward base (underlier) instrument found in the instruments cache.
 * Options arrive through FillInstrumentsList when the list is filled and through
 * MultiDataCache_OnAddInstrumentEvent when the cache reports new instruments. Both paths call
 * AddOptions2list, which expands options with FcreateInstrumentsList and merges the result into
 * the shared AllInstruments under a lock, skipping TradableId and RouteId pairs already present
 * and re-sorting. Pattern lookups expand the base result the same way but with nonFixedList true,
 * which can add generated underlier entries. Selection and single-instrument lookups then search
 * AllInstruments.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Collections;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using System.Threading;
using LorbeVik.Cache.Instruments;
using TradeLogicUserCore;
using BrokerModels;
using AppPaths;
using PatternComparer = AccountLookup.InstrumentComparer;

namespace Actions
{
   public class OptionInstrumentList : InstrumentSelector
   {
      /// <summary>
      /// The getter is constant, so the base selector always treats this list as option master
      /// lookup.
      /// </summary>
      public override bool IsOptionMasterLookupMode
      {
         get
         {
            return true;
         }
      }

      public OptionInstrumentList(): base()
      {
      }

      protected override void FillInstrumentsList()
      {
         // Seeds the list from all options the cache facade returns; expansion and de-duplication
         // happen in AddOptions2list.
         AddOptions2list(ApplicationContext.TerminalContext().UserCore.InstrumentsCacheFacade().GetOptions());
      }

      protected override void GetNonFixedInstrumentList(string pattern, out List<Instrument> res, CancellationToken cancellationToken, List<string> exchanges = null, List<InstrumentTypeEnum> instrumentTypes = null, bool generateStrikes = true, byte? deliveryMethod = null)
      {
         base.GetNonFixedInstrumentList(pattern, out res, cancellationToken, exchanges, instrumentTypes, generateStrikes, deliveryMethod);
         // The base result is replaced by its expansion with nonFixedList true, so an option with
         // no forward base instruments still yields a generated underlier entry instead of
         // nothing.
         res = FcreateInstrumentsList(res, true);
      }

      protected override async void SetDefaultSelection(Instrument defaultInstrument, Instrument previouseInstrument)
      {
         // Fallback order is the explicit default, then the previous instrument, then a cache
         // lookup of the default description; the rest of the method runs only after that lookup
         // completes.
         var instrument = defaultInstrument ?? previouseInstrument ?? await ((IInstrumentCache)ApplicationContext.TerminalContext().UserCore.InstrumentsCacheFacade()).FindInstrument(InstrumentDescription.DefaultInstrumentDescription);
         // A candidate missing from AllInstruments is replaced by the entry whose description
         // equals SelectedDescription, when one is set; that search can also give null.
         if (instrument == null || (instrument != null && !AllInstruments.Contains(instrument)))
         {
            if (SelectedDescription != null)
               instrument = AllInstruments.Find(i => SelectedDescription.Equals(i?.InstrumentDescription));                        
         }
         if (instrument != null)
         {
            // The match compares descriptions with ==, and SingleOrDefault throws if more than one
            // entry matches.
            Instrument res = AllInstruments.SingleOrDefault(i => i.InstrumentDescription == instrument.InstrumentDescription);
            // When no entry matches, the first list entry is chosen, so a non-empty list always
            // ends with a selection.
            if (res != null)
            {               
               SelectedInstrument = res;
            }
            else if (AllInstruments.Count > 0)
               SelectedInstrument = AllInstruments[0];
         }
         else if (AllInstruments.Count > 0)
            SelectedInstrument = AllInstruments[0];
      }

      protected override Instrument GetNonFixedInstrument(InstrumentDescription instrDescr)
      {
         // An entry already found by FindInstrument is returned before any search of
         // AllInstruments.
         Instrument res = FindInstrument(instrDescr, false);
         if (res != null)
            return res;

         // When the cache facade has no instrument for the id and route pair, no generated entry
         // is looked for.
         if (ApplicationContext.TerminalContext().UserCore.InstrumentsCacheFacade().GetInstrument(instrDescr.InstrumentId, instrDescr.RouteId) == null)
            return null;

         List<Instrument> instrList = AllInstruments;
         if (AllInstruments.Count > 0)
         {
            // Candidates must match InstrumentId and RouteId; a single candidate is returned as
            // is, otherwise TradableId narrows them and the first remaining one wins, e.g. three
            // candidates with one matching TradableId give that one.
            var instrumentCandidates = instrList.FindAll(x => instrDescr.InstrumentId == x?.InstrumentDescription?.InstrumentId && instrDescr.RouteId == x?.InstrumentDescription?.RouteId);
            if (instrumentCandidates.Count == 1)
            {               
               return instrumentCandidates[0];
            }
            else
            {
               instrumentCandidates = instrumentCandidates.FindAll(x => instrDescr.TradableId == x.InstrumentDescription.TradableId);
               if (instrumentCandidates.Count > 0)
                  return instrumentCandidates[0];
            }
         }         
         return null;         
      }

      protected override void MultiDataCache_OnAddInstrumentEvent(MultiDataCache sender, Instrument[] instruments)
      {
         // Added instruments are ignored unless the user core requires option underliers to be
         // loaded.
         if (!ApplicationContext.TerminalContext().UserCore.LoadOptionUnderliersRequired())
            return;

         // Returns early when no added instrument is a visible NonFix one; Distinct and Count only
         // test for emptiness here.
         if (instruments.Where(x => x.InstrType == InstrumentTypeEnum.NonFix && !x.InvisibleByUpdateHideRouteMode).Select(x => Option.GetInstrumentKey(x.SourceName, x.RouteName)).Distinct().Count() == 0)
            return;
         List<Instrument> newAddedOptions = new List<Instrument>();
         foreach (Instrument instrument in instruments)
         {
            if (instrument.InstrType == InstrumentTypeEnum.NonFix)
            {
               // Each NonFix instrument is swapped for the data cache's instance with the same
               // InstrumentId and RouteId, and skipped if there is none.
               Instrument optionInstrument = ApplicationContext.TerminalContext().UserCore.DCache.Instruments.GetInstrument(instrument.InstrumentId, instrument.RouteId);
               if (optionInstrument != null)
                  newAddedOptions.Add(optionInstrument);
            }
         }
         AddOptions2list(newAddedOptions);
         // NonFix instruments whose expiration dates are not all loaded are expanded again from
         // the event's own objects; AddOptions2list drops pairs already listed.
         IEnumerable<Instrument> suiteableOptions = instruments.Where(x => x.InstrType == InstrumentTypeEnum.NonFix && !x.AllExpDateLoaded).Select(x => x);
         if (suiteableOptions.Count() > 0)
            AddOptions2list(suiteableOptions);
      }

      private Instrument GetNoFixedOptionInstrument(Instrument option, InstrDateSettings expDate, bool nonFixedList, int routeId)
      {
         // Forward base instruments come from option.ForwardBaseInstrumentID. When there are none,
         // only the non-fixed list gets an entry: an underlier generated from the expiration
         // setting's underlier fields.
         List<Instrument> modelNFCOptionInstruments = ApplicationContext.TerminalContext().UserCore.InstrumentsCacheFacade().GetForwardBaseInstruments(option.ForwardBaseInstrumentID);
         if (modelNFCOptionInstruments.Count == 0)
         {
            if (nonFixedList)           
               return GenerateOptionUnderlier(option, routeId, expDate.UnderlierTradableId, expDate.Underlier);
            
            return null;
         }
         List<Instrument> forwardBaseInstrumentCandidates = new List<Instrument>();
         if (!nonFixedList)
         {
            // For the main list, an expiration with an underlier date but no underlier tradable id
            // gives nothing; with a date, candidates are filtered by that tradable id, and without
            // one every forward base is a candidate.
            if(expDate.UnderlierDate != null && expDate.UnderlierTradableId == null)            
               return null;
            
            if (expDate.UnderlierDate != null)
               forwardBaseInstrumentCandidates = modelNFCOptionInstruments.FindAll(x => x.TradableId == expDate.UnderlierTradableId);
            else
               forwardBaseInstrumentCandidates = modelNFCOptionInstruments;
         }
         else if (modelNFCOptionInstruments.Count > 0)
         {
            // The non-fixed list always filters candidates by the expiration's underlier tradable
            // id.
            forwardBaseInstrumentCandidates = modelNFCOptionInstruments.FindAll(x => x.TradableId == expDate.UnderlierTradableId);
         }
         Instrument res = null;
         if (forwardBaseInstrumentCandidates.Count > 0)
         {
            // A candidate on the requested route is preferred, otherwise the first candidate; e.g.
            // candidates on routes 3 and 5 with routeId 5 give the route 5 one.
            List<Instrument> instrWithPreferedRoute = forwardBaseInstrumentCandidates.FindAll(x => x.RouteId == routeId).ToList();
            if (instrWithPreferedRoute.Count > 0)
               res = instrWithPreferedRoute[0];
            else
               res = forwardBaseInstrumentCandidates[0];
         }
         if (res == null)
            res = modelNFCOptionInstruments.FirstOrDefault(baseInstrument => baseInstrument.RouteId == routeId);
         return res;
      }

      private List<Instrument> GetOptionInstruments2List(Instrument option, InstrDateSettings expDate, bool nonFixedList)
      {
         List<Instrument> res = new List<Instrument>();
         List<int> tradableRoutes = new List<int>(option.TradableRoutes);
         List<int> supportedRoutes = new List<int>(option.RoutesSupported);
         // hideRoute is true only when the option has at most one tradable and at most one
         // supported route; the same value goes to every entry built here.
         bool hideRoute = tradableRoutes.Count <= 1 && supportedRoutes.Count <= 1;
         // Tradable routes are expanded first, then supported routes that are not also tradable,
         // so a route in both lists is processed once.
         for (var t = 0; t < option.TradableRoutes.Count; t++)
         {
            int tradableId = option.TradableRoutes[t];
            Instrument forwardBaseInstrument = GetNoFixedOptionInstrument(option, expDate, nonFixedList, tradableId);
            if (forwardBaseInstrument != null)
               res.Add(GenerateNoFixedOptionInstrument(option, forwardBaseInstrument, hideRoute));
         }

         for (var t = 0; t < option.RoutesSupported.Count; t++)
         {
            int supportedId = option.RoutesSupported[t];
            if (!option.TradableRoutes.Contains(supportedId))
            {
               Instrument forwardBaseInstrument = GetNoFixedOptionInstrument(option, expDate, nonFixedList, supportedId);
               if (forwardBaseInstrument != null)
                  res.Add(GenerateNoFixedOptionInstrument(option, forwardBaseInstrument, hideRoute));
            }
         }     
         return res;
      }

      private Instrument GenerateNoFixedOptionInstrument(Instrument option, Instrument baseInstrument, bool hideRoute)
      {
         // Fields come from the base instrument when present, otherwise from the option; the entry
         // is then forced to NonFix and given the option's id.
         InstrumentMessage msg = baseInstrument?.CreateInstrumentMessage() ?? option.CreateInstrumentMessage();
         msg.InstrType = InstrumentTypeEnum.NonFix;
         // The name is the base short name, plus the option short name in parentheses when
         // UseOptionDescription is set; e.g. base "XYZ", option "OPT", route "R1" give "XYZ
         // (OPT):R1".
         string baseSymbol = (baseInstrument?.ShortName ?? option.ShortName) + (option.UseOptionDescription ? " (" + option.ShortName + ")" : "");
         msg.Name = baseSymbol + ":" + option.RouteName;
         msg.TradingMode = TradingMode.Unknown;
         msg.Id = option.InstrumentId;
         msg.QuotingType = baseInstrument?.QuotingType ?? option.QuotingType;
         msg.AllowUpdateHideRouteMode = false;
         Option optionInstrument = option as Option;
         if (optionInstrument != null)
         {
            msg.VariableTickList = optionInstrument.VariableTickList;
         }
         // The entry shares the source option's data cache and RouteId and keeps the base
         // instrument as its ForwardBaseInstrument.
         Option res = new Option(null, ((IDataCacheHolder)option).DataCache, msg, msg.TradableId, option.RouteId);
         res.ForwardBaseInstrument = baseInstrument;
         res.SourceName = option.FullName;
         res.ShortName = baseSymbol;
         res.SetHideRouteMode(hideRoute);
         return res;
      }

      private Instrument GenerateOptionUnderlier(Instrument option, int routeId, string underlierTradableId, string underlierName)
      {
         // Builds a Fixed entry under the option's id that carries the underlier's tradable id and
         // name, with unknown quoting type and GroupId set to -1.
         InstrumentMessage msg = option.CreateInstrumentMessage();
         msg.InstrType = InstrumentTypeEnum.Fixed;
         msg.Name = underlierName;
         msg.TradingMode = TradingMode.Unknown;
         msg.Id = option.InstrumentId;
         msg.TradableId = underlierTradableId;
         msg.QuotingType = QuotingType.Unknown;
         msg.AllowUpdateHideRouteMode = false;
         Option res = new Option(null, ((IDataCacheHolder)option).DataCache, msg, msg.TradableId, option.RouteId);
         res.SourceName = underlierName;
         res.GroupId = -1;
         return res;
      }

      private List<Instrument> FcreateInstrumentsList(IEnumerable<Instrument> options, bool nonFixedList)
      {
         List<Instrument> respList = new List<Instrument>();
         foreach (Instrument option in options)
         {
            // Every expiration setting of every option is expanded, so one option can produce many
            // entries.
            foreach (var expDate in option.InstrDateSettingsList)
            {
               respList.AddRange(GetOptionInstruments2List(option, expDate, nonFixedList));
            }
         }
         List<Instrument> res = new List<Instrument>();
         foreach (var fakeUnderlier in respList)
         {
            // Keeps only the first entry for each TradableId and RouteId pair; later ones from
            // other options or expirations are dropped.
            if (res.Where(x => x.TradableId == fakeUnderlier.TradableId && x.RouteId == fakeUnderlier.RouteId).Count() == 0)
               res.Add(fakeUnderlier);
         }
         return res;
      }

      private void AddOptions2list(IEnumerable<Instrument> options)
      {
         List<Instrument> newOptionList = FcreateInstrumentsList(options, false);

         // Both the fill path and the cache add event write through here, so filtering, appending
         // and sorting all happen under one lock on AllInstruments.
         lock (AllInstruments)
         {
            // The filter only checks against entries already in AllInstruments; duplicates within
            // newOptionList were removed earlier by FcreateInstrumentsList.
            IEnumerable<Instrument> newOptions = newOptionList.Where(x => AllInstruments.FirstOrDefault(y => y.TradableId == x.TradableId && y.RouteId == x.RouteId) == null);
            AllInstruments.AddRange(newOptions);
            // Re-sorting with PatternComparer after each merge keeps the whole list in comparer
            // order.
            AllInstruments.Sort(new PatternComparer());
         }
      }


   }
}
