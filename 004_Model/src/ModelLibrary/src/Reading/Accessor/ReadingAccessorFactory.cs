/*
 * Builds a new reading accessor for each ReadingType by picking a concrete accessor class and
 * wiring it to the C-scan or A-scan data, the group, the specimen, the shared percentage mode and
 * cursor position accessors. Cursor readings come in measurement, reference and delta forms. The
 * private helpers build these through one shared position accessor builder: scan, index and depth
 * in meters, and ultrasound with a correction type. SetGroup swaps the group for later calls,
 * while accessors that received the group as an argument keep that instance. Created accessors are
 * not tracked here, and Dispose releases only the TFM percentage property.
 */
namespace Minoza.Model.Reading.Accessor
{
    using global::BaseUtil.Net.Disposable;
    using global::BaseUtil.Net.Unit;
    using global::BaseUtil.Net.Utilities;
    using global::BaseUtil.Net.Value;
    using global::BaseUtil.Net.Value.Presentation;
    using Minoza.Model.Data;
    using Minoza.Model.Reading.Accessor.Aws;
    using Minoza.Model.Reading.SizingCalculators;
    using Minoza.Model.Specimen;
    using Minoza.Model.UltrasoundTechnology;
    using Minoza.Model.UltrasoundTechnology.Sizing;

    internal sealed class ReadingAccessorFactory : IReadingAccessorFactory
    {
        /// <summary>
        /// Required; the constructor rejects null. Shared by every C-scan based accessor this
        /// factory creates.
        /// </summary>
        private readonly ICScanDataAccessor _cScanDataAccessor;
        /// <summary>
        /// Not null-checked; only the two A-scan reference-level readings use it.
        /// </summary>
        private readonly IAScanDataAccessor _aScanDataAccessor;
        private readonly IInternalSpecimen _specimen;
        private readonly IValueProperty<int> _thicknessEchoQuantity;
        /// <summary>
        /// One builder serves all cursor accessors, so every build starts with Reset to keep
        /// settings from the previous build from carrying over.
        /// </summary>
        private readonly Position.IPositionAccessorBuilder _positionAccessorBuilder;
        /// <summary>
        /// Only its MovingMode is read, to drive each delta cursor pair.
        /// </summary>
        private readonly Data.ICursorPositions _oldCursorPositions;
        /// <summary>
        /// Passed to most amplitude and sizing accessors; the TFM amplitude readings use
        /// _tfmPercentageMode instead.
        /// </summary>
        private readonly IValueProperty<double> _percentageMode;
        /// <summary>
        /// Owned by this factory, fixed at 100 and disposed in Dispose.
        /// </summary>
        private readonly ValueProperty<double> _tfmPercentageMode;
        /// <summary>
        /// Not readonly because SetGroup replaces it.
        /// </summary>
        private IInternalGroup _group;

        internal ReadingAccessorFactory(
            ICScanDataAccessor cScanDataAccessor,
            IAScanDataAccessor aScanDataAccessor,
            IInternalGroup group,
            IValueProperty<int> thicknessEchoQuantity,
            IInternalSpecimen specimen,
            Minoza.Model.Position.IPositionAccessorBuilder positionAccessorBuilder,
            Data.ICursorPositions oldCursorPositions,
            IValueProperty<double> percentageMode)
        {
            // Only the C-scan accessor and the group are checked; the other arguments are stored
            // as given.
            if (cScanDataAccessor == null)
            {
                throw new System.ArgumentNullException("cScanDataAccessor");
            }

            if (group == null)
            {
                throw new System.ArgumentNullException("group");
            }

            this._cScanDataAccessor = cScanDataAccessor;
            this._aScanDataAccessor = aScanDataAccessor;
            this._group = group;
            this._thicknessEchoQuantity = thicknessEchoQuantity;
            this._specimen = specimen;
            this._positionAccessorBuilder = positionAccessorBuilder;
            this._oldCursorPositions = oldCursorPositions;
            this._percentageMode = percentageMode;

            // A local property holding 100.0, built with an empty name, gives the TFM amplitude
            // readings a fixed 100 percent mode that ignores the shared percentage mode.
            this._tfmPercentageMode = PropertyBuilderPool.Instance
                .GetLocalValuePropertyBuilderInstance<double>(null)
                .SetValue(100.0)
                .BuildResult("");
        }

        public void Dispose()
        {
            // Only the property this factory built is disposed; accessors handed out by
            // CreateReadingAccessor belong to the caller.
            this._tfmPercentageMode.Dispose();
        }

        /// <summary>
        /// Each call returns a new accessor, so asking twice for the same type yields two
        /// independent instances.
        /// </summary>
        public ReadingAccessor CreateReadingAccessor(ReadingType readingType)
        {
            switch (readingType)
            {
                case ReadingType.AmplitudeC:
                    return new CScanAmplitudeReadingAccessor(this._cScanDataAccessor, ReadingType.AmplitudeC, this._percentageMode);

                // The four sizing types share one accessor class and differ only in the calculator
                // and unit chosen for them. The calculator is null when the group's sizing type is
                // not DAC, TCG or DGS.
                case ReadingType.SizingAmplitudeC:
                case ReadingType.SizingDacAmplitudeC:
                case ReadingType.SizingErcsAmplitudeC:
                case ReadingType.SizingRefAmplitudeC:
                    ISizingReadingCalculator sizingReadingCalculator = CreateSizingReadingCalculator(readingType, this._group);
                    return new SizingReadingAccessor(this._cScanDataAccessor, sizingReadingCalculator, readingType, this._percentageMode);

                case ReadingType.ErsReadingC:
                    return new ErsReadingAccessor(this._cScanDataAccessor, this._group, ReadingType.ErsReadingC, this._percentageMode);

                case ReadingType.PositionX:
                    return new CScanAmplitudeReadingAccessor(this._cScanDataAccessor, ReadingType.PositionX, this._percentageMode);

                case ReadingType.PositionY:
                    return new CScanAmplitudeReadingAccessor(this._cScanDataAccessor, ReadingType.PositionY, this._percentageMode);

                // All numbered cursor coordinates use the same position accessor class, which the
                // reading type tells which coordinate to read.
                case ReadingType.PositionX1:
                case ReadingType.PositionY1:
                case ReadingType.PositionC1:
                case ReadingType.PositionX2:
                case ReadingType.PositionY2:
                case ReadingType.PositionC2:
                case ReadingType.PositionX3:
                case ReadingType.PositionY3:
                case ReadingType.PositionC3:
                case ReadingType.PositionX4:
                case ReadingType.PositionY4:
                case ReadingType.PositionC4:
                    return new CScanPositionReadingAccessor(this._cScanDataAccessor, readingType);

                // Both TFM amplitude readings use the fixed 100 percent property rather than the
                // shared percentage mode.
                case ReadingType.TfmPercentageC:
                    return new CScanAmplitudeReadingAccessor(this._cScanDataAccessor, ReadingType.TfmPercentageC, this._tfmPercentageMode);

                case ReadingType.TfmAmplitudeC:
                    return new CScanAmplitudeReadingAccessor(this._cScanDataAccessor, ReadingType.TfmAmplitudeC, this._tfmPercentageMode);

                case ReadingType.TfmPositionX:
                    return new CScanPositionReadingAccessor(this._cScanDataAccessor, ReadingType.TfmPositionX);

                case ReadingType.TfmPositionY:
                    return new CScanPositionReadingAccessor(this._cScanDataAccessor, ReadingType.TfmPositionY);

                case ReadingType.LegNumberC:
                    return new CScanLegNumberReadingAccessor(this._cScanDataAccessor, ReadingType.LegNumberC, this._specimen.InternalPlate);

                case ReadingType.LegNumberY:
                    return new CScanLegNumberReadingAccessor(this._cScanDataAccessor, ReadingType.LegNumberY, this._specimen.InternalPlate);

                case ReadingType.ThicknessC:
                    return new CScanThicknessReadingAccessor(this._cScanDataAccessor, ReadingType.ThicknessC, this._thicknessEchoQuantity);

                case ReadingType.MaterialLossC:
                    return new CScanMaterialLossReadingAccessor(this._cScanDataAccessor, ReadingType.ThicknessC, this._thicknessEchoQuantity, this._specimen);

                // Cursor readings use a single accessor for a measurement or reference cursor and
                // a pair accessor for the delta between them.
                case ReadingType.MeasurementAmplitude:
                    return new CursorPositionAccessor(this.GetAmplitudeMeasure());

                case ReadingType.ReferenceAmplitude:
                    return new CursorPositionAccessor(this.GetAmplitudeReference());

                case ReadingType.PercentageReferenceUltrasound:
                {
                    // MetalTravel and WaterPath both select WaterPath, and any other group setting
                    // selects Ultrasound. For example, a group set to MetalTravel gets a WaterPath
                    // measurement cursor.
                    UltrasoundCorrectionType correctionType = UltrasoundCorrectionType.Ultrasound;
                    if (this._group.UltrasoundCorrectionType.Value == UltrasoundCorrectionType.MetalTravel || this._group.UltrasoundCorrectionType.Value == UltrasoundCorrectionType.WaterPath)
                    {
                        correctionType = UltrasoundCorrectionType.WaterPath;
                    }

                    // The correction type is fixed when the accessor is built, so a later change
                    // of the group's setting does not affect this instance.
                    CursorPositionAccessor ultrasoundMeasure = new CursorPositionAccessor(this.GetUltrasoundMeasure(correctionType));
                    return new AScanAmplitudeToReferenceLevelReadingAccessor(this._aScanDataAccessor, ReadingType.PercentageReferenceUltrasound, ultrasoundMeasure, this._percentageMode, this._group);
                }

                case ReadingType.AmplitudeReferenceUltrasound:
                {
                    // Same correction-type rule as the percentage reading above, applied to the
                    // reference cursor.
                    UltrasoundCorrectionType correctionType = UltrasoundCorrectionType.Ultrasound;
                    if (this._group.UltrasoundCorrectionType.Value == UltrasoundCorrectionType.MetalTravel || this._group.UltrasoundCorrectionType.Value == UltrasoundCorrectionType.WaterPath)
                    {
                        correctionType = UltrasoundCorrectionType.WaterPath;
                    }

                    CursorPositionAccessor ultrasoundReference = new CursorPositionAccessor(this.GetUltrasoundReference(correctionType));
                    return new AScanAmplitudeToReferenceLevelReadingAccessor(this._aScanDataAccessor, ReadingType.AmplitudeReferenceUltrasound, ultrasoundReference, this._percentageMode, this._group);
                }

                case ReadingType.AmplitudeMeasurementReferenceDelta:
                    return new CursorPairPositionAccessor(this.GetAmplitudeDelta());

                case ReadingType.UltrasoundMeasurement:
                    // Plain ultrasound cursor readings always use the Ultrasound correction,
                    // whatever the group's setting.
                    return new CursorPositionAccessor(this.GetUltrasoundMeasure(UltrasoundCorrectionType.Ultrasound));

                case ReadingType.UltrasoundReference:
                    return new CursorPositionAccessor(this.GetUltrasoundReference(UltrasoundCorrectionType.Ultrasound));

                case ReadingType.UltrasoundMeasurementReferenceDelta:
                    return new CursorPairPositionAccessor(this.GetUltrasoundDelta());

                // The TFM variants of scan measurement, reference and delta share the non-TFM
                // accessors.
                case ReadingType.ScanMeasurement:
                case ReadingType.TfmScanMeasurement:
                    return new CursorPositionAccessor(this.GetScanMeasure());

                case ReadingType.ScanReference:
                case ReadingType.TfmScanReference:
                    return new CursorPositionAccessor(this.GetScanReference());

                case ReadingType.ScanMeasurementReferenceDelta:
                case ReadingType.TfmScanMeasurementReferenceDelta:
                    return new CursorPairPositionAccessor(this.GetScanDelta());

                case ReadingType.IndexMeasurement:
                    // Index cursors follow the axis that GetIndexAxisForGroup picks at creation
                    // time.
                    return new CursorPositionAccessor(this.GetIndexMeasure());

                case ReadingType.IndexReference:
                    return new CursorPositionAccessor(this.GetIndexReference());

                case ReadingType.IndexMeasurementReferenceDelta:
                    return new CursorPairPositionAccessor(this.GetIndexDelta());

                case ReadingType.DepthMeasurement:
                    return new CursorPositionAccessor(this.GetDepthMeasure());

                case ReadingType.DepthReference:
                    return new CursorPositionAccessor(this.GetDepthReference());

                case ReadingType.DepthMeasurementReferenceDelta:
                    return new CursorPairPositionAccessor(this.GetDepthDelta());

                case ReadingType.DefectVolumetric:
                {
                    // Combines index cursors with water-path ultrasound cursors into one diagonal
                    // accessor; all four are fresh accessors from the shared builder.
                    var index = this.GetIndexMeasure();
                    var indexRef = this.GetIndexReference();
                    var distance = this.GetUltrasoundMeasure(UltrasoundCorrectionType.WaterPath);
                    var distanceRef = this.GetUltrasoundReference(UltrasoundCorrectionType.WaterPath);

                    return new CursorDiagonalAccessor(indexRef, index, distance, distanceRef);
                }

                case ReadingType.DefectVolumetricCscanLength:
                {
                    // Depth cursors supply the C-scan index pair here, alongside the index cursors
                    // and the specimen.
                    var dataIndex = this.GetIndexMeasure();
                    var dataIndexRef = this.GetIndexReference();
                    var cscanIndex = this.GetDepthMeasure();
                    var cscanIndexRef = this.GetDepthReference();

                    return new VolumetricCursorDiagonalAccessor(dataIndexRef, dataIndex, cscanIndexRef, cscanIndex, this._specimen);
                }

                case ReadingType.NumberOfPointPerLongitudinalWave:
                    // If FormationSettings or the TFM value is null, the null-conditional chain
                    // passes null to the accessor.
                    return new NumericReadingAccessor(this._group.FormationSettings?.TotalFocusingMethod.Value?.NumberOfPointsPerLongitudinalWavelength);

                case ReadingType.NumberOfPointPerTransverseWave:
                    return new NumericReadingAccessor(this._group.FormationSettings?.TotalFocusingMethod.Value?.NumberOfPointsPerTransverseWavelength);

                case ReadingType.Velocity:
                    // The lambda reads this._group on every call, so unlike the other readings it
                    // follows a later SetGroup.
                    return new BasicNumericReadingAccessor(() => this.GetGroupTotalVelocity().Value);

                case ReadingType.AmplitudeFidelity:
                    return new NumericReadingAccessor(this._group.FormationSettings?.TotalFocusingMethod.Value?.AmplitudeFidelity);

                case ReadingType.TofdMeasurement:
                case ReadingType.TofdMeasurementTfm:
                    // TOFD cursors wrap uncorrected ultrasound positions together with the group;
                    // the TFM variants share them.
                    return new TofdCursorPositionAccessor(this.GetUltrasoundMeasure(UltrasoundCorrectionType.Ultrasound), this._group);

                case ReadingType.TofdReference:
                case ReadingType.TofdReferenceTfm:
                    return new TofdCursorPositionAccessor(this.GetUltrasoundReference(UltrasoundCorrectionType.Ultrasound), this._group);

                case ReadingType.TofdMeasurementReferenceDelta:
                case ReadingType.TofdMeasurementReferenceDeltaTfm:
                    return new CursorPairPositionAccessor(this.GetTofdDelta());

                case ReadingType.DefectSurfaceAtDepthBetweenCursors:
                    // Built from the scan-axis delta pair, the same kind of pair the scan delta
                    // reading uses.
                    var pair = GetScanDelta();
                    return new DefectSurfaceAtDepthBetweenCursorsReadingAccessor(_specimen, _cScanDataAccessor, pair);

                case ReadingType.MeasurementBoldAmplitudeC:
                    {
                        // Takes the threshold of the gate at index 1 in the group's gate list; a
                        // list with fewer than two gates throws here.
                        var bAmplitudeGate = this._group.BusinessPhasedArrayConventionalGroup.Gates[1].Threshold;
                        return new CScanAmplitudeToGateLevelReadingAccessor(this._cScanDataAccessor, ReadingType.MeasurementBoldAmplitudeC, this._percentageMode, bAmplitudeGate, this._group.AmplitudeSettings);
                    }

                case ReadingType.ReferenceBoldAmplitudeC:
                    return new CScanAmplitudeToReferenceLevelReadingAccessor(this._cScanDataAccessor, ReadingType.ReferenceBoldAmplitudeC, this._percentageMode, this._group.AmplitudeSettings);

                case ReadingType.ReferenceAmplitudeC:
                    return new CScanAmplitudeToReferenceLevelReadingAccessor(this._cScanDataAccessor, ReadingType.ReferenceAmplitudeC, this._percentageMode, this._group.AmplitudeSettings);

                case ReadingType.ThicknessMaxC:
                // The min/max thickness variants pass their own reading type, so one accessor
                // class serves all six.
                case ReadingType.ThicknessMinC:
                case ReadingType.ThicknessMaxTfmC:
                case ReadingType.ThicknessMinTfmC:
                case ReadingType.ThicknessMaxErcsC:
                case ReadingType.ThicknessMinErcsC:
                    return new CScanThicknessReadingAccessor(this._cScanDataAccessor, readingType, this._thicknessEchoQuantity);

                case ReadingType.AwsAmplitudeAngleA:
                    // Each AWS reading is built new on every call; AwsImageD below builds its own
                    // set rather than reusing accessors from earlier calls.
                    return new AwsaReadingAccessor(this._cScanDataAccessor, this._percentageMode, this._group.AmplitudeSettings);

                case ReadingType.AwsReferenceGain:
                    return new ReferenceGainReadingAccessor(this._group.AmplitudeSettings.ReferenceGain, this._group.AmplitudeSettings.IsReferenceGainActivated);

                case ReadingType.AwsImageC:
                    return new AwscReadingAccessor(this._cScanDataAccessor, this._group.AmplitudeSettings.IsReferenceGainActivated);

                case ReadingType.AwsImageD:
                    // A, reference gain and C become AwsdReadingAccessor's readingA, readingB and
                    // readingC, so the D reading is A − gain − C. The composite hands their
                    // disposal over to the D accessor.
                    AwsaReadingAccessor awsaReadingAccessor = new AwsaReadingAccessor(this._cScanDataAccessor, this._percentageMode, this._group.AmplitudeSettings);
                    ReferenceGainReadingAccessor referenceGainReadingAccessor = new ReferenceGainReadingAccessor(this._group.AmplitudeSettings.ReferenceGain, this._group.AmplitudeSettings.IsReferenceGainActivated);
                    AwscReadingAccessor awscReadingAccessor = new AwscReadingAccessor(this._cScanDataAccessor, this._group.AmplitudeSettings.IsReferenceGainActivated);
                    DisposableComposite disposableComposite = new DisposableComposite
                    {
                        awsaReadingAccessor,
                        referenceGainReadingAccessor,
                        awscReadingAccessor
                    };
                    return new AwsdReadingAccessor(awsaReadingAccessor, referenceGainReadingAccessor, awscReadingAccessor, disposableComposite);

                default:
                    // Unlisted types still get an accessor, one whose value is always 0.
                    return new BasicNumericReadingAccessor(() => { return 0; });
            }
        }

        /// <summary>
        /// Affects only accessors created after the call, plus the velocity reading; the others
        /// keep the group they were given.
        /// </summary>
        internal void SetGroup(IInternalGroup group)
        {
            if (group == null)
            {
                throw new System.ArgumentNullException("group");
            }

            this._group = group;
        }

        private static ISizingReadingCalculator CreateSizingReadingCalculator(ReadingType readingType, IInternalGroup group)
        {
            // DAC and ERCS sizing readings use the SizingDAC unit; the plain and reference sizing
            // readings use SizingTcg.
            UnitType sizingUnitType =
                readingType == ReadingType.SizingDacAmplitudeC || readingType == ReadingType.SizingErcsAmplitudeC
                    ? UnitType.SizingDAC
                    : UnitType.SizingTcg;

            // The calculator class follows the group's sizing type, independently of the unit. For
            // example, SizingErcsAmplitudeC on a TCG group gives a TcgSizingReadingCalculator with
            // the SizingDAC unit.
            switch (group.Sizing.SizingType.Value)
            {
                case SizingType.Dac:
                    return new DacSizingReadingCalculator(sizingUnitType, group);

                case SizingType.Tcg:
                    return new TcgSizingReadingCalculator(sizingUnitType, group);

                case SizingType.Dgs:
                    return new DgsSizingReadingCalculator(sizingUnitType, group);

                default:
                    // Any other sizing type yields null, which CreateReadingAccessor passes on to
                    // SizingReadingAccessor as is.
                    return null;
            }
        }

        /// <summary>
        /// Builds uncorrected ultrasound measurement and reference accessors, wraps each in a TOFD
        /// accessor for the current group, and pairs them with an increment of 1 and two decimal
        /// digits.
        /// </summary>
        private Position.TofdDeltaCursorPositionPair GetTofdDelta()
        {
            var measureAccessor = this.GetUltrasoundPositionAccessor(Position.PositionType.Measurement, UltrasoundCorrectionType.Ultrasound);
            var referenceAccessor = this.GetUltrasoundPositionAccessor(Position.PositionType.Reference, UltrasoundCorrectionType.Ultrasound);

            var measureTofdAccessor = new TofdCursorPositionAccessor(measureAccessor, _group);
            var referenceTofdAccessor = new TofdCursorPositionAccessor(referenceAccessor, _group);

            return new Position.TofdDeltaCursorPositionPair(
                measureAccessor: measureTofdAccessor,
                referenceAccessor: referenceTofdAccessor,
                movingMode: this._oldCursorPositions.MovingMode,
                increments: new System.Collections.Generic.List<double> { 1 },
                defaultIncrement: 1,
                decimalDigits: 2,
                debugName: $"{AxisType.Amplitude}DeltaForReading");
        }

        /// <summary>
        /// Position accessor for a distance axis, always expressed in meters.
        /// </summary>
        private Position.IPositionAccessor GetDistancePositionAccessor(AxisType axisType, Position.PositionType positionType)
        {
            // Reset comes first because the builder is shared, so each accessor is described from
            // scratch and built before another starts.
            return this._positionAccessorBuilder
                .Reset()
                .FromCurrentGroup()
                .FromAxisType(axisType)
                .FromPositionType(positionType)
                .WithUnit(UnitType.Meter)
                .Build($"{axisType} {positionType} reading accessor");
        }

        /// <summary>
        /// Delta pair for a distance axis: measurement and reference accessors in meters, a single
        /// increment of 1, a default increment of 1 and two decimal digits.
        /// </summary>
        private Position.SimpleDeltaCursorPositionPair GetDistanceDeltaNumericProperty(AxisType axisType)
        {
            var measureAccessor = this.GetDistancePositionAccessor(axisType, Position.PositionType.Measurement);
            var referenceAccessor = this.GetDistancePositionAccessor(axisType, Position.PositionType.Reference);

            return new Position.SimpleDeltaCursorPositionPair(
                measureAccessor: measureAccessor,
                referenceAccessor: referenceAccessor,
                movingMode: this._oldCursorPositions.MovingMode,
                increments: new System.Collections.Generic.List<double> { 1 },
                defaultIncrement: 1,
                decimalDigits: 2,
                debugName: $"{axisType}DeltaForReading");
        }

        /// <summary>
        /// Ultrasound accessors are given a correction type rather than an explicit unit.
        /// </summary>
        private Position.IPositionAccessor GetUltrasoundPositionAccessor(Position.PositionType positionType, UltrasoundCorrectionType correctionType)
        {
            return this._positionAccessorBuilder
                .Reset()
                .FromCurrentGroup()
                .FromAxisType(AxisType.Ultrasound)
                .FromPositionType(positionType)
                .WithUltrasoundCorrectionType(correctionType)
                .Build($"Ultrasound {correctionType} {positionType} reading accessor");
        }

        /// <summary>
        /// Sets no unit, so the accessor uses whatever the builder holds after Reset; only the
        /// amplitude readings go through here.
        /// </summary>
        private Position.IPositionAccessor GetPositionAccessor(AxisType axisType, Position.PositionType positionType)
        {
            return this._positionAccessorBuilder
                .Reset()
                .FromCurrentGroup()
                .FromAxisType(axisType)
                .FromPositionType(positionType)
                .Build($"{axisType} {positionType} reading accessor");
        }

        /// <summary>
        /// Same pair settings as the distance delta, but built from accessors with no explicit
        /// unit; used only for the amplitude axis.
        /// </summary>
        private Position.SimpleDeltaCursorPositionPair GetDelta(AxisType axisType)
        {
            var measureAccessor = this.GetPositionAccessor(axisType, Position.PositionType.Measurement);
            var referenceAccessor = this.GetPositionAccessor(axisType, Position.PositionType.Reference);

            return new Position.SimpleDeltaCursorPositionPair(
                measureAccessor: measureAccessor,
                referenceAccessor: referenceAccessor,
                movingMode: this._oldCursorPositions.MovingMode,
                increments: new System.Collections.Generic.List<double> { 1 },
                defaultIncrement: 1,
                decimalDigits: 2,
                debugName: $"{axisType}DeltaForReading");
        }

        private Position.IPositionAccessor GetAmplitudeMeasure()
        {
            return this.GetPositionAccessor(AxisType.Amplitude, Position.PositionType.Measurement);
        }

        private Position.IPositionAccessor GetAmplitudeReference()
        {
            return this.GetPositionAccessor(AxisType.Amplitude, Position.PositionType.Reference);
        }

        private Position.SimpleDeltaCursorPositionPair GetAmplitudeDelta()
        {
            return this.GetDelta(AxisType.Amplitude);
        }

        private Position.IPositionAccessor GetUltrasoundMeasure(UltrasoundCorrectionType correctionType)
        {
            return this.GetUltrasoundPositionAccessor(Position.PositionType.Measurement, correctionType);
        }

        private Position.IPositionAccessor GetUltrasoundReference(UltrasoundCorrectionType correctionType)
        {
            return this.GetUltrasoundPositionAccessor(Position.PositionType.Reference, correctionType);
        }

        private Position.SimpleDeltaCursorPositionPair GetUltrasoundDelta()
        {
            // The ultrasound delta always compares uncorrected positions, regardless of the
            // group's correction type.
            var measureAccessor = this.GetUltrasoundPositionAccessor(Position.PositionType.Measurement, UltrasoundCorrectionType.Ultrasound);
            var referenceAccessor = this.GetUltrasoundPositionAccessor(Position.PositionType.Reference, UltrasoundCorrectionType.Ultrasound);

            return new Position.SimpleDeltaCursorPositionPair(
                measureAccessor: measureAccessor,
                referenceAccessor: referenceAccessor,
                movingMode: this._oldCursorPositions.MovingMode,
                increments: new System.Collections.Generic.List<double> { 1 },
                defaultIncrement: 1,
                decimalDigits: 2,
                debugName: "UltrasoundDeltaForReading");
        }

        private Position.IPositionAccessor GetScanMeasure()
        {
            return this.GetDistancePositionAccessor(AxisType.Scan, Position.PositionType.Measurement);
        }

        private Position.IPositionAccessor GetScanReference()
        {
            return this.GetDistancePositionAccessor(AxisType.Scan, Position.PositionType.Reference);
        }

        private Position.SimpleDeltaCursorPositionPair GetScanDelta()
        {
            return this.GetDistanceDeltaNumericProperty(AxisType.Scan);
        }

        /// <summary>
        /// ZeroDegreeLinearFocusing groups use their own index axis, and every other formation type
        /// uses Index. The setting is read on each call, so cursors built after a formation change
        /// pick up the new axis.
        /// </summary>
        private AxisType GetIndexAxisForGroup()
        {
            if (this._group.FormationSettings.Type.Value == FormationType.ZeroDegreeLinearFocusing)
            {
                return AxisType.Index3ZeroDegreeLinear;
            }

            return AxisType.Index;
        }

        private Position.IPositionAccessor GetIndexMeasure()
        {
            AxisType axisType = this.GetIndexAxisForGroup();
            return this.GetDistancePositionAccessor(axisType, Position.PositionType.Measurement);
        }

        private Position.IPositionAccessor GetIndexReference()
        {
            AxisType axisType = this.GetIndexAxisForGroup();
            return this.GetDistancePositionAccessor(axisType, Position.PositionType.Reference);
        }

        private Position.SimpleDeltaCursorPositionPair GetIndexDelta()
        {
            AxisType axisType = this.GetIndexAxisForGroup();
            return this.GetDistanceDeltaNumericProperty(axisType);
        }

        private Position.IPositionAccessor GetDepthMeasure()
        {
            return this.GetDistancePositionAccessor(AxisType.Depth, Position.PositionType.Measurement);
        }

        private Position.IPositionAccessor GetDepthReference()
        {
            return this.GetDistancePositionAccessor(AxisType.Depth, Position.PositionType.Reference);
        }

        private Position.SimpleDeltaCursorPositionPair GetDepthDelta()
        {
            return this.GetDistanceDeltaNumericProperty(AxisType.Depth);
        }

        /// <summary>
        /// Returns the observable itself; the Velocity reading reads its Value each time it is
        /// asked.
        /// </summary>
        private IObservableValue<double> GetGroupTotalVelocity()
        {
            return this._group.BusinessPhasedArrayConventionalGroup.Velocity.TotalVelocity;
        }
    }
}
