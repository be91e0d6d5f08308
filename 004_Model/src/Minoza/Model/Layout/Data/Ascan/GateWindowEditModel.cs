/*
 * Wraps a source gate and keeps its own copy of the gate position and width, both as absolute
 * values and as ratios of the ultrasound axis. Every other property is read live from the source
 * gate. UpdateData recomputes all four positional values from a business gate window.
 * UpdateGateStartInAscanSynchronization recomputes only the two ratios from synchronization data
 * expressed in seconds. Whichever of the two was called last determines the current ratios.
 */
using System;
using System.Linq;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Data;
using Minoza.Model.UltrasoundTechnology;
using BaseUtil.Net.Data;
using BaseUtil.Net.Unit;

namespace Minoza.Model.Layout.Data;

internal sealed class Gate : IGate
{
    private readonly IGate _sourceGate;

    /// <summary>
    /// Converts business positions from microseconds to nanoseconds; it is applied to every
    /// correction level except Raw.
    /// </summary>
    private readonly UnitConverter<float> _businessToModelPositionConverter =
        new UnitConverter<float>(UnitType.Microsecond, UnitType.Nanosecond);

    public int Id => _sourceGate.Id;
    public double AbsoluteStart { get; private set; }
    public double AbsoluteThreshold => _sourceGate.AbsoluteThreshold;
    public double RatioOfUltrasoundAxisStart { get; private set; }
    public double RatioOfAmplitudeAxisThreshold => _sourceGate.RatioOfAmplitudeAxisThreshold;
    public double AbsoluteWidth { get; private set; }

    public double RatioOfUltrasoundAxisWidth { get; private set; }
    public bool IsEnabled => _sourceGate.IsEnabled;
    public bool IsEditing => _sourceGate.IsEditing;
    public bool IsSynchronized => _sourceGate.IsSynchronized;
    public bool IsUpdatedFromDataCycle => _sourceGate.IsUpdatedFromDataCycle;
    public AScanSynchronizationType AscanSynchronizationType { get; }

    /// <summary>
    /// Seeds the positional values from the source gate so they are valid before any update call
    /// arrives.
    /// </summary>
    public Gate(IGate sourceGate, AScanSynchronizationType aScanSynchronizationType)
    {
        if (sourceGate == null)
        {
            throw new ArgumentNullException(nameof(sourceGate));
        }

        _sourceGate = sourceGate;
        AscanSynchronizationType = aScanSynchronizationType;
        AbsoluteStart = sourceGate.AbsoluteStart;
        RatioOfUltrasoundAxisStart = sourceGate.RatioOfUltrasoundAxisStart;
        AbsoluteWidth = sourceGate.AbsoluteWidth;
        RatioOfUltrasoundAxisWidth = sourceGate.RatioOfUltrasoundAxisWidth;
    }

    /// <summary>
    /// The absolute values go through the correction-level conversion, but the ratios are computed
    /// from the unconverted business values against the ultrasound axis. Example: GateStart 10,
    /// axis Start 2, Range 40 gives a start ratio of (10 - 2) / 40 = 0.2. With I-crossing
    /// synchronization and AbsoluteICrossingPosition 4 it becomes (6 - 2) / 40 = 0.1. Only the
    /// start is shifted, so GateRange 8 gives a width ratio of 0.2 in both cases.
    /// </summary>
    public void UpdateData(IGateWindow gateWindow,
            IReadOnlyAxis ultrasoundAxis,
            UltrasoundPositionCorrectionLevel positionCorrectionLevel,
            IGateSynchronization gateSynchronization,
            bool sourceSynchronizationOnICrossing)
    {
        AbsoluteStart = ConvertBusinessPositionToModelPosition(gateWindow.GateStart, positionCorrectionLevel);

        var ratioStart = gateWindow.GateStart;
        if (sourceSynchronizationOnICrossing)
        {
            ratioStart -= gateSynchronization.AbsoluteICrossingPosition;
        }

        RatioOfUltrasoundAxisStart = ConvertBusinessPositionToRatio(ratioStart, ultrasoundAxis);

        AbsoluteWidth = ConvertBusinessPositionToModelPosition(gateWindow.GateRange, positionCorrectionLevel);

        RatioOfUltrasoundAxisWidth = ConvertBusinessRangeToRatio(gateWindow.GateRange, ultrasoundAxis);
    }

    public void UpdateGateStartInAscanSynchronization(IGateSynchronization gateSynchronization)
    {
        float globalGateStart;
        float globalGateWidth;

        if (_sourceGate.Id == 0)
        {
            globalGateStart = gateSynchronization.AbsoluteIStartPositionInSeconds;
            globalGateWidth = gateSynchronization.AbsoluteIRangeInSeconds;
        }
        else
        {
            var gateWindow = gateSynchronization.GateWindows.FirstOrDefault(g => g.GateId == _sourceGate.Id);
            if (gateWindow == null)
            {
                return;
            }

            globalGateStart = gateWindow.AbsoluteGateStart;
            globalGateWidth = gateWindow.AbsoluteGateRange;
        }

        RatioOfUltrasoundAxisStart = (globalGateStart - gateSynchronization.AbsoluteAscanStartInSeconds)
             / gateSynchronization.AbsoluteAscanRangeInSeconds;
        RatioOfUltrasoundAxisWidth = globalGateWidth / gateSynchronization.AbsoluteAscanRangeInSeconds;
    }

    /// <summary>
    /// Raw positions pass through unchanged; every other level goes through the unit converter.
    /// </summary>
    private double ConvertBusinessPositionToModelPosition(float businessPosition,
        UltrasoundPositionCorrectionLevel positionCorrectionLevel)
    {
        return positionCorrectionLevel switch
        {
            UltrasoundPositionCorrectionLevel.Raw            => businessPosition,
            _                                                => _businessToModelPositionConverter.Convert(businessPosition)
        };
    }

    private static double ConvertBusinessPositionToRatio(float businessPosition, IReadOnlyAxis businessAxis)
    {
        return (businessPosition - businessAxis.Start) / businessAxis.Range;
    }

    private static double ConvertBusinessRangeToRatio(float businessRange, IReadOnlyAxis businessAxis)
    {
        return businessRange / businessAxis.Range;
    }
}
