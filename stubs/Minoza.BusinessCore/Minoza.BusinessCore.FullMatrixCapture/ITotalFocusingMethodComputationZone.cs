// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Data;

namespace Minoza.BusinessCore.FullMatrixCapture
{
    /// <summary>
    /// The computation zone of a total focusing method group: a grid of index and depth offsets (metres) at one scan
    /// offset, within the volume the probe can image.
    /// </summary>
    public interface ITotalFocusingMethodComputationZone
    {
        /// <summary>
        /// Raised when the zone changes.
        /// </summary>
        event Action ComputationZoneChanged;

        /// <summary>
        /// Scan offset of the zone.
        /// </summary>
        IBoundedValue<double> ScanOffset { get; }

        /// <summary>
        /// Smallest index offset of the zone.
        /// </summary>
        IBoundedValue<double> IndexOffsetMinimum { get; }

        /// <summary>
        /// Largest index offset of the zone.
        /// </summary>
        IBoundedValue<double> IndexOffsetMaximum { get; }

        /// <summary>
        /// Smallest index offset the probe can image.
        /// </summary>
        IBoundedValue<double> VolumetricIndexOffsetMinimum { get; }

        /// <summary>
        /// Largest index offset the probe can image.
        /// </summary>
        IBoundedValue<double> VolumetricIndexOffsetMaximum { get; }

        /// <summary>
        /// Distance between two columns of the grid.
        /// </summary>
        IBoundedValue<double> IndexOffsetStep { get; }

        /// <summary>
        /// Number of columns of the grid.
        /// </summary>
        IBoundedValue<int> IndexOffsetCount { get; }

        /// <summary>
        /// Smallest depth of the zone.
        /// </summary>
        IBoundedValue<double> DepthOffsetMinimum { get; }

        /// <summary>
        /// Largest depth of the zone.
        /// </summary>
        IBoundedValue<double> DepthOffsetMaximum { get; }

        /// <summary>
        /// Smallest depth the probe can image.
        /// </summary>
        IBoundedValue<double> VolumetricDepthOffsetMinimum { get; }

        /// <summary>
        /// Largest depth the probe can image.
        /// </summary>
        IBoundedValue<double> VolumetricDepthOffsetMaximum { get; }

        /// <summary>
        /// Distance between two rows of the grid.
        /// </summary>
        IBoundedValue<double> DepthOffsetStep { get; }

        /// <summary>
        /// Number of rows of the grid.
        /// </summary>
        IBoundedValue<int> DepthOffsetCount { get; }

        /// <summary>
        /// Resolution of the grid on both axes (setting it sets both steps).
        /// </summary>
        IBoundedValue<double> Step { get; }

        /// <summary>
        /// The status of the zone.
        /// </summary>
        IComputationZoneStatus GetStatus();

        /// <summary>
        /// Reduces the zone to the given index offsets.
        /// </summary>
        void Adjust(NumericValueData<double> partialZoneMinIndex, NumericValueData<double> partialZoneMaxIndex);
    }
}
