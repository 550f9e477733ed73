using System.Xml;

namespace Screens
{
    /// <summary>
    /// Names the main window calls on the session and its report messages. The session's saved basket orders as the main window loads and saves them with the workspace: the
    /// "BasketOrderSettings" node (one basketListElement per basket list, holding its orders) is the trading data
    /// manager's BasketOrderXml; the window reads it back at start (LoadBasketOrderSettings) and adds it to the
    /// settings document it saves (SaveToXml).
    /// </summary>
    internal static class MainFormSessionNames
    {
        extension(Charting.UserSession session)
        {
            public void LoadBasketOrderSettings(XmlNode node)
            {
                if (session.Manager != null)
                {
                    session.Manager.BasketOrderXml = node;
                }
            }

            public XmlNode SaveToXml()
            {
                return session.Manager?.BasketOrderXml;
            }

            /// <summary>
            /// The window's layout is refreshed (fonts, panels, menu, captions) whenever the user's rights arrive anew
            /// (OnIsAllowedChanged: a connection's rules changed); a second call replaces the handler set before.
            /// </summary>
            public void SetLayoutRefreshHandler(System.Action handler)
            {
                if (layoutRefreshHandler != null)
                {
                    session.OnIsAllowedChanged -= layoutRefreshHandler;
                }
                layoutRefreshHandler = handler == null ? null : new AdvancedControls.RefreshHandler(handler);
                if (layoutRefreshHandler != null)
                {
                    session.OnIsAllowedChanged += layoutRefreshHandler;
                }
            }
        }

        private static AdvancedControls.RefreshHandler layoutRefreshHandler;

        /// <summary>Runs the layout refresh the window registered (nothing when none is).</summary>
        internal static void RefreshLayoutForRights()
        {
            layoutRefreshHandler?.Invoke();
        }

        extension(Charting.UserSession session)
        {
            /// <summary>
            /// Where the session's event notices go (the main window's order toasts); a second call replaces the handler
            /// set before. Nothing in the session raises a notice yet, so the handler is only kept.
            /// </summary>
            public void SetEventNoticeHandler(System.Action<OrderNotice.NoticeParameters> handler)
            {
                eventNoticeHandler = handler;
            }

            /// <summary>Where the session's product errors go (the main window's error toast, its text); kept as the notices' handler.</summary>
            public void SetProductsErrorHandler(System.Action<string> handler)
            {
                productsErrorHandler = handler;
            }

            /// <summary>Where the session's message boxes go (caption, message: the main window shows them); kept as the notices' handler.</summary>
            public void SetMessageBoxHandler(System.Action<string, string> handler)
            {
                messageBoxHandler = handler;
            }
        }

        extension(Charting.UserSession session)
        {
            /// <summary>
            /// The session's script modules as the main window follows them (the compiled modules it records): the
            /// script manager over the session's module store, as the script lookup reaches it; null without a store.
            /// </summary>
            public App.Panels.ScriptManager GetModuleLoader()
            {
                return App.Panels.ScriptManager.For(session.Manager?.ModuleStore);
            }
        }

        extension(App.Panels.ScriptManager modules)
        {
            /// <summary>A module was loaded: the store tells it as a changed script (its IndicatorChanged).</summary>
            public void AddModuleLoadedHandler(App.Panels.ScriptChangedHandler handler)
            {
                modules?.AddScriptChangedListener(handler);
            }

            /// <summary>
            /// A module was reloaded (its file changed): the store tells it with the same IndicatorChanged, so a handler
            /// given for both loads and reloads is registered once.
            /// </summary>
            public void AddModuleReloadedHandler(App.Panels.ScriptChangedHandler handler)
            {
                modules?.AddScriptChangedListener(handler);
            }
        }

        private static System.Action<OrderNotice.NoticeParameters> eventNoticeHandler;

        private static System.Action<string> productsErrorHandler;

        private static System.Action<string, string> messageBoxHandler;

        extension(Resources.OrderTooltip tooltip)
        {
            /// <summary>The notice an order toast was made from (kept with the toast).</summary>
            public OrderNotice.NoticeParameters Parameters
            {
                get
                {
                    OrderNotice.NoticeParameters parameters;
                    return noticeOfTooltip.TryGetValue(tooltip, out parameters) ? parameters : null;
                }
                set
                {
                    noticeOfTooltip.Remove(tooltip);
                    noticeOfTooltip.Add(tooltip, value);
                }
            }
        }

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Resources.OrderTooltip, OrderNotice.NoticeParameters> noticeOfTooltip =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Resources.OrderTooltip, OrderNotice.NoticeParameters>();

        extension(TradeHistory.DataCache2 cache)
        {
        }

        extension(Charting.UserSession session)
        {
            /// <summary>
            /// The session start waits here until the session's data is in (the trading data manager is ready, or its
            /// Connected comes): done at once when it already is.
            /// </summary>
            public System.Threading.Tasks.Task InitializeAsync()
            {
                if (session.IsReady)
                {
                    return System.Threading.Tasks.Task.CompletedTask;
                }
                var loaded = new System.Threading.Tasks.TaskCompletionSource<bool>();
                System.Action listener = null;
                listener = () =>
                {
                    session.RemoveLoadedListener(listener);
                    loaded.TrySetResult(true);
                };
                session.AddLoadedListener(listener);
                if (session.IsReady)
                {
                    listener();
                }
                return loaded.Task;
            }

            /// <summary>The session's basket orders (null while the session has no data manager).</summary>
            public SessionOrderBasket GetOrderBasket()
            {
                return session.Manager == null ? null : new SessionOrderBasket(session.Manager);
            }

            /// <summary>The terminal-wide account filter to set up at the session start (null while none is made).</summary>
            public FilterDataProvider GetFilterDataProvider()
            {
                Instruments2.ActionGate gate = Instruments2.ActionGate.Current;
                return gate == null ? null : new FilterDataProvider(gate);
            }
        }

        extension(App.Messages2.DetailMessage message)
        {
            /// <summary>
            /// The account a report is about: its "AdditionalProperty.Account" row holds the account's login (the order,
            /// position, margin-call and account-operation reports write it after the user row); null when the report
            /// names no account or the session does not know it.
            /// </summary>
            /// <summary>A notice is shown for every report (no setting here narrows them).</summary>
            public bool IsTooltipRequired()
            {
                return true;
            }

            /// <summary>The report's status: an error report (its log level Error) or none.</summary>
            public Instruments2.EventStatus GetStatus()
            {
                return message.LogLevel == App.Messages2.ConnectionState.Error ? Instruments2.EventStatus.Error : Instruments2.EventStatus.None;
            }

            /// <summary>Where the report comes from: the server (the only origin a report carries here).</summary>
            public MessageOrigin GetOrigin()
            {
                return MessageOrigin.Default;
            }

            public com.TalnoNor.Trading.cache.Account GetAccount()
            {
                if (message.Data == null)
                {
                    return null;
                }
                foreach (string[] row in message.Data)
                {
                    if (row != null && row.Length > 1 && row[0] == "AdditionalProperty.Account" && !string.IsNullOrEmpty(row[1]))
                    {
                        return Charting.UserSession.Current?.GetAccountCache()?.GetByAccountLogin(row[1]);
                    }
                }
                return null;
            }
        }
    }
}
