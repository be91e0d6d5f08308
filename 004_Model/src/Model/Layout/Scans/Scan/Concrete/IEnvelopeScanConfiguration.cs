/*
 * A polyline configuration that adds the current context, a reference amplitude and its tolerance,
 * echo positions with a tolerance, and a first and last angle.
 */
using BtPresentation = BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Scans
{
    internal interface IEnvelopeScanConfiguration : IPolylineScanConfiguration, IScanConfiguration
    {
        BtPresentation.IValueProperty<UltrasoundTechnology.IContext> CurrentContext { get; }

        BtPresentation.INumericProperty<double> ReferenceAmplitude { get; }
        BtPresentation.INumericProperty<double> ReferenceAmplitudeTolerance { get; }
        BtPresentation.IValueProperty<double> PercentageMode { get; }

        // echo tracking
        System.Collections.Generic.IReadOnlyList<BtPresentation.INumericProperty<double>> EchoPositions { get; }
        /// <summary>
        /// One tolerance value is exposed for the whole EchoPositions list.
        /// </summary>
        BtPresentation.INumericProperty<double> EchoTolerance { get; }

        BtPresentation.IValueProperty<bool> ZoomingModeStatus { get; }

        BtPresentation.INumericProperty<double> FirstAngle { get; }
        BtPresentation.INumericProperty<double> LastAngle { get; }
    }
}
