/*
 * Maps axis types to a ruler colour set made of a ruler colour and a text colour. Each supported
 * axis gets a fixed ruler colour, and paired axes such as the volumetric offset/end variants share
 * one. The ultrasound axis defers to a second lookup keyed on the correction type. Every branch
 * uses the text colour for light rulers, and unlisted values throw NotSupportedException.
 */
namespace Minoza.Model.Layout.Utils
{
    using System;
    using Minoza.Model.Data;
    using Minoza.Model.Display.Colors;
    using Minoza.Model.UltrasoundTechnology;

    public static class ColorUtils
    {
        /// <summary>
        /// The correction type is read only when axisType is Ultrasound; for any other axis its
        /// value is ignored.
        /// </summary>
        public static RulerColorSet GetRulerColorSet(AxisType axisType, UltrasoundCorrectionType ultrasoundCorrectionType)
        {
            switch (axisType)
            {
                case AxisType.Amplitude:
                    return new RulerColorSet(UltrasoundColors.AmplitudeRulerColor, UltrasoundColors.TextColorForLightRulerColor);

                case AxisType.Angle:
                    return new RulerColorSet(UltrasoundColors.AngleRulerColor, UltrasoundColors.TextColorForLightRulerColor);

                // Depth and end share one colour, so both rulers look the same.
                case AxisType.VolumetricDepth:
                case AxisType.VolumetricEnd:
                    return new RulerColorSet(UltrasoundColors.VolumetricDepthRulerColor, UltrasoundColors.TextColorForLightRulerColor);

                case AxisType.Index:
                    return new RulerColorSet(UltrasoundColors.IndexRulerColor, UltrasoundColors.TextColorForLightRulerColor);

                case AxisType.Scan:
                    return new RulerColorSet(UltrasoundColors.ScanRulerColor, UltrasoundColors.TextColorForLightRulerColor);

                // Delegates to GetUltrasoundAxisColor. For example, Ultrasound with HalfPath
                // yields UltrasoundHalfPathRulerColor, and an unsupported correction type throws
                // from that method.
                case AxisType.Ultrasound:
                    return GetUltrasoundAxisColor(ultrasoundCorrectionType);

                case AxisType.VelocityPathAngle:
                    return new RulerColorSet(UltrasoundColors.VpaRulerColor, UltrasoundColors.TextColorForLightRulerColor);

                case AxisType.VolumetricIndexOffset:
                case AxisType.VolumetricIndexEnd:
                    return new RulerColorSet(UltrasoundColors.VolumetricIndexRulerColor, UltrasoundColors.TextColorForLightRulerColor);

                case AxisType.VolumetricScanOffset:
                case AxisType.VolumetricScanEnd:
                    return new RulerColorSet(UltrasoundColors.VolumetricScanRulerColor, UltrasoundColors.TextColorForLightRulerColor);

                // The message embeds the enum value's name, or its number when the value is
                // undefined, to show which axis was rejected.
                default:
                    var info = string.Format("Invalid or unsupported axis type '{0}'.", axisType);
                    throw new NotSupportedException(info);
            }
        }

        /// <summary>
        /// Also callable directly. True, FullPath and HalfPath each map to their own ruler colour,
        /// paired with the light-ruler text colour.
        /// </summary>
        public static RulerColorSet GetUltrasoundAxisColor(UltrasoundCorrectionType ultrasoundCorrectionType)
        {
            switch (ultrasoundCorrectionType)
            {
                case UltrasoundCorrectionType.True:
                    return new RulerColorSet(UltrasoundColors.UltrasoundTrueDepthRulerColor, UltrasoundColors.TextColorForLightRulerColor);

                case UltrasoundCorrectionType.FullPath:
                    return new RulerColorSet(UltrasoundColors.UltrasoundFullPathRulerColor, UltrasoundColors.TextColorForLightRulerColor);

                case UltrasoundCorrectionType.HalfPath:
                    return new RulerColorSet(UltrasoundColors.UltrasoundHalfPathRulerColor, UltrasoundColors.TextColorForLightRulerColor);

                // Any other correction value throws NotSupportedException, with the value named in
                // the message.
                default:
                    var info = string.Format("Invalid or unsupported ultrasound correction type '{0}'.", ultrasoundCorrectionType);
                    throw new NotSupportedException(info);
            }
        }
    }
}
