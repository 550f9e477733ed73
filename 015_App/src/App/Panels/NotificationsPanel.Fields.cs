using Controls2;
using Core2;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using ExchangeControls;
using Instruments2;
using OrderEntry2;
using Resources;
using RssManagement;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace App.Panels
{
    partial class NotificationsPanel
    {
        private bool isPopulating;
        private bool isCompact;
        private List<NotificationInfo> pendingNotifications;
        private NotificationsControl notificationList;
        private static NotificationsPanel openPanel;
        private bool isDataLoading;
    }
}
