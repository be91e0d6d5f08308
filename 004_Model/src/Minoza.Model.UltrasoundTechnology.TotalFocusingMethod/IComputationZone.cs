using System;
using BaseUtil.Net.Value.Data;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    /// <summary>
    /// The TFM computation zone.
    /// </summary>
    public interface IComputationZone
    {
        /// <summary>
        /// Occurs when computation zone changed.
        /// </summary>
        event EventHandler ComputationZoneChanged;

        /// <summary>
        /// Gets the depth maximum.
        /// </summary>
        INumericProperty<double> DepthMaximum { get; }

        /// <summary>
        /// Gets the depth minimum.
        /// </summary>
        INumericProperty<double> DepthMinimum { get; }

        /// <summary>
        /// Gets the index maximum.
        /// </summary>
        INumericProperty<double> IndexMaximum { get; }

        /// <summary>
        /// Gets the index minimum.
        /// </summary>
        INumericProperty<double> IndexMinimum { get; }

        /// <summary>
        /// Gets the index step.
        /// </summary>
        INumericProperty<double> IndexStep { get; }

        /// <summary>
        /// Gets the number of index positions (columns).
        /// </summary>
        INumericProperty<int> IndexCount { get; }

        /// <summary>
        /// Gets the depth step.
        /// </summary>
        INumericProperty<double> DepthStep { get; }

        /// <summary>
        /// Gets the number of depth positions.
        /// </summary>
        INumericProperty<int> DepthCount { get; }

        /// <summary>
        /// Gets the step of both the index and the depth.
        /// </summary>
        INumericProperty<double> Step { get; }

        /// <summary>
        /// Tells whether the instrument computes the whole zone, and the part of it that it computes.
        /// </summary>
        IComputationZoneStatus GetStatus();

        /// <summary>
        /// Brings the zone to the index limits given (those of a partial zone).
        /// </summary>
        void Adjust(NumericValueData<double> partialZoneMinIndex, NumericValueData<double> partialZoneMaxIndex);

        /// <summary>
        /// Gets the scan offset.
        /// </summary>
        INumericProperty<double> ScanOffset { get; }

        /// <summary>
        /// Gets the volumetric depth maximum.
        /// </summary>
        INumericProperty<double> VolumetricDepthMaximum { get; }

        /// <summary>
        /// Gets the volumetric depth minimum.
        /// </summary>
        INumericProperty<double> VolumetricDepthMinimum { get; }

        /// <summary>
        /// Gets the volumetric index maximum.
        /// </summary>
        INumericProperty<double> VolumetricIndexMaximum { get; }

        /// <summary>
        /// Gets the volumetric index minimum.
        /// </summary>
        INumericProperty<double> VolumetricIndexMinimum { get; }
    }
}
