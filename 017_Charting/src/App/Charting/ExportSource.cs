/*
 * Defines the public enum ExportSource, with three members valued 0 through 2.
 */
namespace App.Charting
    {
        public enum ExportSource
        {
            Value0 = 0,
            Value1 = 1,
            Value2 = 2,
        }
    }
