/*
 * Keeps per-conversation lists of broker text messages drawn from a MultiDataCache.
 * TextMessageFeed subscribes to the cache's add event (axox) and load event (axoy) in its
 * constructor and detaches both in Dispose. A load clears all lists, resolves the user's own pin,
 * and replays the cache's messages oldest first through the same add handler used for live
 * messages, passing a null sender. The add handler turns each TextMessage into a TextMessageItem
 * and files it under "trader" in plain-text mode or under a conversation key in HTML mode. It then
 * raises MessageAdded, or MessageRead for read receipts.
 */
using com.TalnoNor.Trading.xmlmessage;
using gk;
using hv;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Trading.Orders
{
    public class TextMessageFeed : IDisposable
    {
        protected MultiDataCache messageCache;
        /// <summary>
        /// Keyed by conversation; the "trader" list exists after construction and after each load,
        /// so code that indexes it directly needs no ContainsKey check.
        /// </summary>
        public Dictionary<string, List<TextMessageItem>> messages;
        public string ownPin;
        protected bool isLoading;

        /// <summary>
        /// Set on each successful load from the TERMINAL_HTML flag: true sends every item into the
        /// "trader" list, false splits items by pin.
        /// </summary>
        public bool isPlainText = true;

        public TextMessageFeed(MultiDataCache cache)
        {
            messageCache = cache;
            cache.axox += new bcl(cache_OnAddTextMessageEvent);
            cache.axoy += cache_OnLoad;
            messages = new Dictionary<string, List<TextMessageItem>>();
            messages["trader"] = new List<TextMessageItem>();
        }

        public void ResetPin() => ownPin = null;

        public virtual void cache_OnLoad(object sender, EventArgs e)
        {
            messages.Clear();
            messages["trader"] = new List<TextMessageItem>();

            try
            {
                // Any exception while resolving the pin leaves ownPin null and skips both the
                // isPlainText update and the replay, so the feed stays empty until the next load.
                if (messageCache.DCache != null && messageCache.DCache.axlq.ogwB(messageCache.DCache.axle.bbgt) != null)
                {
                    ownPin = messageCache.DCache.axlq.ogwB(messageCache.DCache.axle.bbgt).Pin;
                }
                else
                {
                    ownPin = null;
                }
            }
            catch
            {
                ownPin = null;
                return;
            }

            isPlainText = !messageCache.vnw("TERMINAL_HTML");
            if (ownPin != null)
            {
                isLoading = true;

                var list = messageCache.axny;
                // Sorts the list returned by axny ascending by Time, so items are appended to each
                // conversation oldest first.
                list.Sort(new TextMessageTimeComparer());

                IEnumerator en = list.GetEnumerator();
                while (en.MoveNext()) cache_OnAddTextMessageEvent(null, (TextMessage)en.Current);

                isLoading = false;
            }
        }

        protected virtual void cache_OnAddTextMessageEvent(DataCache2 sender, TextMessage textMessage)
        {
            // Community messages, and anything arriving before a pin is known, are dropped, not
            // queued.
            if (textMessage.IsCommunityMessage) return;

            if (ownPin == null) return;

            bool isOwnMessage = false;
            // A pin of "all" also counts as own, so such messages become Outgoing items.
            if (textMessage.Pin == ownPin || textMessage.Pin == "all")
            {
                isOwnMessage = true;
            }

            TextMessageItem message;
            // Receipts of type TextMessageType.zbq carry XML whose first element names refobj and refid; a
            // missing attribute throws here.
            if (textMessage.MessageType == TextMessageType.zbq)
            {
                if (isOwnMessage) return;

                var node = new XmlDocument();
                node.XmlResolver = null;
                node.InnerXml = textMessage.Text;
                // Only the first matching item is marked, and MessageRead is raised with refid
                // whether or not a match was found; a refobj other than "message" or "client"
                // falls through and is filed like an ordinary message.
                if (node.ChildNodes[0].Attributes["refobj"].Value == "message")
                {
                    var cid = textMessage.Pin;
                    var msgId = node.ChildNodes[0].Attributes["refid"].Value;

                    if (messages.ContainsKey(cid))
                    {
                        var list = messages[cid];

                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i].Id == msgId)
                            {
                                list[i].IsHandled = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        var list1 = messages["trader"];
                        for (int i = 0; i < list1.Count; i++)
                        {
                            if (list1[i].Id == msgId)
                            {
                                list1[i].IsHandled = true;
                                break;
                            }
                        }
                    }

                    RaiseMessageRead(msgId);

                    return;
                }
                else if (node.ChildNodes[0].Attributes["refobj"].Value == "client")
                {
                    return;
                }
            }

            message = new TextMessageItem(textMessage);


            // For a conversation between two other pins (neither side is ownPin and the target is
            // not the "-1" broadcast), the item keeps both ends: TargetPin becomes the receiver
            // instead of the sender pin the constructor set.
            if (textMessage.Pin != ownPin && textMessage.TargetPin != ownPin && textMessage.TargetPin != "-1")
            {
                message.TargetPin = textMessage.TargetPin;
                message.Pin = textMessage.Pin;
            }
            if (isOwnMessage) message.Direction = BasketMode.Outgoing;
            // Overrides the item's default of true so new messages start unhandled; only the
            // broadcast branch below sets it back.
            message.IsHandled = false;
            message.ResponseCases = textMessage.ResponceCase;
            message.ClusterNode = textMessage.ClusterNode;

            if (isPlainText)
            {
                message.Sender = isOwnMessage ? "Me" : "Broker";
                messages["trader"].Add(message);

                if (textMessage.MessageType == TextMessageType.zbt || textMessage.MessageType == TextMessageType.zbu || textMessage.MessageType == TextMessageType.zbv || textMessage.MessageType == TextMessageType.zbw || textMessage.MessageType == TextMessageType.zbx)
                {
                    // Replayed messages have a null sender and are always announced; live ones
                    // only when the axnz flag is on. Other message types are stored without
                    // notice.
                    if (sender != null && hv.AppContext.axjs.ugo.axnz || sender == null)
                    {
                        NotifyMessageAdded(message);
                    }
                }
            }
            else
            {
                // Example with ownPin "A": a message from "C" to "A" files under "C"; from "C" to
                // "D" under "D"; an own message from "A" to "B" is rerouted below to "B".
                string key = textMessage.Pin;
                if (textMessage.Pin != ownPin && textMessage.TargetPin != ownPin && textMessage.TargetPin != "-1")
                {
                    key = textMessage.TargetPin;
                }

                if (message.Direction == BasketMode.Outgoing)
                {
                    // A target of "-1" means a broadcast: the item is filed under "all" and counts
                    // as handled.
                    string target = textMessage.TargetPin;
                    if (target == "-1") { target = "all"; message.IsHandled = true; }
                    key = target;
                    message.TargetPin = target;
                    message.Sender = "Me";
                }

                // Conversation lists are created on first use.
                if (!messages.ContainsKey(key)) messages[key] = new List<TextMessageItem>();

                messages[key].Add(message);

                if (textMessage.MessageType == TextMessageType.zbt || textMessage.MessageType == TextMessageType.zbu || textMessage.MessageType == TextMessageType.zbv || textMessage.MessageType == TextMessageType.zbw || textMessage.MessageType == TextMessageType.zbx)
                {
                    if (sender != null && hv.AppContext.axjs.ugo.axnz || sender == null)
                    {
                        NotifyMessageAdded(message);
                    }
                }
            }
        }

        public event bq.brd MessageRead;

        protected void NotifyMessageAdded(TextMessageItem message)
        {
            if (MessageAdded != null)
            {
                MessageAdded(message);
            }
        }
        public event MessageHandler MessageAdded;

        public void RaiseMessageRead(string id)
        {
            if (MessageRead != null) MessageRead(id);
        }

        public void Dispose()
        {
            // A new delegate for the same instance method compares equal to the one added, so this
            // removes the original subscription.
            messageCache.axox -= new bcl(cache_OnAddTextMessageEvent);
            messageCache.axoy -= new EventHandler(cache_OnLoad);
        }
    }

    public class TextMessageItem
    {
        public string Id = "0";
        public DateTime Time;
        public string Text;
        public BasketMode Direction;
        /// <summary>
        /// Starts true, but the feed's add handler sets it false for each item it files unless the
        /// item is a broadcast.
        /// </summary>
        public bool IsHandled = true;
        public DateTime ReceivedAt;
        public string Sender = "";
        public bool IsVisible = true;
        public string Notes = "";
        public bool IsFlagged;
        public string Tag = "";
        public bool IsHighlighted;
        public string TargetPin;
        public List<string> ResponseCases;
        public bool IsPinned;
        public bool IsCommunity;
        public TextMessageType MessageType;
        public MessageDisplayMethod DisplayMethod;
        public string Title;
        public bool IsUnread;
        public bool ShowPopup;
        public List<LocalizedText> CustomButtons;
        public string Pin;
        public string ClusterNode;
        public int? ProductId;

        /// <summary>
        /// Direction starts Incoming and TargetPin starts as the sender's pin; the feed adjusts
        /// both afterwards. ReceivedAt repeats Time.
        /// </summary>
        public TextMessageItem(TextMessage message)
        {
            Id = message.Num;
            Time = message.Time;
            Text = message.Text;
            Direction = BasketMode.Incoming;
            TargetPin = message.Pin;
            ReceivedAt = message.Time;
            IsCommunity = message.IsCommunityMessage;
            MessageType = message.MessageType;
            DisplayMethod = message.TextDisplayMethod;
            Title = message.TitleText;
            CustomButtons = message.BrokerMessageCustomButtonsData;
            ProductId = message.ProductID;
            IsUnread = message.IsUnread;
            ShowPopup = message.ShowPopup;
        }
    }

    public class TextMessageTimeComparer : IComparer
    {
        /// <summary>
        /// Both arguments must be TextMessage instances; earlier times sort first.
        /// </summary>
        public int Compare(object x, object y) => (DateTime.Compare(((TextMessage)x).Time, ((TextMessage)y).Time));

    }
}
