using AccountLookup;
using CommonLib.ExternalLinks;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Resources;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Regex = System.Text.RegularExpressions.Regex;

namespace LiveStreams
{
    partial class LiveStreamsScreen
    {
        private Point Location;
    }
}
