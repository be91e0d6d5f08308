/*
 * Translates phased array probe and wedge descriptions between the in-memory model types and the
 * ProbeWedge.IO file types, in both directions. On reading, the public Read methods pick an IO
 * type from the file extension, deserialize it, and pass it to a private GetPhasedArrayProbe
 * overload. Those overloads turn millimetres into metres and kilohertz into hertz, and lower each
 * element number by one. On writing, the public Get methods take an IPhasedArrayProbe and do the
 * reverse: metres to millimetres, hertz to kilohertz, element numbers raised by one. Wedge
 * orientation is swapped between Near and Far on both paths, so a write followed by a read keeps
 * the original value. The class keeps no state, so its methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Minoza.BusinessCore.PhasedArray;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using System.IO;

namespace Minoza.Model.Probe.Persistence.PhasedArray
{
    /// <summary>
    /// Stateless converter whose methods only read their argument and build new objects, so every
    /// call is independent of earlier calls.
    /// </summary>
    public static class PhasedArrayProbeWedgeXmlFile
    {
        #region Public methods

        /// <summary>
        /// Reads a transducer file as either a dual matrix probe or a linear probe; the dual matrix
        /// result holds a dual wedge, and the linear result holds an integrated wedge when the file
        /// has one.
        /// </summary>
        public static PhasedArrayProbe ReadPhasedArrayProbe(string filePath)
        {
            // Uses Contains rather than an equality test, so any extension that includes the dual
            // matrix extension text as a substring is read with the dual matrix deserializer.
            if (Path.GetExtension(filePath).Contains(ProbeWedge.IO.PhasedArrayDualMatrixProbe.Extension))
            {
                return GetPhasedArrayProbe(ProbeWedge.IO.PhasedArrayDualMatrixProbe.Deserialize(filePath));
            }
            // Every other extension, including an unrecognised one, is read as a linear probe, so
            // a wrong file type shows up as a deserialization failure rather than as a choice made
            // here.
            return GetPhasedArrayProbe(ProbeWedge.IO.PhasedArrayProbe.Deserialize(filePath));
        }

        /// <summary>
        /// Read a phased array wedge or a dual wedge.
        /// </summary>
        /// <param name="filePath">The file path of the xml file</param>
        /// <returns>A phased array probe holding the wedge</returns>
        public static PhasedArrayProbe ReadPhasedArrayWedge(string filePath)
        {
            // The probe returned by either branch has null Pulser and Receiver and carries only
            // the wedge, so the caller gets no transducer from this path.
            return Path.GetExtension(filePath).Contains(ProbeWedge.IO.PhasedArrayDualWedge.Extension)
                ? GetPhasedArrayProbe(ProbeWedge.IO.PhasedArrayDualWedge.Deserialize(filePath))
                : GetPhasedArrayProbe(ProbeWedge.IO.PhasedArrayWedge.Deserialize(filePath));
        }

        /// <summary>
        /// Builds the linear probe file object from the probe's Pulser only; the Receiver is not
        /// read. Distances go from metres to millimetres and frequency from hertz to kilohertz, so
        /// a 5,000,000 Hz pulser with a 0.01 m elevation is written as Frequency 5000 and Elevation
        /// 10. The probe type is mapped by ConvertProbeType, so a DualMatrix probe falls to the
        /// default and is written as Contact.
        /// </summary>
        public static ProbeWedge.IO.PhasedArrayProbe GetProbe(IPhasedArrayProbe probe)
        {
            var o = new ProbeWedge.IO.PhasedArrayProbe
            {
                Transducer = new ProbeWedge.IO.PhasedArrayLinearTransducer
                {
                    Housing = probe.Pulser.Housing,
                    Elevation = UnitUtils.Convert(probe.Pulser.Elevation, UnitType.DistanceM, UnitType.DistanceMm),
                    Model = probe.Pulser.Model,
                    Serie = probe.Pulser.Serie,
                    SerialNumber = probe.Pulser.UserDefinedIdentifier,
                    Frequency = UnitUtils.Convert(probe.Pulser.Frequency, UnitType.FrequencyHz, UnitType.FrequencyKHz),
                    CasingLength = UnitUtils.Convert(probe.Pulser.PrimaryAxis.CasingLength, UnitType.DistanceM, UnitType.DistanceMm),
                    ElementGap = UnitUtils.Convert(probe.Pulser.PrimaryAxis.ElementGap, UnitType.DistanceM, UnitType.DistanceMm),
                    ElementLength = UnitUtils.Convert(probe.Pulser.PrimaryAxis.ElementLength, UnitType.DistanceM, UnitType.DistanceMm),
                    ElementQuantity = probe.Pulser.PrimaryAxis.ElementQuantity,
                    ReferencePoint = UnitUtils.Convert(probe.Pulser.PrimaryAxis.ReferencePoint, UnitType.DistanceM, UnitType.DistanceMm),
                },
                Type = ConvertProbeType(probe.ProbeType),
            };
            // Raises each element number by one, and the reading side lowers it by one, so model
            // element 0 is stored as 1 and read back as 0.
            var elements = probe.Pulser.Elements.Select(element => new ProbeWedge.IO.Element { Number = element.Number + 1, PrimaryIndex = element.PrimaryIndex, SecondaryIndex = element.SecondaryIndex, Enabled = element.Enabled }).ToArray();

            o.Transducer.Elements = elements;

            // IntegratedWedge is only assigned when the probe is flagged as integrated; when the
            // flag is set but Wedge is null it is explicitly set to null, and when the flag is
            // clear the property is left unassigned.
            if (probe.IsIntegratedWedge)
            {
                ProbeWedge.IO.PhasedArrayIntegratedWedge integratedWedge = null;
                if (probe.Wedge != null)
                {
                    // No height or length is written for the integrated wedge; on reading, both
                    // are recomputed from the transducer pitch, the angle and the offsets by
                    // FindIntegratedWedgeHeightLength.
                    integratedWedge = new ProbeWedge.IO.PhasedArrayIntegratedWedge
                    {
                        Serie = probe.Wedge.Serie,
                        Model = probe.Wedge.Model,
                        Angle = probe.Wedge.Angle,
                        PrimaryOffset = UnitUtils.Convert(probe.Wedge.Offset.Primary, UnitType.DistanceM, UnitType.DistanceMm),
                        SecondaryOffset = UnitUtils.Convert(probe.Wedge.Offset.Secondary, UnitType.DistanceM, UnitType.DistanceMm),
                        TertiaryOffset = UnitUtils.Convert(probe.Wedge.Offset.Tertiary, UnitType.DistanceM, UnitType.DistanceMm),
                        Velocity = probe.Wedge.Velocity,
                        Width = UnitUtils.Convert(probe.Wedge.Width, UnitType.DistanceM, UnitType.DistanceMm),
                        Orientation = probe.Orientation == ProbeOrientation.Near ? ProbeWedge.IO.WedgeOrientationType.Far : ProbeWedge.IO.WedgeOrientationType.Near,
                    };
                }
                // Assigned even when null, so a probe marked integrated without a wedge serializes
                // with an empty integrated wedge.
                o.IntegratedWedge = integratedWedge;
            }

            return o;
        }

        /// <summary>
        /// Writes a standalone wedge file object from probe.Wedge, converting each distance from
        /// metres to millimetres, and returns null when the probe has no wedge.
        /// </summary>
        public static ProbeWedge.IO.PhasedArrayWedge GetWedge(IPhasedArrayProbe probe)
        {
            var phasedArrayWedge = probe.Wedge;
            if (phasedArrayWedge != null)
            {
                // Orientation is swapped here (model Near becomes file Far and the reverse);
                // GetTransducerOrientation swaps it back when the file is read.
                return new ProbeWedge.IO.PhasedArrayWedge
                {
                    Model = phasedArrayWedge.Model,
                    Serie = phasedArrayWedge.Serie,
                    SerialNumber = phasedArrayWedge.UserDefinedIdentifier,
                    Angle = phasedArrayWedge.Angle,
                    Height = UnitUtils.Convert(phasedArrayWedge.Height, UnitType.DistanceM, UnitType.DistanceMm),
                    Length = UnitUtils.Convert(phasedArrayWedge.Length, UnitType.DistanceM, UnitType.DistanceMm),
                    Width = UnitUtils.Convert(phasedArrayWedge.Width, UnitType.DistanceM, UnitType.DistanceMm),
                    PocketDepth = UnitUtils.Convert(phasedArrayWedge.PocketDepth, UnitType.DistanceM, UnitType.DistanceMm),
                    Velocity = phasedArrayWedge.Velocity,
                    PrimaryOffset = UnitUtils.Convert(phasedArrayWedge.Offset.Primary, UnitType.DistanceM, UnitType.DistanceMm),
                    SecondaryOffset = UnitUtils.Convert(phasedArrayWedge.Offset.Secondary, UnitType.DistanceM, UnitType.DistanceMm),
                    TertiaryOffset = UnitUtils.Convert(phasedArrayWedge.Offset.Tertiary, UnitType.DistanceM, UnitType.DistanceMm),
                    Orientation = probe.Orientation == ProbeOrientation.Near ? ProbeWedge.IO.WedgeOrientationType.Far : ProbeWedge.IO.WedgeOrientationType.Near,
                };
            }
            return null;
        }

        /// <summary>
        /// Builds a dual matrix file object from the Pulser alone, with both axes written through
        /// the same per-axis conversion. Elevation and casing length are not written; on reading,
        /// the elevation is set to a fixed value and the casing length is rebuilt from quantity
        /// times pitch. The dual wedge itself is not attached here; only its transducer separation
        /// is copied.
        /// </summary>
        public static ProbeWedge.IO.PhasedArrayDualMatrixProbe GetDualMatrixProbe(IPhasedArrayProbe probe)
        {
            var dualTransducer = new ProbeWedge.IO.PhasedArrayDualMatrixTransducer
            {
                Housing = probe.Pulser.Housing,
                Model = probe.Pulser.Model,
                Serie = probe.Pulser.Serie,
                SerialNumber = probe.Pulser.UserDefinedIdentifier,
                Frequency = UnitUtils.Convert(probe.Pulser.Frequency, UnitType.FrequencyHz, UnitType.FrequencyKHz),
                PrimaryAxisLayout = new ProbeWedge.IO.DualMatrixAxisLayout
                {
                    ElementGap = UnitUtils.Convert(probe.Pulser.PrimaryAxis.ElementGap, UnitType.DistanceM, UnitType.DistanceMm),
                    ElementLength = UnitUtils.Convert(probe.Pulser.PrimaryAxis.ElementLength, UnitType.DistanceM, UnitType.DistanceMm),
                    ElementQuantity = probe.Pulser.PrimaryAxis.ElementQuantity,
                    ReferencePoint = UnitUtils.Convert(probe.Pulser.PrimaryAxis.ReferencePoint, UnitType.DistanceM, UnitType.DistanceMm),
                },
                SecondaryAxisLayout = new ProbeWedge.IO.DualMatrixAxisLayout
                {
                    ElementGap = UnitUtils.Convert(probe.Pulser.SecondaryAxis.ElementGap, UnitType.DistanceM, UnitType.DistanceMm),
                    ElementLength = UnitUtils.Convert(probe.Pulser.SecondaryAxis.ElementLength, UnitType.DistanceM, UnitType.DistanceMm),
                    ElementQuantity = probe.Pulser.SecondaryAxis.ElementQuantity,
                    ReferencePoint = UnitUtils.Convert(probe.Pulser.SecondaryAxis.ReferencePoint, UnitType.DistanceM, UnitType.DistanceMm),
                }
            };

            // Pulsing and receiving transducers are the same object, so both sides of the written
            // probe always carry identical settings, whatever the model's Receiver holds.
            var dualMatrixProbe = new ProbeWedge.IO.PhasedArrayDualMatrixProbe
            {
                PulsingTransducer = dualTransducer,
                ReceivingTransducer = dualTransducer,
                Separation = probe.DualWedge != null ? UnitUtils.Convert(probe.DualWedge.TransducerSeparation, UnitType.DistanceM, UnitType.DistanceMm) : 0
            };

            // Same plus-one numbering as the linear path, so the stored numbers are one greater
            // than those in the model.
            var elements = probe.Pulser.Elements.Select(element => new ProbeWedge.IO.Element
            {
                Number = element.Number + 1,
                PrimaryIndex = element.PrimaryIndex,
                SecondaryIndex = element.SecondaryIndex,
                Enabled = element.Enabled
            }).ToArray();

            // Because both properties refer to the single dualTransducer, this line and the next
            // assign the same array to one object.
            dualMatrixProbe.PulsingTransducer.Elements = elements;
            dualMatrixProbe.ReceivingTransducer.Elements = elements;

            return dualMatrixProbe;
        }

        /// <summary>
        /// Writes a standalone dual wedge file object, or returns null when the probe has none.
        /// Orientation and the configuration category are not written, so a read of this file
        /// derives ConfigurationType from whatever category the file then holds.
        /// </summary>
        public static ProbeWedge.IO.PhasedArrayDualWedge GetDualWedge(IPhasedArrayProbe probe)
        {
            var phasedArrayWedge = probe.DualWedge;
            if (phasedArrayWedge != null)
            {
                return new ProbeWedge.IO.PhasedArrayDualWedge
                {
                    Model = phasedArrayWedge.Model,
                    Serie = phasedArrayWedge.Serie,
                    SerialNumber = phasedArrayWedge.UserDefinedIdentifier,
                    WedgeAngle = phasedArrayWedge.Angle,
                    Height = UnitUtils.Convert(phasedArrayWedge.Height, UnitType.DistanceM, UnitType.DistanceMm),
                    Length = UnitUtils.Convert(phasedArrayWedge.Length, UnitType.DistanceM, UnitType.DistanceMm),
                    Width = UnitUtils.Convert(phasedArrayWedge.Width, UnitType.DistanceM, UnitType.DistanceMm),
                    Velocity = phasedArrayWedge.Velocity,
                    RoofAngle = phasedArrayWedge.RoofAngle,
                    SquintAngle = phasedArrayWedge.SquintAngle,
                    Separation = UnitUtils.Convert(phasedArrayWedge.TransducerSeparation, UnitType.DistanceM, UnitType.DistanceMm),
                    PrimaryOffset = UnitUtils.Convert(phasedArrayWedge.Offset.Primary, UnitType.DistanceM, UnitType.DistanceMm),
                    SecondaryOffset = UnitUtils.Convert(phasedArrayWedge.Offset.Secondary, UnitType.DistanceM, UnitType.DistanceMm),
                    TertiaryOffset = UnitUtils.Convert(phasedArrayWedge.Offset.Tertiary, UnitType.DistanceM, UnitType.DistanceMm),
                };
            }
            return null;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Gets a pulser or receiver from the phased array probe.
        /// </summary>
        /// <param name="phasedArrayProbe">The phased array probe.</param>
        /// <returns>A phased array transducer.</returns>
        private static PhasedArrayTransducer GetPhasedArrayTransducer(ProbeWedge.IO.PhasedArrayProbe phasedArrayProbe)
        {
            // Reads a linear transducer with a fixed Linear configuration and only a primary axis;
            // SecondaryAxis is not set. A null serial number becomes an empty identifier, so
            // UserDefinedIdentifier is never null after reading.
            var phasedArrayTransducer = new PhasedArrayTransducer
            {
                Housing = phasedArrayProbe.Transducer.Housing,
                Elevation = UnitUtils.Convert(phasedArrayProbe.Transducer.Elevation, UnitType.DistanceMm, UnitType.DistanceM),
                Model = phasedArrayProbe.Transducer.Model,
                Serie = phasedArrayProbe.Transducer.Serie,
                UserDefinedIdentifier = (phasedArrayProbe.Transducer.SerialNumber != null) ? phasedArrayProbe.Transducer.SerialNumber : string.Empty,
                Frequency = UnitUtils.Convert(phasedArrayProbe.Transducer.Frequency, UnitType.FrequencyKHz, UnitType.FrequencyHz),
                PrimaryAxis = new PhasedArrayAxisLayout
                {
                    Type = PhasedArrayAxisLayoutType.Primary,
                    CasingLength = UnitUtils.Convert(phasedArrayProbe.Transducer.CasingLength, UnitType.DistanceMm, UnitType.DistanceM),
                    ElementGap = UnitUtils.Convert(phasedArrayProbe.Transducer.ElementGap, UnitType.DistanceMm, UnitType.DistanceM),
                    ElementLength = UnitUtils.Convert(phasedArrayProbe.Transducer.ElementLength, UnitType.DistanceMm, UnitType.DistanceM),
                    ElementQuantity = phasedArrayProbe.Transducer.ElementQuantity,
                    ReferencePoint = UnitUtils.Convert(phasedArrayProbe.Transducer.ReferencePoint, UnitType.DistanceMm, UnitType.DistanceM),
                },
                ProbeConfigurationType = ProbeConfigurationType.Linear,
            };

            // Element numbers are lowered by one to undo the plus-one applied when writing, so
            // file element 1 becomes model element 0; an empty element list yields an empty list,
            // not null.
            var elements = new List<PhasedArrayElement>();

            foreach (ProbeWedge.IO.Element element in phasedArrayProbe.Transducer.Elements)
            {
                elements.Add(new PhasedArrayElement
                {
                    Number = element.Number - 1,
                    PrimaryIndex = element.PrimaryIndex,
                    SecondaryIndex = element.SecondaryIndex,
                    Enabled = element.Enabled
                });
            }

            phasedArrayTransducer.Elements = elements;

            return phasedArrayTransducer;
        }

        /// <summary>
        /// Gets a pulser or receiver from the phased array probe.
        /// </summary>
        /// <param name="dualTransducer">A dual matrix transducer.</param>
        /// <param name="probeConfigurationType">The probe configuration type.</param>
        /// <returns>A phased array transducer.</returns>
        private static PhasedArrayTransducer GetPhasedArrayTransducer(ProbeWedge.IO.PhasedArrayDualMatrixTransducer dualTransducer, ProbeConfigurationType probeConfigurationType)
        {
            // Builds one side of a dual matrix probe. Elevation is not taken from the file: the
            // fixed value 2e-06 is set. Both axes go through GetPhasedArrayAxisLayout, which
            // converts millimetres to metres and derives the casing length, and the configuration
            // type comes from the caller, where the integrated wedge category decides it.
            var phasedArrayTransducer = new PhasedArrayTransducer
            {
                Housing = dualTransducer.Housing,
                Elevation = 2e-06,
                Model = dualTransducer.Model,
                Serie = dualTransducer.Serie,
                UserDefinedIdentifier = (dualTransducer.SerialNumber != null) ? dualTransducer.SerialNumber : string.Empty,
                Frequency = UnitUtils.Convert(dualTransducer.Frequency, UnitType.FrequencyKHz, UnitType.FrequencyHz),
                PrimaryAxis = GetPhasedArrayAxisLayout(dualTransducer.PrimaryAxisLayout),
                SecondaryAxis = GetPhasedArrayAxisLayout(dualTransducer.SecondaryAxisLayout),
                ProbeConfigurationType = probeConfigurationType
            };

            // GetPhasedArrayAxisLayout always tags its result Primary, so the secondary axis has
            // to be re-tagged here; without these two lines both axes would report Primary.
            phasedArrayTransducer.PrimaryAxis.Type = PhasedArrayAxisLayoutType.Primary;
            phasedArrayTransducer.SecondaryAxis.Type = PhasedArrayAxisLayoutType.Secondary;
            // The element list is built from this transducer's own elements, so pulser and
            // receiver each get a separate list, even when they are read from the same file.
            phasedArrayTransducer.Elements = GetPhasedArrayElementList(dualTransducer);

            return phasedArrayTransducer;
        }

        /// <summary>
        /// Converts one axis of a dual matrix transducer to metres and derives the casing length,
        /// which the file does not supply, as quantity times pitch. Example: a 0.1 mm gap and a 0.9
        /// mm element length give a pitch of 0.0001 + 0.0009 = 0.001 m; with 16 elements the casing
        /// length is 0.016 m.
        /// </summary>
        private static PhasedArrayAxisLayout GetPhasedArrayAxisLayout(ProbeWedge.IO.DualMatrixAxisLayout dualAxisLayout)
        {
            // Convert from mm to meters
            double elementGap = UnitUtils.Convert(dualAxisLayout.ElementGap, UnitType.DistanceMm, UnitType.DistanceM);
            double elementLength = UnitUtils.Convert(dualAxisLayout.ElementLength, UnitType.DistanceMm, UnitType.DistanceM);
            // Pitch is the centre-to-centre spacing of elements, element length plus gap, computed
            // after the conversion, so it is already in metres.
            double elementPitch = elementGap + elementLength;

            return new PhasedArrayAxisLayout
            {
                Type = PhasedArrayAxisLayoutType.Primary,
                ElementGap = elementGap,
                ElementLength = elementLength,
                ElementQuantity = dualAxisLayout.ElementQuantity,
                CasingLength = dualAxisLayout.ElementQuantity * elementPitch,
                ReferencePoint = UnitUtils.Convert(dualAxisLayout.ReferencePoint, UnitType.DistanceMm, UnitType.DistanceM)
            };
        }

        /// <summary>
        /// Same minus-one renumbering as the linear transducer reader, so each list keeps the
        /// file's element order, with numbers one lower.
        /// </summary>
        private static List<PhasedArrayElement> GetPhasedArrayElementList(ProbeWedge.IO.PhasedArrayDualMatrixTransducer dualTransducer)
        {
            var elements = new List<PhasedArrayElement>();

            foreach (ProbeWedge.IO.Element element in dualTransducer.Elements)
            {
                elements.Add(new PhasedArrayElement
                {
                    Number = element.Number - 1,
                    PrimaryIndex = element.PrimaryIndex,
                    SecondaryIndex = element.SecondaryIndex,
                    Enabled = element.Enabled
                });
            }

            return elements;
        }

        /// <summary>
        /// Rebuilds the integrated wedge of a linear probe. Height and length come from
        /// FindIntegratedWedgeHeightLength, and the rest is converted from millimetres. Secondary
        /// offset and pocket depth are set to 0 and the identifier to an empty string, instead of
        /// being read from the file.
        /// </summary>
        private static PhasedArrayWedge GetPhasedArrayWedge(ProbeWedge.IO.PhasedArrayProbe phasedArrayProbe)
        {
            //If probe has no integrated wedge, return null wedge.
            if (phasedArrayProbe.IntegratedWedge == null)
                return null;

            double wedgeLength;
            double wedgeHeight;
            // The calculation runs on the raw millimetre values of the file, and the results are
            // returned already scaled to metres, so they must not be converted again here.
            FindIntegratedWedgeHeightLength(phasedArrayProbe, out wedgeLength, out wedgeHeight);

            var phasedArrayWedge = new PhasedArrayWedge
            {
                Model = phasedArrayProbe.IntegratedWedge.Model,
                Serie = phasedArrayProbe.IntegratedWedge.Serie,
                UserDefinedIdentifier = string.Empty,
                Angle = phasedArrayProbe.IntegratedWedge.Angle,
                Height = wedgeHeight,
                Length = wedgeLength,
                Width = UnitUtils.Convert(phasedArrayProbe.IntegratedWedge.Width, UnitType.DistanceMm, UnitType.DistanceM),
                Velocity = phasedArrayProbe.IntegratedWedge.Velocity,
                PocketDepth = 0,
                Offset = new PhasedArrayWedgeOffset
                {
                    Primary = UnitUtils.Convert(phasedArrayProbe.IntegratedWedge.PrimaryOffset, UnitType.DistanceMm, UnitType.DistanceM),
                    Secondary = 0,
                    Tertiary = UnitUtils.Convert(phasedArrayProbe.IntegratedWedge.TertiaryOffset, UnitType.DistanceMm, UnitType.DistanceM),
                },
            };
            return phasedArrayWedge;
        }

        /// <summary>
        /// Derives the integrated wedge size from the transducer geometry: length is the absolute
        /// primary offset plus twice pitch times cos(angle), and height is the tertiary offset plus
        /// pitch times sin(angle) times the element count. Example: element length 0.5 and gap 0.1
        /// give a pitch of 0.6 mm; at 30°, with a primary offset of -10, a tertiary offset of 5 and
        /// 16 elements, the length is 10 + 2 × 0.5196 = 11.039 mm (0.011039 m) and the height is 5
        /// + 0.6 × 0.5 × 16 = 9.8 mm (0.0098 m).
        /// </summary>
        private static void FindIntegratedWedgeHeightLength(ProbeWedge.IO.PhasedArrayProbe phasedArrayProbe, out double wedgeLength, out double wedgeHeight)
        {
            //Wedge height: h2 = h1 + pitch * sin(φ) * N
            ProbeWedge.IO.PhasedArrayIntegratedWedge integratedWedge = phasedArrayProbe.IntegratedWedge;
            ProbeWedge.IO.PhasedArrayLinearTransducer transducer = phasedArrayProbe.Transducer;
            // Pitch here stays in millimetres, because the transducer fields come straight from
            // the file, unlike the metre pitch computed in GetPhasedArrayAxisLayout.
            double elementPitch = transducer.ElementLength + transducer.ElementGap;
            // Convert from degrees to radians
            double angleRad = AngleConversion.ConvertDegreesToRadians(integratedWedge.Angle);

            double pitchCosinus = elementPitch * Math.Cos(angleRad);
            // Math.Abs makes a negative primary offset lengthen the wedge in the same way as a
            // positive one, so -10 mm and 10 mm both give a 10 mm base before the pitch term is
            // added.
            wedgeLength = Math.Abs(integratedWedge.PrimaryOffset) + pitchCosinus * 2; // mm
            wedgeHeight = integratedWedge.TertiaryOffset + (elementPitch * Math.Sin(angleRad) * transducer.ElementQuantity); // mm

            // Multiplying by 0.001 turns millimetres into metres directly, so these two values
            // skip UnitUtils, unlike every other distance in this class.
            wedgeLength = wedgeLength * 0.001;
            wedgeHeight = wedgeHeight * 0.001;
        }

        /// <summary>
        /// Converts an integrated dual wedge to the model type, or returns null when the file has
        /// none. A missing Separation becomes 0, and ConfigurationType is derived from the file's
        /// category through ConvertProbeConfigurationType.
        /// </summary>
        private static PhasedArrayDualWedge GetPhasedArrayDualWedge(ProbeWedge.IO.PhasedArrayIntegratedDualWedge integratedDualWedge)
        {
            //If probe has no integrated wedge, return null wedge.
            if (integratedDualWedge == null)
                return null;

            var phasedArrayWedge = new PhasedArrayDualWedge
            {
                Model = integratedDualWedge.Model,
                Serie = integratedDualWedge.Serie,
                UserDefinedIdentifier = string.Empty,
                ConfigurationType = ConvertProbeConfigurationType(integratedDualWedge.Category),
                Angle = integratedDualWedge.WedgeAngle,
                RoofAngle = integratedDualWedge.RoofAngle,
                SquintAngle = integratedDualWedge.SquintAngle,
                Height = UnitUtils.Convert(integratedDualWedge.Height, UnitType.DistanceMm, UnitType.DistanceM),
                Length = UnitUtils.Convert(integratedDualWedge.Length, UnitType.DistanceMm, UnitType.DistanceM),
                Width = UnitUtils.Convert(integratedDualWedge.Width, UnitType.DistanceMm, UnitType.DistanceM),
                TransducerSeparation = integratedDualWedge.Separation == null ? 0 : UnitUtils.Convert(integratedDualWedge.Separation.Value, UnitType.DistanceMm, UnitType.DistanceM),
                Velocity = integratedDualWedge.Velocity,
                Offset = new PhasedArrayWedgeOffset
                {
                    Primary = UnitUtils.Convert(integratedDualWedge.PrimaryOffset, UnitType.DistanceMm, UnitType.DistanceM),
                    Secondary = UnitUtils.Convert(integratedDualWedge.SecondaryOffset, UnitType.DistanceMm, UnitType.DistanceM),
                    Tertiary = UnitUtils.Convert(integratedDualWedge.TertiaryOffset, UnitType.DistanceMm, UnitType.DistanceM),
                },
            };
            return phasedArrayWedge;
        }


        /// <summary>
        /// Swaps Near and Far, the reverse of the swap done by GetProbe and GetWedge when writing;
        /// applying both swaps in turn gives back the original orientation.
        /// </summary>
        private static ProbeOrientation GetTransducerOrientation(ProbeWedge.IO.WedgeOrientationType wedgeOrientation)
        {
            return wedgeOrientation == ProbeWedge.IO.WedgeOrientationType.Near
                ? ProbeOrientation.Far
                : ProbeOrientation.Near;
        }

        /// <summary>
        /// The single transducer object is used as both Pulser and Receiver, so a change to one is
        /// seen through the other. Orientation is always Near here, and IsIntegratedWedge is true
        /// exactly when the file has an integrated wedge.
        /// </summary>
        private static PhasedArrayProbe GetPhasedArrayProbe(ProbeWedge.IO.PhasedArrayProbe phasedArrayProbe)
        {
            var phasedArrayTransducer = GetPhasedArrayTransducer(phasedArrayProbe);
            var wedge = GetPhasedArrayWedge(phasedArrayProbe);

            return new PhasedArrayProbe
            {
                Pulser = phasedArrayTransducer,
                Receiver = phasedArrayTransducer,
                Orientation = ProbeOrientation.Near,
                Wedge = wedge,
                DualWedge = null,
                ProbeType = ConvertProbeType(phasedArrayProbe.Type),
                IsIntegratedWedge = phasedArrayProbe.IntegratedWedge != null,
            };
        }

        /// <summary>
        /// Builds a wedge-only probe: Pulser and Receiver are null, and ProbeType and
        /// IsIntegratedWedge are not set, so they keep their default values. Orientation is the
        /// only probe-level value taken from the file.
        /// </summary>
        private static PhasedArrayProbe GetPhasedArrayProbe(ProbeWedge.IO.PhasedArrayWedge phasedArrayWedge)
        {
            var wedge = new PhasedArrayWedge
            {
                Model = phasedArrayWedge.Model,
                Serie = phasedArrayWedge.Serie,
                UserDefinedIdentifier = phasedArrayWedge.SerialNumber != null ? phasedArrayWedge.SerialNumber : string.Empty,
                Angle = phasedArrayWedge.Angle,
                Height = UnitUtils.Convert(phasedArrayWedge.Height, UnitType.DistanceMm, UnitType.DistanceM),
                Length = UnitUtils.Convert(phasedArrayWedge.Length, UnitType.DistanceMm, UnitType.DistanceM),
                Width = UnitUtils.Convert(phasedArrayWedge.Width, UnitType.DistanceMm, UnitType.DistanceM),
                PocketDepth = UnitUtils.Convert(phasedArrayWedge.PocketDepth, UnitType.DistanceMm, UnitType.DistanceM),
                Velocity = phasedArrayWedge.Velocity,
                Offset = new PhasedArrayWedgeOffset
                {
                    Primary = UnitUtils.Convert(phasedArrayWedge.PrimaryOffset, UnitType.DistanceMm, UnitType.DistanceM),
                    Secondary = UnitUtils.Convert(phasedArrayWedge.SecondaryOffset, UnitType.DistanceMm, UnitType.DistanceM),
                    Tertiary = UnitUtils.Convert(phasedArrayWedge.TertiaryOffset, UnitType.DistanceMm, UnitType.DistanceM),
                },
            };

            return new PhasedArrayProbe
            {
                Pulser = null,
                Receiver = null,
                Wedge = wedge,
                DualWedge = null,
                Orientation = GetTransducerOrientation(phasedArrayWedge.Orientation),
            };
        }

        /// <summary>
        /// Builds separate pulser and receiver objects from the two file transducers, unlike the
        /// linear path, which shares one object. Both use the configuration type derived from the
        /// integrated dual wedge. The probe type is always DualMatrix, and IsIntegratedWedge is
        /// true only when the file has that wedge.
        /// </summary>
        internal static PhasedArrayProbe GetPhasedArrayProbe(ProbeWedge.IO.PhasedArrayDualMatrixProbe dualProbe)
        {
            var pulser = GetPhasedArrayTransducer(dualProbe.PulsingTransducer, GetDualProbeConfigurationType(dualProbe.IntegratedWedge));
            var receiver = GetPhasedArrayTransducer(dualProbe.ReceivingTransducer, GetDualProbeConfigurationType(dualProbe.IntegratedWedge));
            
            var dualWedge = GetPhasedArrayDualWedge(dualProbe.IntegratedWedge);
            
            return new PhasedArrayProbe
            {
                Pulser = pulser,
                Receiver = receiver,
                Wedge = null,
                DualWedge = dualWedge,
                Orientation = ProbeOrientation.Near,
                ProbeType = ProbeType.DualMatrix,
                IsIntegratedWedge = dualWedge != null
            };
        }

        /// <summary>
        /// With no integrated dual wedge the transducers default to FlatInline; otherwise the wedge
        /// category decides, as described on ConvertProbeConfigurationType.
        /// </summary>
        private static ProbeConfigurationType GetDualProbeConfigurationType(ProbeWedge.IO.PhasedArrayIntegratedDualWedge wedge)
        {
            if (wedge == null)
            {
                return ProbeConfigurationType.FlatInline;
            }
            return ConvertProbeConfigurationType(wedge.Category);
        }

        /// <summary>
        /// Builds a probe holding only a dual wedge: no transducers, no single wedge, type
        /// DualMatrix, and not integrated. A missing separation is read as 0 before the conversion
        /// to metres.
        /// </summary>
        private static PhasedArrayProbe GetPhasedArrayProbe(ProbeWedge.IO.PhasedArrayDualWedge dualWedge)
        {
            var wedge = new PhasedArrayDualWedge
            {
                Model = dualWedge.Model,
                Serie = dualWedge.Serie,
                UserDefinedIdentifier = dualWedge.SerialNumber != null ? dualWedge.SerialNumber : string.Empty,
                Angle = dualWedge.WedgeAngle,
                Height = UnitUtils.Convert(dualWedge.Height, UnitType.DistanceMm, UnitType.DistanceM),
                Length = UnitUtils.Convert(dualWedge.Length, UnitType.DistanceMm, UnitType.DistanceM),
                Width = UnitUtils.Convert(dualWedge.Width, UnitType.DistanceMm, UnitType.DistanceM),
                Velocity = dualWedge.Velocity,
                RoofAngle = dualWedge.RoofAngle,
                SquintAngle = dualWedge.SquintAngle,
                TransducerSeparation = UnitUtils.Convert(dualWedge.Separation ?? 0, UnitType.DistanceMm, UnitType.DistanceM),
                Offset = new PhasedArrayWedgeOffset
                {
                    Primary = UnitUtils.Convert(dualWedge.PrimaryOffset, UnitType.DistanceMm, UnitType.DistanceM),
                    Secondary = UnitUtils.Convert(dualWedge.SecondaryOffset, UnitType.DistanceMm, UnitType.DistanceM),
                    Tertiary = UnitUtils.Convert(dualWedge.TertiaryOffset, UnitType.DistanceMm, UnitType.DistanceM),
                },
                ConfigurationType = ConvertProbeConfigurationType(dualWedge.Category)
            };

            return new PhasedArrayProbe
            {
                Pulser = null,
                Receiver = null,
                Wedge = null,
                DualWedge = wedge,
                Orientation = ProbeOrientation.Near,
                ProbeType = ProbeType.DualMatrix,
                IsIntegratedWedge = false
            };
        }

        /// <summary>
        /// Maps the file's wedge category to a configuration type, with two categories both mapping
        /// to FlatOutOfPlane. Any value not listed, for example one added to the file format later,
        /// becomes Custom rather than causing an error.
        /// </summary>
        private static ProbeConfigurationType ConvertProbeConfigurationType(ProbeWedge.IO.DualMatrixWedgeCategory category)
        {
            switch (category)
            {
                case ProbeWedge.IO.DualMatrixWedgeCategory.BothPathsOutOfPlane:
                    return ProbeConfigurationType.FlatOutOfPlane;
                case ProbeWedge.IO.DualMatrixWedgeCategory.BothPathsInPlane:
                    return ProbeConfigurationType.FlatInline;
                case ProbeWedge.IO.DualMatrixWedgeCategory.PrimaryPathOutOfPlane:
                    return ProbeConfigurationType.FlatOutOfPlane;
                case ProbeWedge.IO.DualMatrixWedgeCategory.SecondaryPathOutOfPlane:
                    return ProbeConfigurationType.RoofInline;
                default:
                    return ProbeConfigurationType.Custom;
            }
        }
        #region Convert Type
        /// <summary>
        /// Maps the model probe type to the file type, with several model values merged into one.
        /// For example, TireStructure2 is written as TireStructure and ImmersionLine as
        /// Aquacoupling, so a round trip returns TireStructure and Immersion. Every unlisted type,
        /// DualMatrix included, is written as Contact.
        /// </summary>
        public static ProbeWedge.IO.PhasedArrayProbeType ConvertProbeType(ProbeType type)
        {
            switch (type)
            {
                case ProbeType.TireStructure:
                case ProbeType.TireStructure2:
                    return ProbeWedge.IO.PhasedArrayProbeType.TireStructure;
                case ProbeType.ZeroDegree:
                    return ProbeWedge.IO.PhasedArrayProbeType.ZeroDegree;
                case ProbeType.Contact:
                    return ProbeWedge.IO.PhasedArrayProbeType.Contact;
                case ProbeType.Immersion:
                case ProbeType.ImmersionIntegratedWedge:
                case ProbeType.ImmersionLine:
                    return ProbeWedge.IO.PhasedArrayProbeType.Aquacoupling;
                case ProbeType.Matrix:
                    return ProbeWedge.IO.PhasedArrayProbeType.Matrix;
                default:
                    return ProbeWedge.IO.PhasedArrayProbeType.Contact;
            }
        }

        /// <summary>
        /// Maps the file type back to a single model value each, so only TireStructure, ZeroDegree,
        /// Contact, Immersion and Matrix can come out; any unknown value is read as Contact.
        /// </summary>
        public static ProbeType ConvertProbeType(ProbeWedge.IO.PhasedArrayProbeType type)
        {
            switch (type)
            {
                case ProbeWedge.IO.PhasedArrayProbeType.TireStructure:
                    return ProbeType.TireStructure;
                case ProbeWedge.IO.PhasedArrayProbeType.ZeroDegree:
                    return ProbeType.ZeroDegree;
                case ProbeWedge.IO.PhasedArrayProbeType.Contact:
                    return ProbeType.Contact;
                case ProbeWedge.IO.PhasedArrayProbeType.Aquacoupling:
                    return ProbeType.Immersion;
                case ProbeWedge.IO.PhasedArrayProbeType.Matrix:
                    return ProbeType.Matrix;
                default:
                    return ProbeType.Contact;
            }
        }
        #endregion
        #endregion
    }
}
