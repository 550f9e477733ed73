using System.Collections.Generic;
using OrderEntry2;

namespace App.ConnectionSetup
{
    partial class DetailQuoteEditForm
    {
        // The detail quote's entries the editor places, and the matrix it edits them in.
        private List<DetailQuoteCell> _itemSources;
        private DetailQuoteMatrix _matrixWrap;
    }
}
