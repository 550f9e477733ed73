using System;
using System.Collections.Generic;
using Accounts;
using AccountSelection;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Instruments2;
using ITableItem2;
using Resources;
using TableAlerts;

namespace AlertActions
{
    partial class ConditionRow
    {
        private System.ComponentModel.IContainer components;
    }
}
