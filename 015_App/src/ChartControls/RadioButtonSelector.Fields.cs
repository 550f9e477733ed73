using System;
using System.Windows.Forms;
using System.Drawing;
using Controls2;
using Infrastructure;
using Utils = com.TalnoNor.Trading.util.Utils;
using AdvancedStyle = com.TalnoNor.Trading.controls.AdvancedStyle;

namespace ChartControls
{
    partial class RadioButtonSelector
    {
        private object[] variants;
        private int selectedValue;
        private string guid;
        private System.ComponentModel.IContainer components;
    }
}
