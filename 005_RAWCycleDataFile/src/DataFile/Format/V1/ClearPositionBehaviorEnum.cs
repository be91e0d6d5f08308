namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1;

internal enum ClearPositionBehaviorEnum
{
    MoveAfterCustomHeader,
    StayAtPositionZero
}
