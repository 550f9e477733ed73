/*
 * Declares four Messages: a scope with code 124, a group with code 41, a yield-to-maturity message
 * and a text-with-flag message with code 3. GroupMessage can hold a DataCache2. Through that
 * cache's OrderCache.FindGroup it walks parent links upward to compute a depth and an indent. Its
 * ToString adds the cache's route name in parentheses when the trade connection reports
 * HasSingleVendor as false.
 */
using System;

using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using TradeHistory;

namespace App.Alerts
{
    public class ScopeMessage : Message
    {
        private int scopeId = 0;
        private int scopeLevel = 0;
        private string scopeName;

        public int ScopeId
        {
            set { scopeId = value; }
            get { return scopeId; }
        }
        public int ScopeLevel
        {
            set { scopeLevel = value; }
            get { return scopeLevel; }
        }
        public string ScopeName
        {
            set { scopeName = value; }
            get { return scopeName; }
        }

        public ScopeMessage()
        {
            Code = 124;
        }
    }

    public partial class GroupMessage : Message
    {
        private DataCache2 dataCache;
        private long superGroupId;
        private long groupId;
        private string groupName;

        public long SuperGroupId
        {
            get { return superGroupId; }
            set { superGroupId = value; }
        }
        public long GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }
        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }

        public DataCache2 GroupTree
        {
            get { return dataCache; }
            set { dataCache = value; }
        }

        public GroupMessage()
        {
            Code = 41;
        }

        /// <summary>
        /// Sets every field directly and tags the message with the same code 41 as the
        /// parameterless constructor.
        /// </summary>
        public GroupMessage(long superGroupId, long groupId, String groupName, DataCache2 dc)
        {
            this.superGroupId = superGroupId;
            this.groupId = groupId;
            this.groupName = groupName;
            dataCache = dc;
            Code = 41;
        }

        /// <summary>
        /// Copies the two ids and the name only; the target keeps its own GroupTree. The cast
        /// throws InvalidCastException when msg is not a GroupMessage.
        /// </summary>
        public override void CopyMessageTo(Message msg)
        {
            GroupMessage tmp = (GroupMessage)msg;
            tmp.superGroupId = superGroupId;
            tmp.groupId = groupId;
            tmp.groupName = groupName;
        }

        /// <summary>
        /// Adds two spaces for each ancestor found by walking parent ids through the cache. The
        /// walk stops at a missing group or at a group whose superGroupId equals its own groupId.
        /// For example, if a group's parent P has parent R, and R is its own parent, the walk
        /// counts P and stops at R, giving "  ".
        /// </summary>
        private string Indent
        {
            get
            {
                String result = "";
                if (dataCache != null)
                {
                    GroupMessage subAccount = dataCache.OrderCache.FindGroup(superGroupId);
                    while (subAccount != null && subAccount.superGroupId != subAccount.groupId)
                    {
                        result += "  ";
                        subAccount = dataCache.OrderCache.FindGroup(subAccount.superGroupId);
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Uses the same walk as Indent but counts the steps, so Indent is always two spaces times
        /// Depth. A group directly under a self-parented root has depth 0, and with no cache the
        /// depth is 0.
        /// </summary>
        public int Depth
        {
            get
            {
                int result = 0;
                if (dataCache != null)
                {
                    GroupMessage subAccount = dataCache.OrderCache.FindGroup(superGroupId);
                    while (subAccount != null && subAccount.superGroupId != subAccount.groupId)
                    {
                        result++;
                        subAccount = dataCache.OrderCache.FindGroup(subAccount.superGroupId);
                    }
                }
                return result;
            }
        }

        public override string ToString()
        {
            String joint = "";
            // The route name suffix needs the cache and its connection to be present, and
            // HasSingleVendor to be false.
            if (dataCache != null && dataCache.TradeConnection != null && !dataCache.TradeConnection.HasSingleVendor) { joint = "(" + dataCache.RouteName + ")"; };
            return Indent + groupName + joint;
        }
    }

    public class YtmMessage : Message
    {
        public int SettlementDays;
        public int Frequency;
        public float YieldToMaturity;
        public YtmMessage()
        {
            Code = Message.CODE_YTM;
        }
    }

    public sealed class TextFlagMessage : Message
    {
        private string text;
        private bool isEnabled;

        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public TextFlagMessage()
        {
            Code = 3;
        }

        /// <summary>
        /// Copies the base Message fields first and then the text and flag.
        /// </summary>
        public override void CopyMessageTo(Message msg)
        {
            TextFlagMessage tmp = (TextFlagMessage)msg;
            base.CopyMessageTo(tmp);
            tmp.Text = Text;
            tmp.IsEnabled = IsEnabled;
        }
    }
}
