// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using BaseUtil.Net.Data;
using BaseUtil.Net.Unit;

namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// The acquisition settings of a context group the stand-in pipeline produces its cycles from.
    /// </summary>
    public class GroupLayout
    {
        /// <summary>Gets or sets the number of contexts (A-scans per cycle).</summary>
        public int ContextCount { get; set; } = 1;

        /// <summary>Gets or sets the number of samples per A-scan.</summary>
        public int PointCount { get; set; } = 256;

        /// <summary>Gets or sets the A-scan start, in seconds from the pulse.</summary>
        public double AScanStart { get; set; }

        /// <summary>Gets or sets the A-scan range, in seconds.</summary>
        public double AScanRange { get; set; } = 10e-6;

        /// <summary>Gets or sets the sound velocity in the inspected part, in metres per second.</summary>
        public double Velocity { get; set; } = 5900.0;

        /// <summary>Gets or sets the refracted angle of the beams, in radians.</summary>
        public double RefractedAngle { get; set; }

        /// <summary>Gets the refracted angle of the beam of each context, by context index, in radians, when they are known.</summary>
        public List<double> ContextRefractedAngles { get; } = new List<double>();

        /// <summary>Gets or sets the distance between the beams of two successive contexts on the index axis, in metres.</summary>
        public double IndexStep { get; set; } = 1e-3;

        /// <summary>Gets or sets the number of total focusing method columns.</summary>
        public int TfmColumnCount { get; set; }

        /// <summary>Gets or sets the number of points per total focusing method column.</summary>
        public int TfmPointCountPerColumn { get; set; }

        /// <summary>Gets the gates.</summary>
        public List<GateLayout> Gates { get; } = new List<GateLayout> { new GateLayout() };

        /// <summary>Gets the echoes of each context, by context index, when what the probe sits on is known; none otherwise (one
        /// echo per gate then).</summary>
        public List<List<EchoLayout>> ContextEchoes { get; } = new List<List<EchoLayout>>();

        /// <summary>
        /// Gets the time between two samples of an A-scan.
        /// </summary>
        /// <returns>The time, in seconds.</returns>
        public double GetSamplePeriod()
        {
            return PointCount > 1 ? AScanRange / (PointCount - 1) : AScanRange;
        }

        /// <summary>
        /// Gets the refracted angle of the beam of a context.
        /// </summary>
        /// <param name="contextIndex">The context.</param>
        /// <returns>The angle, in radians.</returns>
        public double GetRefractedAngle(int contextIndex)
        {
            return contextIndex < ContextRefractedAngles.Count ? ContextRefractedAngles[contextIndex] : RefractedAngle;
        }

        /// <summary>
        /// Converts a time from the pulse to a half path distance.
        /// </summary>
        /// <param name="time">The time, in seconds.</param>
        /// <returns>The distance, in metres.</returns>
        public double ToHalfPath(double time)
        {
            return time * Velocity / 2.0;
        }

        /// <summary>
        /// Creates the half path distance axis of the A-scans.
        /// </summary>
        /// <returns>The axis, in metres.</returns>
        public DiscreteAxis CreateHalfPathDistanceAxis()
        {
            return new DiscreteAxis(UnitType.Meter, ToHalfPath(AScanStart), ToHalfPath(AScanRange), ToHalfPath(Math.Max(GetSamplePeriod(), double.Epsilon)));
        }

        /// <summary>
        /// Gets the gate of an identifier.
        /// </summary>
        /// <param name="gateId">The identifier.</param>
        /// <returns>The gate; null when the group has none of this identifier.</returns>
        public GateLayout FindGate(ushort gateId)
        {
            return Gates.Find(gate => gate.Id == gateId);
        }
    }
}
