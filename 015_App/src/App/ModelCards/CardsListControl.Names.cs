namespace App.ModelCards {

    /// <summary>
    /// The names the portfolio metrics panel gives the cards list: the add button's click, a card's
    /// remove request, adding one card, and the mouse being held by a neighbour control.
    /// </summary>
    public partial class CardsListControl<View, Model>
    {
        /// <summary>
        /// Set while the mouse is over a neighbour control the user drags (the panel's splitter):
        /// the list then filters no mouse messages, so no card starts a drag.
        /// </summary>
        public bool HasMouse
        {
            get { return isSuspended; }
            set { isSuspended = value; }
        }
    }
}
