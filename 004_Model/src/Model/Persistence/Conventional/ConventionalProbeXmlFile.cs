/*
 * Converts conventional probes and wedges between the business model and the XML IO types,
 * changing lengths between metres and millimetres and frequency between MegaHertz and Hertz.
 * Reading deserializes a file and passes it to one of two private GetConventionalProbe overloads.
 * A probe file yields a transducer plus, if present, an integrated wedge; that wedge's angle,
 * height, length and width are computed here because the XML integrated wedge does not store them.
 * A wedge file yields a probe with a null Pulser. Writing goes the other way through GetProbe and
 * GetWedge, whose results callers save themselves.
 */
using System;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Conventional;
using System.Xml.Serialization;
using IConventionalProbe = Minoza.BusinessCore.Conventional.IConventionalProbe;
using ConventionalProbe = Minoza.BusinessCore.Conventional.ConventionalProbe;
using ConventionalTransducer = Minoza.BusinessCore.Conventional.ConventionalTransducer;

namespace Minoza.Model.Probe.Persistence.Conventional
{
    /// <summary>
    /// <see cref="IConventionalProbe"/>
    /// </summary>
    public static class ConventionalProbeWedgeXmlFile
    {
        internal const double DistanceResolution = 0.000001;
        /// <summary>
        /// Upper bound in metres for an integrated wedge's primary offset on reading, so the offset
        /// read back is always negative, at most minus one micrometre.
        /// </summary>
        internal const double MaximumPrimaryOffset = -0.000001;
        /// <summary>
        /// Decimal places kept when rounding the delay of a standalone wedge file; the delay of an
        /// integrated wedge is read without rounding.
        /// </summary>
        private const int WedgeDelayDigits = 8;
        /// <summary>
        /// Reads the probe from the given file. It may include the wedge if the probe has an integrated wedge.
        /// </summary>
        /// <param name="filePath">The path to the file.</param>
        /// <returns>The probe.</returns>
        public static ConventionalProbe ReadConventionalProbe(string filePath)
        {
            // The business probe gets IsIntegratedWedge set purely from whether the deserialized
            // probe carries an integrated wedge element.
            var xmlConventionalProbe = ProbeWedge.IO.ConventionalProbe.Deserialize(filePath);
            return GetConventionalProbe(xmlConventionalProbe);
        }

        /// <summary>
        /// Reads the conventional wedge from the given file.
        /// </summary>
        /// <param name="filePath">The path to the file.</param>
        ///<returns>The probe, which will contain a wedge and a null
        ///transducer.</returns>
        public static ConventionalProbe ReadConventionalWedge(string filePath)
        {
            // Whatever the file holds, the result gets a null Pulser and the NormalBeamTransducer
            // configuration, and IsIntegratedWedge is left unset.
            var xmlWedge = ProbeWedge.IO.ConventionalWedge.Deserialize(filePath);
            return GetConventionalProbe(xmlWedge);
        }
        /// <summary>
        /// Gets the xml probe from a conventional probe.
        /// </summary>
        /// <param name="probe">The target probe.</param>
        /// <returns>The xml probe.</returns>
        public static ProbeWedge.IO.ConventionalProbe GetProbe(IConventionalProbe probe)
        {
            // Stays null unless the probe has a wedge flagged as integrated; a separate,
            // non-integrated wedge is not part of the probe file and is written through GetWedge
            // instead.
            ProbeWedge.IO.ConventionalIntegratedWedge integratedWedge = null;
            if (probe.Wedge != null)
            {
                if (probe.IsIntegratedWedge)
                {
                    // Every wave type other than Longitudinal is written as Shear.
                    ProbeWedge.IO.WaveType integratedWaveType = ProbeWedge.IO.WaveType.Shear;
                    if (probe.Wedge.WaveType == Minoza.BusinessCore.WaveType.Longitudinal)
                    {
                        integratedWaveType = ProbeWedge.IO.WaveType.Longitudinal;
                    }
                    // Only this subset of wedge fields is stored for an integrated wedge: width,
                    // height, length, inset, wedge angle, serie and identifier are dropped.
                    // GetConventionalWedge later recomputes or defaults them, so they do not
                    // round-trip. Offsets are converted from metres to millimetres; delay and
                    // velocity are written unconverted.
                    integratedWedge = new ProbeWedge.IO.ConventionalIntegratedWedge()
                    {
                        Model = probe.Wedge.Model,
                        Angle = probe.Wedge.Angle,
                        Delay = probe.Wedge.Delay,
                        PrimaryOffset = probe.Wedge.Offset.Primary.Convert(UnitType.Metre, UnitType.Millimetre),
                        SecondaryOffset = probe.Wedge.Offset.Secondary.Convert(UnitType.Metre, UnitType.Millimetre),
                        TertiaryOffset = probe.Wedge.Offset.Tertiary.Convert(UnitType.Metre, UnitType.Millimetre),
                        Velocity = probe.Wedge.Velocity,
                        WaveType = integratedWaveType
                    };
                }
            }


            // Identifying fields come from the pulser; its UserDefinedIdentifier is written as the
            // XML SerialNumber. Frequency is converted from MegaHertz to Hertz. ProbeType goes
            // through ToIoType, which throws for any configuration other than normal or angle
            // beam.
            var transducer = probe.Pulser;
            var conventionalProbe = new ProbeWedge.IO.ConventionalProbe
            {
                Model = transducer.Model,
                Serie = transducer.Serie,
                SerialNumber = transducer.UserDefinedIdentifier,
                Frequency = transducer.Frequency.Convert(UnitType.MegaHertz, UnitType.Hertz),
                IntegratedWedge = integratedWedge,
                ProbeType = probe.ProbeConfigurationType.ToIoType()
            };

            // A round element wins if both shapes are set, and the unused dimensions are written
            // as 0. If neither is set, geometry and element sizes keep whatever defaults the IO
            // object has.
            if (transducer.RoundElement != null)
            {
                conventionalProbe.ElementDiameter = transducer.RoundElement.Diameter.Convert(UnitType.Metre, UnitType.Millimetre);
                conventionalProbe.ElementGeometry = ProbeWedge.IO.ElementGeometry.Round;
                conventionalProbe.ElementSide1Length = 0;
                conventionalProbe.ElementSide2Length = 0;
            }
            else if (transducer.RectangularElement != null)
            {
                conventionalProbe.ElementDiameter = 0;
                conventionalProbe.ElementGeometry = ProbeWedge.IO.ElementGeometry.Rectangular;
                conventionalProbe.ElementSide1Length = transducer.RectangularElement.Length.Convert(UnitType.Metre, UnitType.Millimetre);
                conventionalProbe.ElementSide2Length = transducer.RectangularElement.Width.Convert(UnitType.Metre, UnitType.Millimetre);
            }

            return conventionalProbe;
        }

        /// <summary>
        /// Gets the XML object from a given wedge and configuration type.
        /// </summary>
        /// <param name="probe">The conventional probe containing the wedge.</param>
        /// <returns>A Conventional Wedge XML object.</returns>
        public static ProbeWedge.IO.ConventionalWedge GetWedge(IConventionalProbe probe)
        {
            IConventionalWedge wedge = probe.Wedge;
            ProbeWedge.IO.WaveType waveType = ProbeWedge.IO.WaveType.Shear;
            if (probe.Wedge.WaveType == Minoza.BusinessCore.WaveType.Longitudinal)
            {
                waveType = ProbeWedge.IO.WaveType.Longitudinal;
            }
            return new ProbeWedge.IO.ConventionalWedge
                {
                    Model = wedge.Model,
                    Serie = wedge.Serie,
                    SerialNumber = wedge.UserDefinedIdentifier,
                    Angle = wedge.Angle,
                    WedgeAngle = wedge.WedgeAngle,
                    Delay = wedge.Delay,
                    Width = wedge.Width.Convert(UnitType.Metre, UnitType.Millimetre),
                    Height = wedge.Height.Convert(UnitType.Metre, UnitType.Millimetre),
                    Length = wedge.Length.Convert(UnitType.Metre, UnitType.Millimetre),
                    Inset = wedge.Inset.Convert(UnitType.Metre, UnitType.Millimetre),
                    PrimaryOffset = wedge.Offset.Primary.Convert(UnitType.Metre, UnitType.Millimetre),
                    SecondaryOffset = wedge.Offset.Secondary.Convert(UnitType.Metre, UnitType.Millimetre),
                    TertiaryOffset = wedge.Offset.Tertiary.Convert(UnitType.Metre, UnitType.Millimetre),
                    Velocity = wedge.Velocity,
                    WaveType = waveType
                    
                };
        }

        /// <summary>
        /// Builds the transducer from the XML probe with dimensions converted from millimetres to
        /// metres. A geometry that is neither Round nor Rectangular leaves both element shapes
        /// null. A missing SerialNumber becomes an empty identifier, so a transducer read here
        /// never has a null identifier.
        /// </summary>
        private static ConventionalTransducer GetConventionalTransducer(ProbeWedge.IO.ConventionalProbe conventionalProbe)
        {
            ConventionalRectangularElement conventionalRectangular = null;
            ConventionalRoundElement conventionalRound = null;

            if (conventionalProbe.ElementGeometry == ProbeWedge.IO.ElementGeometry.Round)
            {
                conventionalRound = new ConventionalRoundElement
                {
                    Diameter = conventionalProbe.ElementDiameter.Convert(UnitType.Millimetre, UnitType.Metre)
                };
            }
            else if (conventionalProbe.ElementGeometry == ProbeWedge.IO.ElementGeometry.Rectangular)
            {
                conventionalRectangular = new ConventionalRectangularElement
                {
                    Length = conventionalProbe.ElementSide1Length.Convert(UnitType.Millimetre, UnitType.Metre),
                    Width = conventionalProbe.ElementSide2Length.Convert(UnitType.Millimetre, UnitType.Metre)
                };
            }

            return new ConventionalTransducer
            {
                Model = conventionalProbe.Model,
                Serie = conventionalProbe.Serie,
                UserDefinedIdentifier = conventionalProbe.SerialNumber ?? "",
                Frequency = conventionalProbe.Frequency.Convert(UnitType.Hertz, UnitType.MegaHertz),
                RoundElement = conventionalRound,
                RectangularElement = conventionalRectangular
            };
        }

        /// <summary>
        /// Returning null for a probe file without an integrated wedge is what makes
        /// GetConventionalProbe report IsIntegratedWedge as false.
        /// </summary>
        private static ConventionalWedge GetConventionalWedge(ProbeWedge.IO.ConventionalProbe conventionalProbe)
        {
            if (conventionalProbe.IntegratedWedge == null)
            {
                return null;
            }
            var integratedWedge = conventionalProbe.IntegratedWedge;
            // Offsets are converted from millimetres to metres, and only the primary one is
            // clamped to MaximumPrimaryOffset. For example, a stored 2 mm becomes 0.002 m, and
            // Min(-0.000001, 0.002) gives -0.000001. A stored -15 mm stays -0.015 m.
            var wedgeOffset = new ConventionalWedgeOffset
            {
                Primary = System.Math.Min(MaximumPrimaryOffset, integratedWedge.PrimaryOffset.Convert(UnitType.Millimetre, UnitType.Metre)),
                Secondary = integratedWedge.SecondaryOffset.Convert(UnitType.Millimetre, UnitType.Metre),
                Tertiary = integratedWedge.TertiaryOffset.Convert(UnitType.Millimetre, UnitType.Metre)
            };
            // Every IO wave type other than Longitudinal maps to Shear, mirroring the write side.
            WaveType waveType = Minoza.BusinessCore.WaveType.Shear;
            if (integratedWedge.WaveType == ProbeWedge.IO.WaveType.Longitudinal)
            {
                waveType = Minoza.BusinessCore.WaveType.Longitudinal;
            }
            // The XML stores only the angle in Angle; the wedge angle is derived from it, the
            // velocity and the wave type by GetWedgeAngle.
            var wedgeAngle = GetWedgeAngle(waveType, integratedWedge);
            // The element size along the primary axis, in millimetres: the diameter for Round, and
            // ElementSide1Length for any other geometry.
            var elementLength = conventionalProbe.ElementGeometry == ProbeWedge.IO.ElementGeometry.Round ?
                conventionalProbe.ElementDiameter :
                conventionalProbe.ElementSide1Length;
            double length;
            double height;

            // The inset is passed as 0 to match the Inset = 0 given to the wedge below. The
            // primary offset passed is the clamped, negative one.
            FindIntegratedWedgeHeightLength(wedgeAngle,
                wedgeOffset.Primary,
                0,
                integratedWedge.Delay,
                integratedWedge.Velocity,
                elementLength,
                out length,
                out height);

            // An integrated wedge has no identifier of its own, so it gets an empty one. It takes
            // its Serie from the probe and its Model from the integrated wedge element.
            return new ConventionalWedge
                {
                    Serie = conventionalProbe.Serie,
                    Model = integratedWedge.Model,
                    UserDefinedIdentifier = "",
                    Angle = integratedWedge.Angle,
                    WedgeAngle = wedgeAngle,
                    Delay = integratedWedge.Delay,
                    Height = height,
                    Length = length,
                    Width = GetWidth(conventionalProbe),
                    Inset = 0,
                    Offset = wedgeOffset,
                    WaveType = waveType,
                    Velocity = integratedWedge.Velocity
                };
        }

        /// <summary>
        /// Estimates the wedge's outer length and height in metres from its geometry. The sound
        /// path length is delay times velocity plus inset, laid along the complement of the wedge
        /// angle. Half the element length is tilted by the wedge angle, and the primary offset's
        /// magnitude is added to the length. For example, with wedge angle 0, delay 0.000001,
        /// velocity 2330 and a 10 mm element, the path is 0.00233. The length is |primary| + 0 +
        /// 0.005, and the height is 0.00233 + 0.
        /// </summary>
        private static void FindIntegratedWedgeHeightLength(
            double wedgeAngle,
            double primaryOffset,
            double inset,
            double delay,
            double wedgeVelocity,
            double elementLengthInMm,
            out double wedgeLength,
            out double wedgeHeight
            )
        {
            // computing the different components
            var angleRad = AngleConversion.ConvertDegreesToRadians(wedgeAngle);
            // The caller always passes a negative, clamped offset, so negating it gives a positive
            // contribution to the length.
            var primaryOffsetAbs = -primaryOffset;
            // Because this angle is 90 minus the wedge angle, its cosine equals the sine of the
            // wedge angle and vice versa. So the path's horizontal part uses sin and its vertical
            // part uses cos of the wedge angle.
            var refractedAngleRad = AngleConversion.ConvertDegreesToRadians(90d - wedgeAngle);
            var distance = delay * wedgeVelocity;
            var wedgeElementInset = inset + distance;

            // The element length is the only input given in millimetres, hence this explicit
            // division before mixing with metre values.
            var elementLengthInMeter = elementLengthInMm / 1000d;

            var adjacentEl = elementLengthInMeter * System.Math.Cos(angleRad);
            var oppositeEl = elementLengthInMeter * System.Math.Sin(angleRad);

            var adjacentWi = wedgeElementInset * System.Math.Cos(refractedAngleRad);
            var oppositeWi = wedgeElementInset * System.Math.Sin(refractedAngleRad);

            // the final result
            wedgeLength = primaryOffsetAbs + adjacentWi + adjacentEl / 2;
            // The height has no offset term; it is the vertical part of the path plus half the
            // tilted element's vertical extent.
            wedgeHeight = oppositeWi + oppositeEl / 2;
        }

        /// <summary>
        /// Width in metres is 20 mm plus the larger of the diameter and the second side, rounded to
        /// 4 decimals. Only one of these is non-zero when written by GetProbe. For example, a 12.7
        /// mm diameter gives 32.7 mm, which becomes 0.0327 m.
        /// </summary>
        private static double GetWidth(ProbeWedge.IO.ConventionalProbe conventionalProbe)
        {
            return System.Math.Round((20 + System.Math.Max(conventionalProbe.ElementDiameter,
                conventionalProbe.ElementSide2Length)).Convert(UnitType.Millimetre, UnitType.Metre),4);
        }

        /// <summary>
        /// Computes asin(velocity × sin(angle) / divisor) in degrees, rounded to one decimal, where
        /// the divisor is 3240 for shear and 5890 otherwise. For example, shear with velocity 2330
        /// and angle 45 gives 1647.6 / 3240 ≈ 0.5085, so asin is about 30.56 and the result is
        /// 30.6. A ratio above 1 makes Math.Asin return NaN.
        /// </summary>
        private static double GetWedgeAngle(WaveType waveType, ProbeWedge.IO.ConventionalIntegratedWedge wedge)
        {
            // The stored angle is in degrees and is converted to radians here by hand.
            var wedgeAngle = wedge.Angle * System.Math.PI / 180d;

            if (waveType == WaveType.Shear)
            {
                return System.Math.Round(
                    (System.Math.Asin((wedge.Velocity * System.Math.Sin(wedgeAngle)) / 3240d) *
                        180) / System.Math.PI, 1);
            }
            return System.Math.Round(
                (System.Math.Asin((wedge.Velocity * System.Math.Sin(wedgeAngle)) / 5890d) *
                    180) / System.Math.PI, 1);
        }


        /// <summary>
        /// Combines the transducer and the optional integrated wedge read from a probe file into
        /// one business probe.
        /// </summary>
        private static ConventionalProbe GetConventionalProbe(ProbeWedge.IO.ConventionalProbe conventionalProbe)
        {
            ConventionalTransducer transducer = GetConventionalTransducer(conventionalProbe);

            var conventionalWedge = GetConventionalWedge(conventionalProbe);

            return new ConventionalProbe
            {
                Pulser = transducer,
                Wedge = conventionalWedge,
                ProbeConfigurationType = conventionalProbe.ProbeType.ToBusinessType(),
                IsIntegratedWedge = (conventionalProbe.IntegratedWedge != null)
            };
        }

        /// <summary>
        /// Unlike the integrated path, a standalone wedge file keeps every stored dimension,
        /// converted from millimetres to metres. Its primary offset is not clamped, and only its
        /// delay is rounded.
        /// </summary>
        private static ConventionalProbe GetConventionalProbe(ProbeWedge.IO.ConventionalWedge conventionalWedge)
        {
            var wedgeOffset = new ConventionalWedgeOffset
            {
                Primary = conventionalWedge.PrimaryOffset.Convert(UnitType.Millimetre, UnitType.Metre),
                Secondary = conventionalWedge.SecondaryOffset.Convert(UnitType.Millimetre, UnitType.Metre),
                Tertiary = conventionalWedge.TertiaryOffset.Convert(UnitType.Millimetre, UnitType.Metre)
            };

            WaveType waveType = Minoza.BusinessCore.WaveType.Shear;
            if (conventionalWedge.WaveType == ProbeWedge.IO.WaveType.Longitudinal)
            {
                waveType = Minoza.BusinessCore.WaveType.Longitudinal;
            }

            // A missing SerialNumber becomes an empty identifier, as for transducers.
            var wedge = new ConventionalWedge
            {
                UserDefinedIdentifier = conventionalWedge.SerialNumber ?? "",
                Serie = conventionalWedge.Serie,
                Model = conventionalWedge.Model,
                Angle = conventionalWedge.Angle,
                WedgeAngle = conventionalWedge.WedgeAngle,

                Delay = System.Math.Round(conventionalWedge.Delay, WedgeDelayDigits),
                Width = conventionalWedge.Width.Convert(UnitType.Millimetre, UnitType.Metre),
                Height = conventionalWedge.Height.Convert(UnitType.Millimetre, UnitType.Metre),
                Length = conventionalWedge.Length.Convert(UnitType.Millimetre, UnitType.Metre),
                Inset = conventionalWedge.Inset.Convert(UnitType.Millimetre, UnitType.Metre),
                Offset = wedgeOffset,

                WaveType = waveType,
                Velocity = conventionalWedge.Velocity,
            };
            // The wedge is carried in a probe object with no pulser; accessors that read Pulser
            // fields cannot be used on this result.
            return new ConventionalProbe
            {
                Pulser = null,
                Wedge = wedge,
                ProbeConfigurationType = ProbeConfigurationType.NormalBeamTransducer
            };
        }

        /// <summary>
        /// Maps only the two known IO probe types; any other value throws a plain Exception.
        /// </summary>
        private static ProbeConfigurationType ToBusinessType(this ProbeWedge.IO.ConventionalProbeType type)
        {
            switch (type)
            {
                case ProbeWedge.IO.ConventionalProbeType.NormalBeamTransducer:
                    return ProbeConfigurationType.NormalBeamTransducer;
                case ProbeWedge.IO.ConventionalProbeType.AngleBeamTransducer:
                    return ProbeConfigurationType.AngleBeamTransducer;
            }
            throw new Exception("Unknown conventional probe type");
        }

        /// <summary>
        /// The reverse mapping, with the same two cases; any other configuration type throws, which
        /// also aborts GetProbe.
        /// </summary>
        private static ProbeWedge.IO.ConventionalProbeType ToIoType(this ProbeConfigurationType type)
        {
            switch (type)
            {
                case ProbeConfigurationType.NormalBeamTransducer:
                    return ProbeWedge.IO.ConventionalProbeType.NormalBeamTransducer;
                case ProbeConfigurationType.AngleBeamTransducer:
                    return ProbeWedge.IO.ConventionalProbeType.AngleBeamTransducer;
            }
            throw new Exception("Unknown conventional probe type");
        }
    }
}
