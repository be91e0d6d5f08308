using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Display.Colors
{
    /// <summary>
    /// The colours the views draw the ultrasound items with.
    /// </summary>
    public static class UltrasoundColors
    {
        /// <summary>
        /// The colour of the amplitude rulers.
        /// </summary>
        public static readonly Color AmplitudeRulerColor = Color.FromArgb(255, 255, 255, 0);

        /// <summary>
        /// The colour of the angle rulers.
        /// </summary>
        public static readonly Color AngleRulerColor = Color.FromArgb(255, 255, 165, 0);

        /// <summary>
        /// The colour of the A-scan signal.
        /// </summary>
        public static readonly Color AScanSignalColor = Color.FromArgb(255, 255, 255, 0);

        /// <summary>
        /// The colour of the center line of a weld.
        /// </summary>
        public static readonly Color CenterLineColor = Color.FromArgb(255, 255, 0, 255);

        /// <summary>
        /// The colour of the cursor labels of TOFD views.
        /// </summary>
        public static readonly Color CursorLabelColorForTofd = Color.FromArgb(255, 0, 0, 0);

        /// <summary>
        /// The colour of the data cursors.
        /// </summary>
        public static readonly Color DataCursorColor = Color.FromArgb(255, 0, 255, 255);

        /// <summary>
        /// The colour of the A-scan envelope.
        /// </summary>
        public static readonly Color EnvelopeSignalColor = Color.FromArgb(255, 255, 128, 0);

        /// <summary>
        /// The colour of the gate A.
        /// </summary>
        public static readonly Color GateAColor = Color.FromArgb(255, 255, 0, 0);

        /// <summary>
        /// The colour of the gate B.
        /// </summary>
        public static readonly Color GateBColor = Color.FromArgb(255, 0, 255, 0);

        /// <summary>
        /// The colour of the gate I.
        /// </summary>
        public static readonly Color GateIColor = Color.FromArgb(255, 255, 255, 0);

        /// <summary>
        /// The colour of the index rulers.
        /// </summary>
        public static readonly Color IndexRulerColor = Color.FromArgb(255, 0, 192, 255);

        /// <summary>
        /// The colour of the measure cursors.
        /// </summary>
        public static readonly Color MeasureCursorColor = Color.FromArgb(255, 0, 255, 0);

        /// <summary>
        /// The colour of the A-scan signals of several contexts.
        /// </summary>
        public static readonly Color MultiContextAScanSignalColor = Color.FromArgb(255, 192, 192, 192);

        /// <summary>
        /// The colour of the reference cursors.
        /// </summary>
        public static readonly Color ReferenceCursorColor = Color.FromArgb(255, 255, 0, 0);

        /// <summary>
        /// The colour of the scan rulers.
        /// </summary>
        public static readonly Color ScanRulerColor = Color.FromArgb(255, 255, 128, 255);

        /// <summary>
        /// The colour of the texts on light rulers.
        /// </summary>
        public static readonly Color TextColorForLightRulerColor = Color.FromArgb(255, 0, 0, 0);

        /// <summary>
        /// The colour of nothing (transparent).
        /// </summary>
        public static readonly Color Transparent = Color.FromArgb(0, 0, 0, 0);

        /// <summary>
        /// The colour of the ultrasound full path rulers.
        /// </summary>
        public static readonly Color UltrasoundFullPathRulerColor = Color.FromArgb(255, 255, 200, 0);

        /// <summary>
        /// The colour of the ultrasound half path rulers.
        /// </summary>
        public static readonly Color UltrasoundHalfPathRulerColor = Color.FromArgb(255, 255, 255, 128);

        /// <summary>
        /// The colour of the ultrasound true depth rulers.
        /// </summary>
        public static readonly Color UltrasoundTrueDepthRulerColor = Color.FromArgb(255, 128, 255, 128);

        /// <summary>
        /// The colour of the volumetric depth rulers.
        /// </summary>
        public static readonly Color VolumetricDepthRulerColor = Color.FromArgb(255, 128, 255, 255);

        /// <summary>
        /// The colour of the volumetric index rulers.
        /// </summary>
        public static readonly Color VolumetricIndexRulerColor = Color.FromArgb(255, 0, 192, 255);

        /// <summary>
        /// The colour of the volumetric scan rulers.
        /// </summary>
        public static readonly Color VolumetricScanRulerColor = Color.FromArgb(255, 255, 128, 255);

        /// <summary>
        /// The colour of the virtual probe aperture rulers.
        /// </summary>
        public static readonly Color VpaRulerColor = Color.FromArgb(255, 255, 192, 128);

        /// <summary>
        /// The colour of white items.
        /// </summary>
        public static readonly Color White = Color.FromArgb(255, 255, 255, 255);
    }
}
