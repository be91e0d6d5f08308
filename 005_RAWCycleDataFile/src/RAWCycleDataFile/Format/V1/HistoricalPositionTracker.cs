/*
 * Hands out successive write indices for a historical file: a one-element index position starts at
 * -1, each NextPositionToWrite call raises it by one and returns it, and TotalCount is that index
 * plus one. ResetPosition puts the index back to -1, so the first index handed out after a reset
 * is 0.
 */
using System;
using System.ComponentModel.Design;
using System.Linq;
using Minoza.DataComponent;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1
{
    /// <summary>
    /// Keep track of next position, for eventual call to NextPositionToWriteForWrapAroundFile()
    /// </summary>
    internal class HistoricalPositionTracker : NextPositionTracker
    {
        private readonly EditablePosition _position;

        public HistoricalPositionTracker(long capacity) : base(capacity)
        {
            _position = new EditablePosition(new long[] { -1 }, PositionUnitType.Index);
        }

        public override Position NextPositionToWrite()
        {
            IncrementPosition();

            // Returns the same mutable instance on every call, so a reference kept from an earlier
            // call sees later increments.
            return _position;
        }

        public override void ResetPosition()
        {
            _position.DangerousGetAccessToIndex()[0] = -1;
            _position.DangerousReleaseAccessToIndex();
        }

        protected override long TotalCount() => _position.Index[0] + 1;

        private void IncrementPosition()
        {
            _position.DangerousGetAccessToIndex()[0]++;
            _position.DangerousReleaseAccessToIndex();
        }
    }
}
