/*
 * Steps through the values of one axis of a position, with MoveNext and Reset.
 */
namespace Minoza.DataAbstraction.RAWCycleDataFile
{
    internal interface IAxisIndexerConstraint
    {
        long CurrentValue { get; }
        int AxisIndexInPosition { get; }

        bool MoveNext();

        void Reset();
    }
}
