/*
 * Sorts connections by isDefaultConnection, with false before true, then by ascending
 * connectionSortIndex to break ties; a null argument throws.
 */
using System;
using System.Collections.Generic;

namespace Connections {
    public class ConnectionComparer : IComparer<VendorConnection> {

        public Int32 Compare(VendorConnection x, VendorConnection y) {

            Int32 result;
            result = x.isDefaultConnection.CompareTo(y.isDefaultConnection);
            if (result == 0) {
                result = x.connectionSortIndex.CompareTo(y.connectionSortIndex);
            }
            return result;
        }

    }
}
