using System;
using System.Drawing;
using System.Windows.Forms;
using Controls2;
using Infrastructure;
using OrderEntry2;
using Resources;

namespace ChartControls
{
    partial class PairColorSelector
    {
        private string guid;
        private string hint;
        private ColorButton firstSelector;
        private ColorButton secondSelector;
        private ColorPair colorPair;
        private System.ComponentModel.IContainer components;
    }
}
