/*
 * Lists how clearing a position behaves; ResetPositionToStart shares MoveAfterCustomHeader's
 * underlying value, 0.
 */
namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1;

internal enum ClearPositionBehaviorEnum
{
    MoveAfterCustomHeader,
    ResetPositionToStart = MoveAfterCustomHeader,
    StayAtPositionZero
}
