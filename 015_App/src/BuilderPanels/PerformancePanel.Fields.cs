using System;
using System.Linq;
using System.Windows.Forms;
using AccountPerformanceUi;
using App.Panels;
using Builder;
using Controls2;
using Core2;
using OrderEntry2;
using PerformanceModel;
using RssManagement;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;

namespace BuilderPanels
{
    partial class PerformancePanel
    {
        private bool isAlgoPerfomance;
    }
}
