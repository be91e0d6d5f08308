namespace Minoza.Model.Reading
{
    /// <summary>
    /// The readings the model computes and shows (amplitudes, positions, thicknesses, sizings, cursors...).
    /// </summary>
    public enum ReadingType
    {
        /// <summary>
        /// No reading.
        /// </summary>
        None,

        /// <summary>
        /// Air Velocity.
        /// </summary>
        AirVelocity,

        /// <summary>
        /// Alarm Gate Amplitude.
        /// </summary>
        AlarmGateAmplitude,

        /// <summary>
        /// Alarm Gate Position Milli.
        /// </summary>
        AlarmGatePositionMilli,

        /// <summary>
        /// Amp Debonding 90 Degree.
        /// </summary>
        AmpDebonding_90Degree,

        /// <summary>
        /// Amplitude0.
        /// </summary>
        Amplitude0,

        /// <summary>
        /// Amplitude1.
        /// </summary>
        Amplitude1,

        /// <summary>
        /// Amplitude2.
        /// </summary>
        Amplitude2,

        /// <summary>
        /// Amplitude3.
        /// </summary>
        Amplitude3,

        /// <summary>
        /// Amplitude A.
        /// </summary>
        AmplitudeA,

        /// <summary>
        /// Amplitude B.
        /// </summary>
        AmplitudeB,

        /// <summary>
        /// Amplitude Error.
        /// </summary>
        AmplitudeError,

        /// <summary>
        /// Amplitude Fidelity.
        /// </summary>
        AmplitudeFidelity,

        /// <summary>
        /// Amplitude Level.
        /// </summary>
        AmplitudeLevel,

        /// <summary>
        /// Amplitude Measurement Reference Delta.
        /// </summary>
        AmplitudeMeasurementReferenceDelta,

        /// <summary>
        /// Amplitude Reference Ultrasound.
        /// </summary>
        AmplitudeReferenceUltrasound,

        /// <summary>
        /// A Scan Coordinate.
        /// </summary>
        AScanCoordinate,

        /// <summary>
        /// A Scan Selection.
        /// </summary>
        AScanSelection,

        /// <summary>
        /// Average Thickness.
        /// </summary>
        Average_Thickness,

        /// <summary>
        /// Aws.
        /// </summary>
        Aws,

        /// <summary>
        /// Aws Amplitude Angle A.
        /// </summary>
        AwsAmplitudeAngleA,

        /// <summary>
        /// Aws Image C.
        /// </summary>
        AwsImageC,

        /// <summary>
        /// Aws Image D.
        /// </summary>
        AwsImageD,

        /// <summary>
        /// Aws Reference Gain.
        /// </summary>
        AwsReferenceGain,

        /// <summary>
        /// Axial Position.
        /// </summary>
        Axial_Position,

        /// <summary>
        /// Axial Uncert.
        /// </summary>
        Axial_Uncert,

        /// <summary>
        /// Battery Level.
        /// </summary>
        Battery_Level,

        /// <summary>
        /// Beam Delay.
        /// </summary>
        BeamDelay,

        /// <summary>
        /// Block Temperature.
        /// </summary>
        Block_Temperature,

        /// <summary>
        /// CI.
        /// </summary>
        CI,

        /// <summary>
        /// Circumferential Surface Size.
        /// </summary>
        CircumferentialSurfaceSize,

        /// <summary>
        /// Coating Thickness.
        /// </summary>
        Coating_Thickness,

        /// <summary>
        /// Color High Thickness.
        /// </summary>
        ColorHighThickness,

        /// <summary>
        /// Color Low Thickness.
        /// </summary>
        ColorLowThickness,

        /// <summary>
        /// Color Tm.
        /// </summary>
        ColorTm,

        /// <summary>
        /// Color Tp.
        /// </summary>
        ColorTp,

        /// <summary>
        /// Conductivity Status.
        /// </summary>
        Conductivity_Status,

        /// <summary>
        /// Conductivity Temperature Compensation value.
        /// </summary>
        Conductivity_Temperature_Compensation_value,

        /// <summary>
        /// Conductivity value.
        /// </summary>
        Conductivity_value,

        /// <summary>
        /// Const1 Velocity.
        /// </summary>
        Const1_Velocity,

        /// <summary>
        /// Const2 Velocity.
        /// </summary>
        Const2_Velocity,

        /// <summary>
        /// Corrosion.
        /// </summary>
        Corrosion,

        /// <summary>
        /// Corrosion Pit.
        /// </summary>
        CorrosionPit,

        /// <summary>
        /// Corrosion Rate.
        /// </summary>
        CorrosionRate,

        /// <summary>
        /// Couplant Status.
        /// </summary>
        Couplant_Status,

        /// <summary>
        /// Cross Correlation.
        /// </summary>
        CrossCorrelation,

        /// <summary>
        /// C Scan Amplitude Max.
        /// </summary>
        CScanAmplitudeMax,

        /// <summary>
        /// C Scan Amplitude Max To Reference Percent.
        /// </summary>
        CScanAmplitudeMaxToReferencePercent,

        /// <summary>
        /// C Scan Amplitude Three Points Or Flank To Reference Percent.
        /// </summary>
        CScanAmplitudeThreePointsOrFlankToReferencePercent,

        /// <summary>
        /// Cursor A Mag.
        /// </summary>
        CursorAMag,

        /// <summary>
        /// Cursor Area.
        /// </summary>
        CursorArea,

        /// <summary>
        /// Cursor B Mag.
        /// </summary>
        CursorBMag,

        /// <summary>
        /// Cursor C Focus.
        /// </summary>
        CursorCFocus,

        /// <summary>
        /// Cursor D Focus.
        /// </summary>
        CursorDFocus,

        /// <summary>
        /// Cursor In Degree.
        /// </summary>
        CursorInDegree,

        /// <summary>
        /// Cursor Index Axis.
        /// </summary>
        CursorIndexAxis,

        /// <summary>
        /// Cursor Index Length.
        /// </summary>
        CursorIndexLength,

        /// <summary>
        /// Cursor Index Offset.
        /// </summary>
        CursorIndexOffset,

        /// <summary>
        /// Cursor Index Spacing.
        /// </summary>
        CursorIndexSpacing,

        /// <summary>
        /// Cursor In Sound.
        /// </summary>
        CursorInSound,

        /// <summary>
        /// Cursor In Specimen.
        /// </summary>
        CursorInSpecimen,

        /// <summary>
        /// Cursor Scan Axis.
        /// </summary>
        CursorScanAxis,

        /// <summary>
        /// Cursor Scan Length.
        /// </summary>
        CursorScanLength,

        /// <summary>
        /// Cursor Scan Offset.
        /// </summary>
        CursorScanOffset,

        /// <summary>
        /// Cursor Scan Spacing.
        /// </summary>
        CursorScanSpacing,

        /// <summary>
        /// Cursor Skew.
        /// </summary>
        CursorSkew,

        /// <summary>
        /// Custom Reading.
        /// </summary>
        CustomReading,

        /// <summary>
        /// Defect Surface At Depth Between Cursors.
        /// </summary>
        DefectSurfaceAtDepthBetweenCursors,

        /// <summary>
        /// Defect Volumetric.
        /// </summary>
        DefectVolumetric,

        /// <summary>
        /// Defect Volumetric Cscan Length.
        /// </summary>
        DefectVolumetricCscanLength,

        /// <summary>
        /// Delay Line Gates Maximum Amplitude.
        /// </summary>
        DelayLineGatesMaximumAmplitude,

        /// <summary>
        /// Depth Measurement.
        /// </summary>
        DepthMeasurement,

        /// <summary>
        /// Depth Measurement Reference Delta.
        /// </summary>
        DepthMeasurementReferenceDelta,

        /// <summary>
        /// Depth Reference.
        /// </summary>
        DepthReference,

        /// <summary>
        /// DGS Defect.
        /// </summary>
        DGS_Defect,

        /// <summary>
        /// DGS Material.
        /// </summary>
        DGS_Material,

        /// <summary>
        /// DGS Probe.
        /// </summary>
        DGS_Probe,

        /// <summary>
        /// DGS Reflector.
        /// </summary>
        DGS_Reflector,

        /// <summary>
        /// DGS TCG.
        /// </summary>
        DGS_TCG,

        /// <summary>
        /// Dr Back Wall Amp.
        /// </summary>
        DrBackWallAmp,

        /// <summary>
        /// Dr Peak Amp.
        /// </summary>
        DrPeakAmp,

        /// <summary>
        /// Dr Peak Position.
        /// </summary>
        DrPeakPosition,

        /// <summary>
        /// E SP 1.
        /// </summary>
        E_SP_1,

        /// <summary>
        /// E SP 2.
        /// </summary>
        E_SP_2,

        /// <summary>
        /// E SP 3.
        /// </summary>
        E_SP_3,

        /// <summary>
        /// E SP 4.
        /// </summary>
        E_SP_4,

        /// <summary>
        /// E SP 5.
        /// </summary>
        E_SP_5,

        /// <summary>
        /// Echo Count.
        /// </summary>
        Echo_Count,

        /// <summary>
        /// Echo To Echo.
        /// </summary>
        Echo_To_Echo,

        /// <summary>
        /// Echo To Echo 2.
        /// </summary>
        Echo_To_Echo_2,

        /// <summary>
        /// Echo To Echo Thickness.
        /// </summary>
        Echo_To_Echo_Thickness,

        /// <summary>
        /// Echo To Echo Thickness1.
        /// </summary>
        Echo_To_Echo_Thickness1,

        /// <summary>
        /// Echo To Echo Thickness2.
        /// </summary>
        Echo_To_Echo_Thickness2,

        /// <summary>
        /// Echo To Echo Transition.
        /// </summary>
        Echo_To_Echo_Transition,

        /// <summary>
        /// Encoder Z Mean.
        /// </summary>
        EncoderZMean,

        /// <summary>
        /// Envelope.
        /// </summary>
        Envelope,

        /// <summary>
        /// Er Absolute.
        /// </summary>
        ErAbsolute,

        /// <summary>
        /// Ers Reading C.
        /// </summary>
        ErsReadingC,

        /// <summary>
        /// Filler1.
        /// </summary>
        Filler1,

        /// <summary>
        /// Fl1 Vp.
        /// </summary>
        Fl1Vp,

        /// <summary>
        /// Flaw1 Bind H Hp.
        /// </summary>
        Flaw1BindHHp,

        /// <summary>
        /// Flaw1 Bind HM.
        /// </summary>
        Flaw1BindHM,

        /// <summary>
        /// Flaw1 Bind HP.
        /// </summary>
        Flaw1BindHP,

        /// <summary>
        /// Flaw1 Bind VM.
        /// </summary>
        Flaw1BindVM,

        /// <summary>
        /// Flaw1 Bind VP.
        /// </summary>
        Flaw1BindVP,

        /// <summary>
        /// Flaw1 Cind Hm.
        /// </summary>
        Flaw1CindHm,

        /// <summary>
        /// Flaw1 Cind Hp.
        /// </summary>
        Flaw1CindHp,

        /// <summary>
        /// Flaw1 Cind Vm.
        /// </summary>
        Flaw1CindVm,

        /// <summary>
        /// Flaw1 Cind Vp.
        /// </summary>
        Flaw1CindVp,

        /// <summary>
        /// Flaw1 C Sind Vm.
        /// </summary>
        Flaw1CSindVm,

        /// <summary>
        /// Flaw1 Dimension ER1.
        /// </summary>
        Flaw1DimensionER1,

        /// <summary>
        /// Flaw1 Dimension ER2.
        /// </summary>
        Flaw1DimensionER2,

        /// <summary>
        /// Flaw1 Dimension ER3.
        /// </summary>
        Flaw1DimensionER3,

        /// <summary>
        /// Flaw1 Dimension ER4.
        /// </summary>
        Flaw1DimensionER4,

        /// <summary>
        /// Flaw1 Dind Vm.
        /// </summary>
        Flaw1DindVm,

        /// <summary>
        /// Flaw1 Dind Vp.
        /// </summary>
        Flaw1DindVp,

        /// <summary>
        /// Flaw1 Eind Hp.
        /// </summary>
        Flaw1EindHp,

        /// <summary>
        /// Flaw1 Eind Vm.
        /// </summary>
        Flaw1EindVm,

        /// <summary>
        /// Flaw1 Eind Vp.
        /// </summary>
        Flaw1EindVp,

        /// <summary>
        /// Flaw1 Gap H.
        /// </summary>
        Flaw1GapH,

        /// <summary>
        /// Flaw1 Gap V.
        /// </summary>
        Flaw1GapV,

        /// <summary>
        /// Flaw1 Length H.
        /// </summary>
        Flaw1LengthH,

        /// <summary>
        /// Flaw1 Length L.
        /// </summary>
        Flaw1LengthL,

        /// <summary>
        /// Flaw1 Length LM.
        /// </summary>
        Flaw1LengthLM,

        /// <summary>
        /// Flaw1 Length Lp.
        /// </summary>
        Flaw1LengthLp,

        /// <summary>
        /// Flaw1 Length M.
        /// </summary>
        Flaw1LengthM,

        /// <summary>
        /// Flaw1 Length V.
        /// </summary>
        Flaw1LengthV,

        /// <summary>
        /// Flaw1 Pext Hm.
        /// </summary>
        Flaw1PextHm,

        /// <summary>
        /// Flaw1 Pext Hp.
        /// </summary>
        Flaw1PextHp,

        /// <summary>
        /// Flaw1 Pext Vm.
        /// </summary>
        Flaw1PextVm,

        /// <summary>
        /// Flaw1 Pext Vp.
        /// </summary>
        Flaw1PextVp,

        /// <summary>
        /// Flaw1 Pint Hm.
        /// </summary>
        Flaw1PintHm,

        /// <summary>
        /// Flaw1 Pint Hp.
        /// </summary>
        Flaw1PintHp,

        /// <summary>
        /// Flaw1 Pint Vm.
        /// </summary>
        Flaw1PintVm,

        /// <summary>
        /// Flaw1 Pint Vp.
        /// </summary>
        Flaw1PintVp,

        /// <summary>
        /// Fl K Special.
        /// </summary>
        FlKSpecial,

        /// <summary>
        /// Frequency Value.
        /// </summary>
        Frequency_Value,

        /// <summary>
        /// Fusion Gate.
        /// </summary>
        FusionGate,

        /// <summary>
        /// G1 Height.
        /// </summary>
        G1Height,

        /// <summary>
        /// G1 Peak.
        /// </summary>
        G1Peak,

        /// <summary>
        /// G1 Sound Path.
        /// </summary>
        G1SoundPath,

        /// <summary>
        /// G1 Time.
        /// </summary>
        G1Time,

        /// <summary>
        /// G1 Width.
        /// </summary>
        G1Width,

        /// <summary>
        /// G2 Height.
        /// </summary>
        G2Height,

        /// <summary>
        /// G2 Peak.
        /// </summary>
        G2Peak,

        /// <summary>
        /// G2 Sound Path.
        /// </summary>
        G2SoundPath,

        /// <summary>
        /// G2 Time.
        /// </summary>
        G2Time,

        /// <summary>
        /// G2 Width.
        /// </summary>
        G2Width,

        /// <summary>
        /// Gain Value.
        /// </summary>
        Gain_Value,

        /// <summary>
        /// Gate.
        /// </summary>
        Gate,

        /// <summary>
        /// Gate0 Absolute Position.
        /// </summary>
        Gate0AbsolutePosition,

        /// <summary>
        /// Gate0 Thickness.
        /// </summary>
        Gate0Thickness,

        /// <summary>
        /// Gate10 Thickness.
        /// </summary>
        Gate10Thickness,

        /// <summary>
        /// Gate11 Thickness.
        /// </summary>
        Gate11Thickness,

        /// <summary>
        /// Gate12 Thickness.
        /// </summary>
        Gate12Thickness,

        /// <summary>
        /// Gate13 Thickness.
        /// </summary>
        Gate13Thickness,

        /// <summary>
        /// Gate14 Thickness.
        /// </summary>
        Gate14Thickness,

        /// <summary>
        /// Gate15 Thickness.
        /// </summary>
        Gate15Thickness,

        /// <summary>
        /// Gate16 Thickness.
        /// </summary>
        Gate16Thickness,

        /// <summary>
        /// Gate17 Thickness.
        /// </summary>
        Gate17Thickness,

        /// <summary>
        /// Gate18 Thickness.
        /// </summary>
        Gate18Thickness,

        /// <summary>
        /// Gate19 Thickness.
        /// </summary>
        Gate19Thickness,

        /// <summary>
        /// Gate1 A.
        /// </summary>
        Gate1A,

        /// <summary>
        /// Gate1 Absolute Position.
        /// </summary>
        Gate1AbsolutePosition,

        /// <summary>
        /// Gate1 I.
        /// </summary>
        Gate1I,

        /// <summary>
        /// Gate1 S.
        /// </summary>
        Gate1S,

        /// <summary>
        /// Gate1 Thickness.
        /// </summary>
        Gate1Thickness,

        /// <summary>
        /// Gate2 A.
        /// </summary>
        Gate2A,

        /// <summary>
        /// Gate2 Absolute Position.
        /// </summary>
        Gate2AbsolutePosition,

        /// <summary>
        /// Gate2 Flaw Amplitude.
        /// </summary>
        Gate2FlawAmplitude,

        /// <summary>
        /// Gate2 Flaw Position X.
        /// </summary>
        Gate2FlawPositionX,

        /// <summary>
        /// Gate2 Flaw Position Y.
        /// </summary>
        Gate2FlawPositionY,

        /// <summary>
        /// Gate2 Flaw Position Z.
        /// </summary>
        Gate2FlawPositionZ,

        /// <summary>
        /// Gate2 I.
        /// </summary>
        Gate2I,

        /// <summary>
        /// Gate2 S.
        /// </summary>
        Gate2S,

        /// <summary>
        /// Gate2 Thickness.
        /// </summary>
        Gate2Thickness,

        /// <summary>
        /// Gate3 A.
        /// </summary>
        Gate3A,

        /// <summary>
        /// Gate3 Absolute Position.
        /// </summary>
        Gate3AbsolutePosition,

        /// <summary>
        /// Gate3 Flaw Amplitude.
        /// </summary>
        Gate3FlawAmplitude,

        /// <summary>
        /// Gate3 I.
        /// </summary>
        Gate3I,

        /// <summary>
        /// Gate3 Thickness.
        /// </summary>
        Gate3Thickness,

        /// <summary>
        /// Gate4 Flaw Amplitude.
        /// </summary>
        Gate4FlawAmplitude,

        /// <summary>
        /// Gate4 Thickness.
        /// </summary>
        Gate4Thickness,

        /// <summary>
        /// Gate5 Absolute Position.
        /// </summary>
        Gate5AbsolutePosition,

        /// <summary>
        /// Gate5 Thickness.
        /// </summary>
        Gate5Thickness,

        /// <summary>
        /// Gate6 Absolute Position.
        /// </summary>
        Gate6AbsolutePosition,

        /// <summary>
        /// Gate6 Thickness.
        /// </summary>
        Gate6Thickness,

        /// <summary>
        /// Gate7 Thickness.
        /// </summary>
        Gate7Thickness,

        /// <summary>
        /// Gate8 Thickness.
        /// </summary>
        Gate8Thickness,

        /// <summary>
        /// Gate9 Thickness.
        /// </summary>
        Gate9Thickness,

        /// <summary>
        /// Gate A Peak Amplitude.
        /// </summary>
        GateA_PeakAmplitude,

        /// <summary>
        /// Gate Amplitude.
        /// </summary>
        GateAmplitude,

        /// <summary>
        /// Gate Amplitude2 A.
        /// </summary>
        GateAmplitude2A,

        /// <summary>
        /// Gate Amplitude In Gate Zone D5088.
        /// </summary>
        GateAmplitudeInGateZoneD5088,

        /// <summary>
        /// Gate Amplitude In Zone6 In.
        /// </summary>
        GateAmplitudeInZone6In,

        /// <summary>
        /// Gate A Thickness.
        /// </summary>
        GateAThickness,

        /// <summary>
        /// Gate Back Surface Position.
        /// </summary>
        GateBackSurfacePosition,

        /// <summary>
        /// Gate B Thickness.
        /// </summary>
        GateBThickness,

        /// <summary>
        /// Gate Defect Receiver Position Milli.
        /// </summary>
        GateDefectReceiverPositionMilli,

        /// <summary>
        /// Gate First Echo.
        /// </summary>
        GateFirstEcho,

        /// <summary>
        /// Gate Front Surface Position.
        /// </summary>
        GateFrontSurfacePosition,

        /// <summary>
        /// Gate Gate RF Amplitude Acquisition Frame.
        /// </summary>
        GateGateRFAmplitudeAcquisitionFrame,

        /// <summary>
        /// Gate Interface Position.
        /// </summary>
        GateInterfacePosition,

        /// <summary>
        /// Gate Maximum Amplitude.
        /// </summary>
        GateMaximumAmplitude,

        /// <summary>
        /// Gate Peak Position Min.
        /// </summary>
        GatePeakPositionMin,

        /// <summary>
        /// Gate Peak Transmitter Receiver Position Max.
        /// </summary>
        GatePeakTransmitterReceiverPositionMax,

        /// <summary>
        /// Gate Peak Transmitter Receiver Position Min.
        /// </summary>
        GatePeakTransmitterReceiverPositionMin,

        /// <summary>
        /// Gate Position Milli.
        /// </summary>
        GatePositionMilli,

        /// <summary>
        /// Gate Position Sample.
        /// </summary>
        GatePositionSample,

        /// <summary>
        /// Gate Position Sample Milli.
        /// </summary>
        GatePositionSampleMilli,

        /// <summary>
        /// Gate Saturation.
        /// </summary>
        GateSaturation,

        /// <summary>
        /// Gate Second Echo.
        /// </summary>
        GateSecondEcho,

        /// <summary>
        /// Gate Third Echo.
        /// </summary>
        GateThirdEcho,

        /// <summary>
        /// Gate Transmitter Receiver Position Milli.
        /// </summary>
        GateTransmitterReceiverPositionMilli,

        /// <summary>
        /// Gate Water Distance.
        /// </summary>
        GateWaterDistance,

        /// <summary>
        /// Gate Water Position.
        /// </summary>
        GateWaterPosition,

        /// <summary>
        /// Gatherer Gate Position Milli.
        /// </summary>
        GathererGatePositionMilli,

        /// <summary>
        /// Gatherer Gate Position Reference Clock In Ns.
        /// </summary>
        GathererGatePositionReferenceClockInNs,

        /// <summary>
        /// Gatherer Probe Gate Position Milli.
        /// </summary>
        GathererProbeGatePositionMilli,

        /// <summary>
        /// G Line1 Amplitude.
        /// </summary>
        GLine1Amplitude,

        /// <summary>
        /// G Line1 B Event.
        /// </summary>
        GLine1BEvent,

        /// <summary>
        /// G Line1 Propagation.
        /// </summary>
        GLine1Propagation,

        /// <summary>
        /// G Line1 Thickness.
        /// </summary>
        GLine1Thickness,

        /// <summary>
        /// G Line1 Velocity.
        /// </summary>
        GLine1Velocity,

        /// <summary>
        /// G Line2 Amplitude.
        /// </summary>
        GLine2Amplitude,

        /// <summary>
        /// G Line2 B Event.
        /// </summary>
        GLine2BEvent,

        /// <summary>
        /// G Line2 Propagation.
        /// </summary>
        GLine2Propagation,

        /// <summary>
        /// G Line2 Thickness.
        /// </summary>
        GLine2Thickness,

        /// <summary>
        /// Grain Noise27 Db.
        /// </summary>
        GrainNoise27Db,

        /// <summary>
        /// Grain Noise54 Db.
        /// </summary>
        GrainNoise54Db,

        /// <summary>
        /// Hardness HB.
        /// </summary>
        HardnessHB,

        /// <summary>
        /// Hbp Tof1.
        /// </summary>
        HbpTof1,

        /// <summary>
        /// Hbp Tof2.
        /// </summary>
        HbpTof2,

        /// <summary>
        /// Hbp Tof3.
        /// </summary>
        HbpTof3,

        /// <summary>
        /// Hbp Tof Adjusted1.
        /// </summary>
        HbpTofAdjusted1,

        /// <summary>
        /// Hbp Tof Adjusted2.
        /// </summary>
        HbpTofAdjusted2,

        /// <summary>
        /// HF Temperature.
        /// </summary>
        HF_Temperature,

        /// <summary>
        /// Hpb Acceptable.
        /// </summary>
        HpbAcceptable,

        /// <summary>
        /// Hpb Acceptable Flaws1.
        /// </summary>
        HpbAcceptableFlaws1,

        /// <summary>
        /// Hpb Left Side Main Lobe Bottom.
        /// </summary>
        HpbLeftSideMainLobeBottom,

        /// <summary>
        /// Hpb Left Side Main Lobe Center Area.
        /// </summary>
        HpbLeftSideMainLobeCenterArea,

        /// <summary>
        /// Hpb Left Side Main Lobe Peak Area.
        /// </summary>
        HpbLeftSideMainLobePeakArea,

        /// <summary>
        /// Hpb Left Side Main Lobe Top.
        /// </summary>
        HpbLeftSideMainLobeTop,

        /// <summary>
        /// Hpb Left Side Tof.
        /// </summary>
        HpbLeftSideTof,

        /// <summary>
        /// Hpb Right Side Estimation.
        /// </summary>
        HpbRightSideEstimation,

        /// <summary>
        /// Hpb Right Side Main Lobe.
        /// </summary>
        HpbRightSideMainLobe,

        /// <summary>
        /// Hpb Right Side Main Lobe Opposite.
        /// </summary>
        HpbRightSideMainLobeOpposite,

        /// <summary>
        /// Hpb Tof Adjusted1.
        /// </summary>
        HpbTofAdjusted1,

        /// <summary>
        /// Hpb Tof Adjusted3.
        /// </summary>
        HpbTofAdjusted3,

        /// <summary>
        /// Hybrid Tof.
        /// </summary>
        HybridTof,

        /// <summary>
        /// Hybrid Tof Amp Depth1 Amp 90 Degree.
        /// </summary>
        HybridTofAmpDepth1Amp_90Degree,

        /// <summary>
        /// Hybrid Tof Amp Depth1 Opposite.
        /// </summary>
        HybridTofAmpDepth1Opposite,

        /// <summary>
        /// Hybrid Tof Amp Depth1 Opposite 90 Degree.
        /// </summary>
        HybridTofAmpDepth1Opposite_90Degree,

        /// <summary>
        /// Hybrid Tof Amp Depth1 Phase.
        /// </summary>
        HybridTofAmpDepth1Phase,

        /// <summary>
        /// Hybrid Tof Amp Depth1 Phase 90 Degree.
        /// </summary>
        HybridTofAmpDepth1Phase_90Degree,

        /// <summary>
        /// Hybrid Tof Amp Depth2.
        /// </summary>
        HybridTofAmpDepth2,

        /// <summary>
        /// Hybrid Tof Amp Depth2 Amp 90 Degree.
        /// </summary>
        HybridTofAmpDepth2Amp_90Degree,

        /// <summary>
        /// Hybrid Tof Amp Depth2 Opposite.
        /// </summary>
        HybridTofAmpDepth2Opposite,

        /// <summary>
        /// Hybrid Tof Amp Depth2 Opposite 90 Degree.
        /// </summary>
        HybridTofAmpDepth2Opposite_90Degree,

        /// <summary>
        /// Hybrid Tof Amp Depth2 Phase.
        /// </summary>
        HybridTofAmpDepth2Phase,

        /// <summary>
        /// Hybrid Tof Amp Depth3.
        /// </summary>
        HybridTofAmpDepth3,

        /// <summary>
        /// Hybrid Tof Amp Depth3 Amp 90 Degree.
        /// </summary>
        HybridTofAmpDepth3Amp_90Degree,

        /// <summary>
        /// Hybrid Tof Amp Depth3 Phase.
        /// </summary>
        HybridTofAmpDepth3Phase,

        /// <summary>
        /// Hybrid Tof Amp Depth3 Phase 90 Degree.
        /// </summary>
        HybridTofAmpDepth3Phase_90Degree,

        /// <summary>
        /// Hybrid Tof Amp Depth Opposite Phase1.
        /// </summary>
        HybridTofAmpDepthOppositePhase1,

        /// <summary>
        /// Hybrid Tof Amp Depth Opposite Phase2.
        /// </summary>
        HybridTofAmpDepthOppositePhase2,

        /// <summary>
        /// Hybrid Tof Amp Depth Opposite Phase3.
        /// </summary>
        HybridTofAmpDepthOppositePhase3,

        /// <summary>
        /// IE Method CAF.
        /// </summary>
        IEMethodCAF,

        /// <summary>
        /// IE Method EDI.
        /// </summary>
        IEMethodEDI,

        /// <summary>
        /// IE Method To F.
        /// </summary>
        IEMethodToF,

        /// <summary>
        /// IE Method V.
        /// </summary>
        IEMethodV,

        /// <summary>
        /// Index Measurement.
        /// </summary>
        IndexMeasurement,

        /// <summary>
        /// Index Measurement Reference Delta.
        /// </summary>
        IndexMeasurementReferenceDelta,

        /// <summary>
        /// Index Reference.
        /// </summary>
        IndexReference,

        /// <summary>
        /// Instrument Delay Line Minimum Thickness D4241.
        /// </summary>
        InstrumentDelayLineMinimumThicknessD4241,

        /// <summary>
        /// Instrument Delay Line Thickness D4123.
        /// </summary>
        InstrumentDelayLineThicknessD4123,

        /// <summary>
        /// Instrument Minimum Thickness.
        /// </summary>
        InstrumentMinimumThickness,

        /// <summary>
        /// Instrument Minimum Thickness In Gate A Zone Sweep During Inspection.
        /// </summary>
        InstrumentMinimumThicknessInGateAZoneSweepDuringInspection,

        /// <summary>
        /// Instrument Minimum Thickness In Gate Zone6 In.
        /// </summary>
        InstrumentMinimumThicknessInGateZone6In,

        /// <summary>
        /// Instrument Minimum Thickness In Gate Zone D5088.
        /// </summary>
        InstrumentMinimumThicknessInGateZoneD5088,

        /// <summary>
        /// Instrument Transmitter Receiver Minimum Thickness.
        /// </summary>
        InstrumentTransmitterReceiverMinimumThickness,

        /// <summary>
        /// Instrument Transmitter Receiver Thickness.
        /// </summary>
        InstrumentTransmitterReceiverThickness,

        /// <summary>
        /// Intermediate Echo Amplitude 1.
        /// </summary>
        Intermediate_Echo_Amplitude_1,

        /// <summary>
        /// Intermediate Echo Amplitude 2.
        /// </summary>
        Intermediate_Echo_Amplitude_2,

        /// <summary>
        /// Intermediate Echo Drop In 1.
        /// </summary>
        Intermediate_Echo_DropIn_1,

        /// <summary>
        /// Intermediate Echo Drop In 2.
        /// </summary>
        Intermediate_Echo_DropIn_2,

        /// <summary>
        /// Interpolated Tof1a.
        /// </summary>
        InterpolatedTof1a,

        /// <summary>
        /// Interpolated Tof1b.
        /// </summary>
        InterpolatedTof1b,

        /// <summary>
        /// Interpolated Tof2.
        /// </summary>
        InterpolatedTof2,

        /// <summary>
        /// Interpolated Tof2a.
        /// </summary>
        InterpolatedTof2a,

        /// <summary>
        /// Interpolated Tof2b.
        /// </summary>
        InterpolatedTof2b,

        /// <summary>
        /// Interpolated Tof3a.
        /// </summary>
        InterpolatedTof3a,

        /// <summary>
        /// Interpolated Tof3b.
        /// </summary>
        InterpolatedTof3b,

        /// <summary>
        /// Last Back Walls.
        /// </summary>
        LastBackWalls,

        /// <summary>
        /// Lateral Uncert.
        /// </summary>
        Lateral_Uncert,

        /// <summary>
        /// LEGACY EVENT Data Invalid.
        /// </summary>
        LEGACY_EVENT_Data_Invalid,

        /// <summary>
        /// LEGACY EVENT Echo To Echo.
        /// </summary>
        LEGACY_EVENT_Echo_To_Echo,

        /// <summary>
        /// LEGACY EVENT Echo To Echo 2.
        /// </summary>
        LEGACY_EVENT_Echo_To_Echo_2,

        /// <summary>
        /// LEGACY EVENT Threshold.
        /// </summary>
        LEGACY_EVENT_Threshold,

        /// <summary>
        /// LEGACY EVENT Threshold transition.
        /// </summary>
        LEGACY_EVENT_Threshold_transition,

        /// <summary>
        /// Leg Number C.
        /// </summary>
        LegNumberC,

        /// <summary>
        /// Leg Number Y.
        /// </summary>
        LegNumberY,

        /// <summary>
        /// Lift off gauge percentage.
        /// </summary>
        Lift_off_gauge_percentage,

        /// <summary>
        /// Liftoff Status.
        /// </summary>
        Liftoff_Status,

        /// <summary>
        /// Liftoff Value.
        /// </summary>
        Liftoff_Value,

        /// <summary>
        /// Liftoff value in fraction.
        /// </summary>
        Liftoff_value_in_fraction,

        /// <summary>
        /// Material Attenuation1.
        /// </summary>
        MaterialAttenuation1,

        /// <summary>
        /// Material Attenuation2.
        /// </summary>
        MaterialAttenuation2,

        /// <summary>
        /// Material Attenuation3.
        /// </summary>
        MaterialAttenuation3,

        /// <summary>
        /// Material Loss C.
        /// </summary>
        MaterialLossC,

        /// <summary>
        /// Material Temperature.
        /// </summary>
        MaterialTemperature,

        /// <summary>
        /// Max Thickness.
        /// </summary>
        Max_Thickness,

        /// <summary>
        /// Max Amp Acceptable.
        /// </summary>
        MaxAmpAcceptable,

        /// <summary>
        /// Max Amp Acceptable2.
        /// </summary>
        MaxAmpAcceptable2,

        /// <summary>
        /// Measurement Amplitude.
        /// </summary>
        MeasurementAmplitude,

        /// <summary>
        /// Measurement Bold Amplitude C.
        /// </summary>
        MeasurementBoldAmplitudeC,

        /// <summary>
        /// Min Abs Thickness In Zone.
        /// </summary>
        MinAbsThicknessInZone,

        /// <summary>
        /// Min Interpolated Thickness In Zone.
        /// </summary>
        MinInterpolatedThicknessInZone,

        /// <summary>
        /// Min Max Thickness.
        /// </summary>
        MinMaxThickness,

        /// <summary>
        /// Min Max Wall Thickness.
        /// </summary>
        MinMaxWallThickness,

        /// <summary>
        /// Min Peak Thickness In Zone.
        /// </summary>
        MinPeakThicknessInZone,

        /// <summary>
        /// Min Thickness.
        /// </summary>
        MinThickness,

        /// <summary>
        /// Same as <see cref="MinThickness"/>.
        /// </summary>
        Min_Thickness = MinThickness,

        /// <summary>
        /// Multi Echo Thickness.
        /// </summary>
        MultiEchoThickness,

        /// <summary>
        /// Nd Bind H Hm.
        /// </summary>
        NdBindHHm,

        /// <summary>
        /// Nd Bind HP.
        /// </summary>
        NdBindHP,

        /// <summary>
        /// Nd Bind VM.
        /// </summary>
        NdBindVM,

        /// <summary>
        /// Nd Bind VP.
        /// </summary>
        NdBindVP,

        /// <summary>
        /// Nd Circ Bind HM.
        /// </summary>
        NdCircBindHM,

        /// <summary>
        /// Nm Amp1 Amp 90 Degree.
        /// </summary>
        NmAmp1Amp_90Degree,

        /// <summary>
        /// Nm Amp1 Phase.
        /// </summary>
        NmAmp1Phase,

        /// <summary>
        /// Nm Amp1 Phase 90 Degree.
        /// </summary>
        NmAmp1Phase_90Degree,

        /// <summary>
        /// Nm Amp2.
        /// </summary>
        NmAmp2,

        /// <summary>
        /// Nm Amp2 Amp 90 Degree.
        /// </summary>
        NmAmp2Amp_90Degree,

        /// <summary>
        /// Nm Amp2 Phase 90 Degree.
        /// </summary>
        NmAmp2Phase_90Degree,

        /// <summary>
        /// Nm Amp3.
        /// </summary>
        NmAmp3,

        /// <summary>
        /// Nm Amp3 Amp 90 Degree.
        /// </summary>
        NmAmp3Amp_90Degree,

        /// <summary>
        /// Nm Amp Opposite1.
        /// </summary>
        NmAmpOpposite1,

        /// <summary>
        /// Nm Amp Opposite1 90 Degree.
        /// </summary>
        NmAmpOpposite1_90Degree,

        /// <summary>
        /// Nm Amp Opposite2.
        /// </summary>
        NmAmpOpposite2,

        /// <summary>
        /// Nm Amp Opposite3.
        /// </summary>
        NmAmpOpposite3,

        /// <summary>
        /// Nm Amp Opposite Phase1.
        /// </summary>
        NmAmpOppositePhase1,

        /// <summary>
        /// Nm Amp Opposite Phase2.
        /// </summary>
        NmAmpOppositePhase2,

        /// <summary>
        /// Nm Amp Opposite Phase3.
        /// </summary>
        NmAmpOppositePhase3,

        /// <summary>
        /// Nm Tof1.
        /// </summary>
        NmTof1,

        /// <summary>
        /// Nm Tof1 90 Degree.
        /// </summary>
        NmTof1_90Degree,

        /// <summary>
        /// Nm Tof1 Phase 90 Degree.
        /// </summary>
        NmTof1Phase_90Degree,

        /// <summary>
        /// Nm Tof2.
        /// </summary>
        NmTof2,

        /// <summary>
        /// Nm Tof2 90 Degree.
        /// </summary>
        NmTof2_90Degree,

        /// <summary>
        /// Nm Tof2 Phase 90 Degree.
        /// </summary>
        NmTof2Phase_90Degree,

        /// <summary>
        /// Nm Tof3.
        /// </summary>
        NmTof3,

        /// <summary>
        /// Nm Tof3 90 Degree.
        /// </summary>
        NmTof3_90Degree,

        /// <summary>
        /// Noise Level.
        /// </summary>
        Noise_Level,

        /// <summary>
        /// Noise Level1.
        /// </summary>
        NoiseLevel1,

        /// <summary>
        /// Noise Level2.
        /// </summary>
        NoiseLevel2,

        /// <summary>
        /// Noise Level3.
        /// </summary>
        NoiseLevel3,

        /// <summary>
        /// Noise Level4.
        /// </summary>
        NoiseLevel4,

        /// <summary>
        /// Number Of Point Per Longitudinal Wave.
        /// </summary>
        NumberOfPointPerLongitudinalWave,

        /// <summary>
        /// Number Of Point Per Transverse Wave.
        /// </summary>
        NumberOfPointPerTransverseWave,

        /// <summary>
        /// Oblique Thickness.
        /// </summary>
        Oblique_Thickness,

        /// <summary>
        /// Oblique Thickness2.
        /// </summary>
        Oblique_Thickness2,

        /// <summary>
        /// Oly UT Thickness.
        /// </summary>
        OlyUTThickness,

        /// <summary>
        /// Output Frequency.
        /// </summary>
        Output_Frequency,

        /// <summary>
        /// Output Percentage.
        /// </summary>
        Output_Percentage,

        /// <summary>
        /// Oxide Thickness.
        /// </summary>
        Oxide_Thickness,

        /// <summary>
        /// Pattern Depth1.
        /// </summary>
        PatternDepth1,

        /// <summary>
        /// Pattern Depth2.
        /// </summary>
        PatternDepth2,

        /// <summary>
        /// Pattern Depth3.
        /// </summary>
        PatternDepth3,

        /// <summary>
        /// Pattern Length1.
        /// </summary>
        PatternLength1,

        /// <summary>
        /// Pattern Length2.
        /// </summary>
        PatternLength2,

        /// <summary>
        /// Pattern Length3.
        /// </summary>
        PatternLength3,

        /// <summary>
        /// Pattern Slope1.
        /// </summary>
        PatternSlope1,

        /// <summary>
        /// Pattern Slope2.
        /// </summary>
        PatternSlope2,

        /// <summary>
        /// Pattern Slope3.
        /// </summary>
        PatternSlope3,

        /// <summary>
        /// Pattern Width1.
        /// </summary>
        PatternWidth1,

        /// <summary>
        /// Pattern Width2.
        /// </summary>
        PatternWidth2,

        /// <summary>
        /// Pattern Width3.
        /// </summary>
        PatternWidth3,

        /// <summary>
        /// Peak Db Gate A.
        /// </summary>
        PeakDbGateA,

        /// <summary>
        /// Peak Db Gate B.
        /// </summary>
        PeakDbGateB,

        /// <summary>
        /// Percentage Reference Ultrasound.
        /// </summary>
        PercentageReferenceUltrasound,

        /// <summary>
        /// Phase Value.
        /// </summary>
        Phase_Value,

        /// <summary>
        /// Pit Thickness.
        /// </summary>
        PitThickness,

        /// <summary>
        /// Pl1.
        /// </summary>
        Pl1,

        /// <summary>
        /// Pl2.
        /// </summary>
        Pl2,

        /// <summary>
        /// Pl3.
        /// </summary>
        Pl3,

        /// <summary>
        /// Pl F1.
        /// </summary>
        PlF1,

        /// <summary>
        /// Pl F Comp.
        /// </summary>
        PlFComp,

        /// <summary>
        /// Pl K.
        /// </summary>
        PlK,

        /// <summary>
        /// Porosity Age.
        /// </summary>
        PorosityAge,

        /// <summary>
        /// Porosity Peak.
        /// </summary>
        PorosityPeak,

        /// <summary>
        /// Position C1.
        /// </summary>
        PositionC1,

        /// <summary>
        /// Position C2.
        /// </summary>
        PositionC2,

        /// <summary>
        /// Position C3.
        /// </summary>
        PositionC3,

        /// <summary>
        /// Position C4.
        /// </summary>
        PositionC4,

        /// <summary>
        /// Position X.
        /// </summary>
        PositionX,

        /// <summary>
        /// Position X1.
        /// </summary>
        PositionX1,

        /// <summary>
        /// Position X2.
        /// </summary>
        PositionX2,

        /// <summary>
        /// Position X3.
        /// </summary>
        PositionX3,

        /// <summary>
        /// Position X4.
        /// </summary>
        PositionX4,

        /// <summary>
        /// Position Y.
        /// </summary>
        PositionY,

        /// <summary>
        /// Position Y1.
        /// </summary>
        PositionY1,

        /// <summary>
        /// Position Y2.
        /// </summary>
        PositionY2,

        /// <summary>
        /// Position Y3.
        /// </summary>
        PositionY3,

        /// <summary>
        /// Position Y4.
        /// </summary>
        PositionY4,

        /// <summary>
        /// Probe Temperature.
        /// </summary>
        Probe_Temperature,

        /// <summary>
        /// Probe Gate First Echo.
        /// </summary>
        ProbeGateFirstEcho,

        /// <summary>
        /// Probe Gate Position.
        /// </summary>
        ProbeGatePosition,

        /// <summary>
        /// Probe Gate RF Only To Gate Distance Wave Amplitude.
        /// </summary>
        ProbeGateRFOnlyToGateDistanceWaveAmplitude,

        /// <summary>
        /// Probe Gate To Gate Distance Milli.
        /// </summary>
        ProbeGateToGateDistanceMilli,

        /// <summary>
        /// Probe Gate Transmitter Receiver First Echo.
        /// </summary>
        ProbeGateTransmitterReceiverFirstEcho,

        /// <summary>
        /// Probe Index Offset.
        /// </summary>
        ProbeIndexOffset,

        /// <summary>
        /// Probe Scan Offset.
        /// </summary>
        ProbeScanOffset,

        /// <summary>
        /// Projection.
        /// </summary>
        Projection,

        /// <summary>
        /// Projection Corrected Sound Path.
        /// </summary>
        ProjectionCorrectedSoundPath,

        /// <summary>
        /// Pulse Echo Amp.
        /// </summary>
        PulseEchoAmp,

        /// <summary>
        /// Pulse Echo Gate A.
        /// </summary>
        PulseEchoGateA,

        /// <summary>
        /// Pulse Echo Gate B.
        /// </summary>
        PulseEchoGateB,

        /// <summary>
        /// Pulse Echo Gate Flaw.
        /// </summary>
        PulseEchoGateFlaw,

        /// <summary>
        /// Pulse Echo Impedance Magnitude.
        /// </summary>
        PulseEchoImpedanceMagnitude,

        /// <summary>
        /// Pulse Echo Impedance Phase.
        /// </summary>
        PulseEchoImpedancePhase,

        /// <summary>
        /// Pulse Echo Percent.
        /// </summary>
        PulseEchoPercent,

        /// <summary>
        /// Pulse Echo Uncal.
        /// </summary>
        PulseEchoUncal,

        /// <summary>
        /// Pulse Echo Velocity.
        /// </summary>
        PulseEchoVelocity,

        /// <summary>
        /// Pulse Echo Volts.
        /// </summary>
        PulseEchoVolts,

        /// <summary>
        /// Pulser Energy Overvoltage.
        /// </summary>
        Pulser_Energy_Overvoltage,

        /// <summary>
        /// Pulser Voltage.
        /// </summary>
        Pulser_Voltage,

        /// <summary>
        /// Reduction Rate.
        /// </summary>
        Reduction_Rate,

        /// <summary>
        /// Reference Amplitude.
        /// </summary>
        ReferenceAmplitude,

        /// <summary>
        /// Reference Amplitude C.
        /// </summary>
        ReferenceAmplitudeC,

        /// <summary>
        /// Reference Bold Amplitude C.
        /// </summary>
        ReferenceBoldAmplitudeC,

        /// <summary>
        /// Refracted Angle.
        /// </summary>
        RefractedAngle,

        /// <summary>
        /// Refraction Point.
        /// </summary>
        RefractionPoint,

        /// <summary>
        /// Remote Position Status.
        /// </summary>
        Remote_Position_Status,

        /// <summary>
        /// Rf Probe Skew.
        /// </summary>
        RfProbeSkew,



        /// <summary>
        /// Scan Measurement.
        /// </summary>
        ScanMeasurement,

        /// <summary>
        /// Scan Measurement Reference Delta.
        /// </summary>
        ScanMeasurementReferenceDelta,

        /// <summary>
        /// Scan Reference.
        /// </summary>
        ScanReference,

        /// <summary>
        /// Signal Strength.
        /// </summary>
        Signal_Strength,

        /// <summary>
        /// Simple Hardness.
        /// </summary>
        SimpleHardness,

        /// <summary>
        /// Simple Wall Thickness.
        /// </summary>
        SimpleWallThickness,

        /// <summary>
        /// Sizing Amplitude C.
        /// </summary>
        SizingAmplitudeC,

        /// <summary>
        /// Sizing Dac Amplitude C.
        /// </summary>
        SizingDacAmplitudeC,

        /// <summary>
        /// Sizing Ercs Amplitude C.
        /// </summary>
        SizingErcsAmplitudeC,

        /// <summary>
        /// Sizing Ref Amplitude C.
        /// </summary>
        SizingRefAmplitudeC,

        /// <summary>
        /// Skew.
        /// </summary>
        Skew,

        /// <summary>
        /// Stack Layer.
        /// </summary>
        StackLayer,

        /// <summary>
        /// Standard Wall Thickness.
        /// </summary>
        StandardWallThickness,

        /// <summary>
        /// Status Flags A.
        /// </summary>
        Status_Flags_A,

        /// <summary>
        /// Status Flags B.
        /// </summary>
        Status_Flags_B,

        /// <summary>
        /// Surface Echo Amplitude 1.
        /// </summary>
        Surface_Echo_Amplitude_1,

        /// <summary>
        /// Surface Echo Amplitude 2.
        /// </summary>
        Surface_Echo_Amplitude_2,

        /// <summary>
        /// Surface Echo Drop In.
        /// </summary>
        Surface_Echo_DropIn,

        /// <summary>
        /// Surface Echo Drop Out.
        /// </summary>
        Surface_Echo_DropOut,

        /// <summary>
        /// Surface Size.
        /// </summary>
        SurfaceSize,

        /// <summary>
        /// Tfm Amplitude C.
        /// </summary>
        TfmAmplitudeC,

        /// <summary>
        /// Tfm Cursor Position.
        /// </summary>
        TfmCursorPosition,

        /// <summary>
        /// Tfm Percentage C.
        /// </summary>
        TfmPercentageC,

        /// <summary>
        /// Tfm Position X.
        /// </summary>
        TfmPositionX,

        /// <summary>
        /// Tfm Position Y.
        /// </summary>
        TfmPositionY,

        /// <summary>
        /// Tfm Scan Measurement.
        /// </summary>
        TfmScanMeasurement,

        /// <summary>
        /// Tfm Scan Measurement Reference Delta.
        /// </summary>
        TfmScanMeasurementReferenceDelta,

        /// <summary>
        /// Tfm Scan Reference.
        /// </summary>
        TfmScanReference,

        /// <summary>
        /// Tgc Db At Peak.
        /// </summary>
        TgcDbAtPeak,

        /// <summary>
        /// Tgc Db Rate Amplitude.
        /// </summary>
        TgcDbRateAmplitude,

        /// <summary>
        /// Thickness2.
        /// </summary>
        Thickness2,

        /// <summary>
        /// Thickness Difference.
        /// </summary>
        Thickness_Difference,

        /// <summary>
        /// Thickness Status.
        /// </summary>
        Thickness_Status,

        /// <summary>
        /// Thickness Angle CS.
        /// </summary>
        ThicknessAngleCS,

        /// <summary>
        /// Thickness C.
        /// </summary>
        ThicknessC,

        /// <summary>
        /// Thickness From TOF.
        /// </summary>
        ThicknessFromTOF,

        /// <summary>
        /// Thickness Max C.
        /// </summary>
        ThicknessMaxC,

        /// <summary>
        /// Thickness Max Ercs C.
        /// </summary>
        ThicknessMaxErcsC,

        /// <summary>
        /// Thickness Max Tfm C.
        /// </summary>
        ThicknessMaxTfmC,

        /// <summary>
        /// Thickness Min C.
        /// </summary>
        ThicknessMinC,

        /// <summary>
        /// Thickness Min Ercs C.
        /// </summary>
        ThicknessMinErcsC,

        /// <summary>
        /// Thickness Min Tfm C.
        /// </summary>
        ThicknessMinTfmC,

        /// <summary>
        /// Threshold.
        /// </summary>
        Threshold,

        /// <summary>
        /// Time Amplitude1 A.
        /// </summary>
        TimeAmplitude1A,

        /// <summary>
        /// Time Amplitude2 A.
        /// </summary>
        TimeAmplitude2A,

        /// <summary>
        /// Time Of Flight.
        /// </summary>
        TimeOfFlight,

        /// <summary>
        /// Same as <see cref="TimeOfFlight"/>.
        /// </summary>
        Time_Of_Flight = TimeOfFlight,

        /// <summary>
        /// Time Or Path1.
        /// </summary>
        TimeOrPath1,

        /// <summary>
        /// Time Or Path2.
        /// </summary>
        TimeOrPath2,

        /// <summary>
        /// Time Or Path3.
        /// </summary>
        TimeOrPath3,

        /// <summary>
        /// Time Or Path4.
        /// </summary>
        TimeOrPath4,

        /// <summary>
        /// Time Or Path5.
        /// </summary>
        TimeOrPath5,

        /// <summary>
        /// Time Or Path6.
        /// </summary>
        TimeOrPath6,

        /// <summary>
        /// Tmin.
        /// </summary>
        Tmin,

        /// <summary>
        /// Tmin Sample A.
        /// </summary>
        Tmin_Sample_A,

        /// <summary>
        /// Tmin Sample B.
        /// </summary>
        Tmin_Sample_B,

        /// <summary>
        /// Tmin Sample C.
        /// </summary>
        Tmin_Sample_C,

        /// <summary>
        /// Tminz.
        /// </summary>
        Tminz,

        /// <summary>
        /// Tminz Sample A.
        /// </summary>
        Tminz_Sample_A,

        /// <summary>
        /// Tminz Sample B.
        /// </summary>
        Tminz_Sample_B,

        /// <summary>
        /// Tminz Sample C.
        /// </summary>
        Tminz_Sample_C,

        /// <summary>
        /// Tof D 90 Degree.
        /// </summary>
        TofD_90Degree,

        /// <summary>
        /// Tof D Enveloped.
        /// </summary>
        tofD_Enveloped,

        /// <summary>
        /// Tof Debonding 90 Degree.
        /// </summary>
        TofDebonding_90Degree,

        /// <summary>
        /// Tof D Full Angle.
        /// </summary>
        TofDFullAngle,

        /// <summary>
        /// Tof D Full Angle Enveloped.
        /// </summary>
        TofDFullAngleEnveloped,

        /// <summary>
        /// Tof D Half Angle.
        /// </summary>
        TofDHalfAngle,

        /// <summary>
        /// Tof D Half Angle Enveloped.
        /// </summary>
        TofDHalfAngleEnveloped,

        /// <summary>
        /// Tofd Measurement.
        /// </summary>
        TofdMeasurement,

        /// <summary>
        /// Tofd Measurement Reference Delta.
        /// </summary>
        TofdMeasurementReferenceDelta,

        /// <summary>
        /// Tofd Measurement Reference Delta Tfm.
        /// </summary>
        TofdMeasurementReferenceDeltaTfm,

        /// <summary>
        /// Tofd Measurement Tfm.
        /// </summary>
        TofdMeasurementTfm,

        /// <summary>
        /// Tofd Reference.
        /// </summary>
        TofdReference,

        /// <summary>
        /// Tofd Reference Tfm.
        /// </summary>
        TofdReferenceTfm,

        /// <summary>
        /// Tof D Skew Enveloped.
        /// </summary>
        TofDSkewEnveloped,

        /// <summary>
        /// Tof D Skew Full Angle.
        /// </summary>
        TofDSkewFullAngle,

        /// <summary>
        /// Tof D Skew Half Angle.
        /// </summary>
        TofDSkewHalfAngle,

        /// <summary>
        /// Tof Enveloped.
        /// </summary>
        TofEnveloped,

        /// <summary>
        /// Tof Skew Enveloped.
        /// </summary>
        TofSkewEnveloped,

        /// <summary>
        /// To F Thickness.
        /// </summary>
        ToFThickness,

        /// <summary>
        /// To F Velocity.
        /// </summary>
        ToFVelocity,

        /// <summary>
        /// TORQUENT.
        /// </summary>
        TORQUENT,

        /// <summary>
        /// TORQUET.
        /// </summary>
        TORQUET,

        /// <summary>
        /// Traced Wall Thickness.
        /// </summary>
        TracedWallThickness,

        /// <summary>
        /// Transducer Temperature Milli Celsius.
        /// </summary>
        TransducerTemperatureMilliCelsius,

        /// <summary>
        /// Transmitter Receiver Wave Position Max.
        /// </summary>
        TransmitterReceiverWavePositionMax,

        /// <summary>
        /// Transmitter Velocity.
        /// </summary>
        TransmitterVelocity,

        /// <summary>
        /// True Depth.
        /// </summary>
        TrueDepth,

        /// <summary>
        /// True Depth Corrected Sound Path.
        /// </summary>
        TrueDepthCorrectedSoundPath,

        /// <summary>
        /// Ultrasound Depth.
        /// </summary>
        UltrasoundDepth,

        /// <summary>
        /// Ultrasound Measurement.
        /// </summary>
        UltrasoundMeasurement,

        /// <summary>
        /// Ultrasound Measurement Reference Delta.
        /// </summary>
        UltrasoundMeasurementReferenceDelta,

        /// <summary>
        /// Ultrasound Projection.
        /// </summary>
        UltrasoundProjection,

        /// <summary>
        /// Ultrasound Reference.
        /// </summary>
        UltrasoundReference,

        /// <summary>
        /// Ultrasound Surface.
        /// </summary>
        UltrasoundSurface,

        /// <summary>
        /// UT TCG CUR A AVG.
        /// </summary>
        UT_TCG_CUR_A_AVG,

        /// <summary>
        /// UT TCG CUR A MAX.
        /// </summary>
        UT_TCG_CUR_A_MAX,

        /// <summary>
        /// UT TCG CUR A MIN.
        /// </summary>
        UT_TCG_CUR_A_MIN,

        /// <summary>
        /// Velocity.
        /// </summary>
        Velocity,

        /// <summary>
        /// Velocity1.
        /// </summary>
        Velocity1,

        /// <summary>
        /// Velocity2.
        /// </summary>
        Velocity2,

        /// <summary>
        /// Same as <see cref="Velocity2"/>.
        /// </summary>
        Velocity_2 = Velocity2,

        /// <summary>
        /// Velocity3.
        /// </summary>
        Velocity3,

        /// <summary>
        /// Same as <see cref="Velocity3"/>.
        /// </summary>
        Velocity_3 = Velocity3,

        /// <summary>
        /// Velocity4.
        /// </summary>
        Velocity4,

        /// <summary>
        /// Same as <see cref="Velocity4"/>.
        /// </summary>
        Velocity_4 = Velocity4,

        /// <summary>
        /// Velocity5.
        /// </summary>
        Velocity5,

        /// <summary>
        /// Velocity6.
        /// </summary>
        Velocity6,

        /// <summary>
        /// Velocity Status.
        /// </summary>
        Velocity_Status,

        /// <summary>
        /// Velocity Wedge.
        /// </summary>
        VelocityWedge,

        /// <summary>
        /// Wall Loss1.
        /// </summary>
        WallLoss1,

        /// <summary>
        /// Wall Loss2.
        /// </summary>
        WallLoss2,

        /// <summary>
        /// Wall Thickness Limits.
        /// </summary>
        WallThicknessLimits,

        /// <summary>
        /// Wear Rate.
        /// </summary>
        WearRate,

        /// <summary>
        /// Wear Rate Backward.
        /// </summary>
        WearRateBackward,

        /// <summary>
        /// Wedge Delay Error.
        /// </summary>
        WedgeDelayError,

        /// <summary>
        /// Wedge Delay Reference.
        /// </summary>
        WedgeDelayReference,

        /// <summary>
        /// Wedge Gate To Delay Line Surface Distance Milli.
        /// </summary>
        WedgeGateToDelayLineSurfaceDistanceMilli,

        /// <summary>
        /// Weld Magnitude.
        /// </summary>
        WeldMagnitude,

        /// <summary>
        /// Weld Offset.
        /// </summary>
        WeldOffset,

        /// <summary>
        /// WR Extended.
        /// </summary>
        WRExtended,

        /// <summary>
        /// Yield Tensile Welds.
        /// </summary>
        YieldTensileWelds,

        /// <summary>
        /// Best Depth Value (a reading of the setup's reading lists).
        /// </summary>
        BestDepthValue,

        /// <summary>
        /// Defect Length (a reading of the setup's reading lists).
        /// </summary>
        DefectLength,

        /// <summary>
        /// Depth (a reading of the setup's reading lists).
        /// </summary>
        Depth,

        /// <summary>
        /// Diffraction Amplitude (a reading of the setup's reading lists).
        /// </summary>
        DiffractionAmplitude,

        /// <summary>
        /// Distance Amplitude Corrected SAFT Amplitude (a reading of the setup's reading lists).
        /// </summary>
        DistanceAmplitudeCorrectedSAFTAmplitude,

        /// <summary>
        /// Lateral Amplitude (a reading of the setup's reading lists).
        /// </summary>
        LateralAmplitude,

        /// <summary>
        /// Lateral Wave Depth (a reading of the setup's reading lists).
        /// </summary>
        LateralWaveDepth,

        /// <summary>
        /// Max Amplitude (a reading of the setup's reading lists).
        /// </summary>
        MaxAmplitude,

        /// <summary>
        /// Max Amplitude Depth (a reading of the setup's reading lists).
        /// </summary>
        MaxAmplitudeDepth,

        /// <summary>
        /// Max Depth (a reading of the setup's reading lists).
        /// </summary>
        MaxDepth,

        /// <summary>
        /// Max Flank Length (a reading of the setup's reading lists).
        /// </summary>
        MaxFlankLength,

        /// <summary>
        /// Max Height (a reading of the setup's reading lists).
        /// </summary>
        MaxHeight,

        /// <summary>
        /// Min Amplitude Position (a reading of the setup's reading lists).
        /// </summary>
        MinAmplitudePosition,

        /// <summary>
        /// Min Defect Length (a reading of the setup's reading lists).
        /// </summary>
        MinDefectLength,

        /// <summary>
        /// Min Depth (a reading of the setup's reading lists).
        /// </summary>
        MinDepth,

        /// <summary>
        /// Min Flank Length (a reading of the setup's reading lists).
        /// </summary>
        MinFlankLength,

        /// <summary>
        /// Paint Depth Value (a reading of the setup's reading lists).
        /// </summary>
        PaintDepthValue,

        /// <summary>
        /// SAFT Amplitude (a reading of the setup's reading lists).
        /// </summary>
        SAFTAmplitude,

        /// <summary>
        /// SAFT Amplitude Depth Position (a reading of the setup's reading lists).
        /// </summary>
        SAFTAmplitudeDepthPosition,

        /// <summary>
        /// S Position (a reading of the setup's reading lists).
        /// </summary>
        SPosition,

        /// <summary>
        /// Tfm Max Depth (a reading of the setup's reading lists).
        /// </summary>
        TfmMaxDepth,

        /// <summary>
        /// Tfm Min Depth (a reading of the setup's reading lists).
        /// </summary>
        TfmMinDepth,

        /// <summary>
        /// Wedge Delay Value (a reading of the setup's reading lists).
        /// </summary>
        WedgeDelayValue,

        /// <summary>
        /// The peak amplitude in gate A, as the C-scan reading accessor reads it (same as <see cref="GateAmplitude"/>, the data the pipeline configuration asks for).
        /// </summary>
        AmplitudeC = GateAmplitude,

        /// <summary>
        /// The peak amplitude in gate A, as the reading requirements name it (same as <see cref="GateAmplitude"/>).
        /// </summary>
        NmAmp1 = GateAmplitude,

        /// <summary>
        /// The peak amplitude in gate A (A%) that the readings configurator always asks for (same as <see cref="GateAmplitude"/>: it is not added again when that reading is shown).
        /// </summary>
        AmplitudePercent = GateAmplitude,

        /// <summary>
        /// The peak amplitude in gate A that the sizing and ERS readings read beside their position (same as <see cref="GateAmplitude"/>, the amplitude the pipeline configuration of a peak position asks for).
        /// </summary>
        CScanAmplitudeThreePointsOrFlank = GateAmplitude,

        /// <summary>
        /// The thickness between the events of the group's thickness source, as the reading descriptor factory names it (same as <see cref="ThicknessC"/>).
        /// </summary>
        Thickness1 = ThicknessC,

        /// <summary>
        /// The thickness between the events of the group's thickness source, as the pipeline configuration names it (same as <see cref="ThicknessC"/>).
        /// </summary>
        InstrumentThickness = ThicknessC,

        /// <summary>
        /// The thickness, as the reading requirements name it: any gate on, a part with a thickness (same as <see cref="ThicknessC"/>).
        /// </summary>
        HybridTofAmpDepth2Phase_90Degree = ThicknessC,

        /// <summary>
        /// The sizing reading at the peak of gate A, as the reading descriptor factory names it (same as <see cref="SizingDacAmplitudeC"/>).
        /// </summary>
        GateAmplitude1A = SizingDacAmplitudeC,

        /// <summary>
        /// The position of the peak of gate A with its amplitude, as the pipeline configuration names the sizing reading (same as <see cref="SizingDacAmplitudeC"/>).
        /// </summary>
        GatePeakPositionMax = SizingDacAmplitudeC,

        /// <summary>
        /// The sizing reading (time of flight and amplitude in gate A), as the reading requirements name it (same as <see cref="SizingDacAmplitudeC"/>).
        /// </summary>
        HybridTofAmpDepth1 = SizingDacAmplitudeC,

        /// <summary>
        /// The measure cursor on the scan axis, as the reading descriptor factory names it (same as <see cref="ScanMeasurement"/>).
        /// </summary>
        Scan_Position = ScanMeasurement,

        /// <summary>
        /// The reference cursor on the scan axis, as the reading descriptor factory names it (same as <see cref="ScanReference"/>).
        /// </summary>
        Scan_Position_Remote = ScanReference,

        /// <summary>
        /// The distance between the scan cursors, as the reading descriptor factory names it (same as <see cref="ScanMeasurementReferenceDelta"/>).
        /// </summary>
        Scan_Position_Remote_2 = ScanMeasurementReferenceDelta,

        /// <summary>
        /// The peak amplitude in gate A, as the default reading lists of a group name it (same as <see cref="GateAmplitude"/>, A%).
        /// </summary>
        Amplitude = GateAmplitude,

        /// <summary>
        /// The gate A amplitude corrected by the group's sizing curve, as the default reading lists name it (same as <see cref="SizingDacAmplitudeC"/>).
        /// </summary>
        CorrectedAmplitude = SizingDacAmplitudeC,

        /// <summary>
        /// The velocity, as the default reading lists name it (same as <see cref="Velocity"/>).
        /// </summary>
        BestVelocityValue = Velocity
    }
}
