using System;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// A conventional (single element) wedge.
    /// </summary>
    public interface ISingleElementWedge
    {
        /// <summary>
        /// Occurs when a value of the wedge changed.
        /// </summary>
        event Action Changed;

        /// <summary>
        /// Gets the angle of the wedge.
        /// </summary>
        INumericProperty<double> WedgeAngle { get; }

        /// <summary>
        /// Gets the refracted angle.
        /// </summary>
        INumericProperty<double> Angle { get; }

        /// <summary>
        /// Gets the probe delay.
        /// </summary>
        INumericProperty<double> ProbeDelay { get; }

        /// <summary>
        /// Gets the reference point.
        /// </summary>
        INumericProperty<double> ReferencePoint { get; }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        IValueProperty<string> SerialNumber { get; }

        /// <summary>
        /// Gets the velocity in the wedge.
        /// </summary>
        INumericProperty<double> Velocity { get; }

        /// <summary>
        /// Gets the wave type.
        /// </summary>
        IChoiceProperty<WaveType> WaveType { get; }

        /// <summary>
        /// Gets the travel.
        /// </summary>
        INumericProperty<double> Travel { get; }
    }
}
