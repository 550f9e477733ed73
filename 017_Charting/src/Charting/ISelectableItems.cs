/*
 * Declares the internal ISelectableItems, an IComparer of objects that lists KeyedImage items and
 * receives the selected item through CallBack.
 */
using System.Collections.Generic;
using Charting;

    namespace Charting
    {
        internal interface ISelectableItems : IComparer<object>
        {
            IEnumerable<KeyedImage> GetItems();

            void CallBack(object selectedItem);
        }
    }
