/*
 * Declares the internal IAdditionalPointsUpdater, with a readable and writable boolean
 * UpdateAdditionalPoints.
 */
namespace Presentation
{
    internal interface IAdditionalPointsUpdater
    {
        bool UpdateAdditionalPoints { get; set; }
    }
}
