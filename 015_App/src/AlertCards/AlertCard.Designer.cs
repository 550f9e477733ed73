namespace AlertCards {

/// <summary>
/// Represents a class for AlertCard.
/// </summary>
    public partial class  AlertCard {

    /// <summary>
    /// Container for the card's components.
    /// </summary>
    private System.ComponentModel.IContainer components;
}
}
