using System;
using AccountSelection;

namespace App.Panels
{
    partial class FullLogRow
    {
        private string wus;
        private ColumnParams[] wuv;
    }
}
