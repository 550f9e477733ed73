namespace App.ModelCards
{
    /// <summary>
    /// A card of a cards list (CardsListControl): the model it shows, its hover state (the list sets it for
    /// the card under the mouse) and the two actions a card offers, remove and its additional action (open).
    /// </summary>
    /// <typeparam name="TModel">Data model the card shows</typeparam>
    public interface IModelHost<TModel>
    {
        TModel Model { get; set; }

        bool Hovered { get; set; }

        event System.EventHandler OnAdditionalAction;

        event System.EventHandler OnRemove;
    }
}
