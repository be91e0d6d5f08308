/*
 * Chooses whether a write returns to the prior position or stays there.
 */
namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1;

internal enum WritePositionBehaviorEnum
{
    ReturnToCurrentPositionAfterWrite,
    StayThereAfterWrite
}
