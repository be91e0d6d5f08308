/*
 * Two cursor delta strategies, given explicit values 0 and 1 so their numbers stay fixed if
 * members are reordered.
 */
namespace Minoza.Model.Position
{
    public enum CursorPositionDeltaStrategy
    {
        Simple = 0,
        Absolute = 1,
    }
}
