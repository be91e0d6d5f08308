// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// The straight sound path of an A-scan in the inspected volume.
    /// </summary>
    public sealed class AScanLegData : IAScanLeg
    {
        private readonly Func<int, VolumePosition> _positionAt;

        /// <summary>
        /// Initializes a new instance of the <see cref="AScanLegData"/> class.
        /// </summary>
        /// <param name="positionCount">The number of samples on the leg.</param>
        /// <param name="positionAt">Gives the position of a sample.</param>
        public AScanLegData(int positionCount, Func<int, VolumePosition> positionAt)
        {
            PositionCount = positionCount;
            _positionAt = positionAt;
        }

        /// <inheritdoc />
        public VolumePosition Start => GetPointPosition(0);

        /// <inheritdoc />
        public VolumePosition End => GetPointPosition(Math.Max(0, PositionCount - 1));

        /// <inheritdoc />
        public int PositionCount { get; }

        /// <inheritdoc />
        public VolumePosition GetPointPosition(int index)
        {
            return _positionAt(index);
        }
    }
}
