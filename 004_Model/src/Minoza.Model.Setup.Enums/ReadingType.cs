namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The readings a group shows (saved form of the model's Reading.ReadingType).
    /// </summary>
    public enum ReadingType
    {
        /// <summary>None.</summary>
        None,

        /// <summary>Same as None.</summary>
        NONE = None,

        /// <summary>Wear Rate.</summary>
        WearRate,

        /// <summary>Velocity.</summary>
        Velocity,

        /// <summary>Cross Correlation.</summary>
        CrossCorrelation,

        /// <summary>Last Back Walls.</summary>
        LastBackWalls,

        /// <summary>Min Thickness.</summary>
        MinThickness,

        /// <summary>Corrosion.</summary>
        Corrosion,

        /// <summary>Color High Thickness.</summary>
        ColorHighThickness,

        /// <summary>Corrosion Rate.</summary>
        CorrosionRate,

        /// <summary>Flaw1 Dimension ER2.</summary>
        Flaw1DimensionER2,

        /// <summary>Color Low Thickness.</summary>
        ColorLowThickness,

        /// <summary>Skew.</summary>
        Skew,

        /// <summary>Flaw1 Gap H.</summary>
        Flaw1GapH,

        /// <summary>Flaw1 Eind Hp.</summary>
        Flaw1EindHp,

        /// <summary>Flaw1 Bind HHp.</summary>
        Flaw1BindHHp,

        /// <summary>Flaw1 Cind Hm.</summary>
        Flaw1CindHm,

        /// <summary>Nd Bind HHm.</summary>
        NdBindHHm,

        /// <summary>Flaw1 Cind Hp.</summary>
        Flaw1CindHp,

        /// <summary>Color Tm.</summary>
        ColorTm,

        /// <summary>Color Tp.</summary>
        ColorTp,

        /// <summary>Pl1.</summary>
        Pl1,

        /// <summary>Pl2.</summary>
        Pl2,

        /// <summary>Pl3.</summary>
        Pl3,

        /// <summary>Flaw1 Dimension ER1.</summary>
        Flaw1DimensionER1,

        /// <summary>Time Or Path1.</summary>
        TimeOrPath1,

        /// <summary>Time Or Path2.</summary>
        TimeOrPath2,

        /// <summary>Time Or Path3.</summary>
        TimeOrPath3,

        /// <summary>Flaw1 Gap V.</summary>
        Flaw1GapV,

        /// <summary>Time Or Path4.</summary>
        TimeOrPath4,

        /// <summary>Flaw1 Dimension ER3.</summary>
        Flaw1DimensionER3,

        /// <summary>Flaw1 Length L.</summary>
        Flaw1LengthL,

        /// <summary>Flaw1 Bind VP.</summary>
        Flaw1BindVP,

        /// <summary>Flaw1 Bind VM.</summary>
        Flaw1BindVM,

        /// <summary>Flaw1 Length LM.</summary>
        Flaw1LengthLM,

        /// <summary>Pl F1.</summary>
        PlF1,

        /// <summary>Flaw1 Bind HP.</summary>
        Flaw1BindHP,

        /// <summary>Flaw1 Bind HM.</summary>
        Flaw1BindHM,

        /// <summary>Flaw1 Pint Hp.</summary>
        Flaw1PintHp,

        /// <summary>Flaw1 Pint Hm.</summary>
        Flaw1PintHm,

        /// <summary>Flaw1 Pext Vm.</summary>
        Flaw1PextVm,

        /// <summary>Flaw1 Eind Vp.</summary>
        Flaw1EindVp,

        /// <summary>Pl K.</summary>
        PlK,

        /// <summary>Flaw1 Eind Vm.</summary>
        Flaw1EindVm,

        /// <summary>Flaw1 Dind Vp.</summary>
        Flaw1DindVp,

        /// <summary>Flaw1 Dind Vm.</summary>
        Flaw1DindVm,

        /// <summary>Flaw1 CSind Vm.</summary>
        Flaw1CSindVm,

        /// <summary>Flaw1 Cind Vp.</summary>
        Flaw1CindVp,

        /// <summary>Flaw1 Length M.</summary>
        Flaw1LengthM,

        /// <summary>Flaw1 Cind Vm.</summary>
        Flaw1CindVm,

        /// <summary>Er Absolute.</summary>
        ErAbsolute,

        /// <summary>Flaw1 Pint Vp.</summary>
        Flaw1PintVp,

        /// <summary>Flaw1 Pint Vm.</summary>
        Flaw1PintVm,

        /// <summary>Flaw1 Pext Vp.</summary>
        Flaw1PextVp,

        /// <summary>Flaw1 Pext Hp.</summary>
        Flaw1PextHp,

        /// <summary>Flaw1 Pext Hm.</summary>
        Flaw1PextHm,

        /// <summary>Pl FComp.</summary>
        PlFComp,

        /// <summary>Fl1 Vp.</summary>
        Fl1Vp,

        /// <summary>Flaw1 Dimension ER4.</summary>
        Flaw1DimensionER4,

        /// <summary>Fl KSpecial.</summary>
        FlKSpecial,

        /// <summary>Flaw1 Length Lp.</summary>
        Flaw1LengthLp,

        /// <summary>Time Or Path5.</summary>
        TimeOrPath5,

        /// <summary>Time Or Path6.</summary>
        TimeOrPath6,

        /// <summary>Min Max Thickness.</summary>
        MinMaxThickness,

        /// <summary>Nd Circ Bind HM.</summary>
        NdCircBindHM,

        /// <summary>Nd Bind VP.</summary>
        NdBindVP,

        /// <summary>Nd Bind VM.</summary>
        NdBindVM,

        /// <summary>Nd Bind HP.</summary>
        NdBindHP,

        /// <summary>Filler1.</summary>
        Filler1,

        /// <summary>Flaw1 Length H.</summary>
        Flaw1LengthH,

        /// <summary>Flaw1 Length V.</summary>
        Flaw1LengthV,

        /// <summary>Velocity1.</summary>
        Velocity1,

        /// <summary>Velocity2.</summary>
        Velocity2,

        /// <summary>Material Attenuation1.</summary>
        MaterialAttenuation1,

        /// <summary>Wall Loss1.</summary>
        WallLoss1,

        /// <summary>Simple Wall Thickness.</summary>
        SimpleWallThickness,

        /// <summary>Wall Loss2.</summary>
        WallLoss2,

        /// <summary>Material Attenuation2.</summary>
        MaterialAttenuation2,

        /// <summary>Standard Wall Thickness.</summary>
        StandardWallThickness,

        /// <summary>Traced Wall Thickness.</summary>
        TracedWallThickness,

        /// <summary>Corrosion Pit.</summary>
        CorrosionPit,

        /// <summary>Wall Thickness Limits.</summary>
        WallThicknessLimits,

        /// <summary>Time Of Flight.</summary>
        TimeOfFlight,

        /// <summary>Thickness From TOF.</summary>
        ThicknessFromTOF,

        /// <summary>Velocity3.</summary>
        Velocity3,

        /// <summary>Velocity4.</summary>
        Velocity4,

        /// <summary>Velocity5.</summary>
        Velocity5,

        /// <summary>Velocity6.</summary>
        Velocity6,

        /// <summary>Material Attenuation3.</summary>
        MaterialAttenuation3,

        /// <summary>Thickness Angle CS.</summary>
        ThicknessAngleCS,

        /// <summary>Wear Rate Backward.</summary>
        WearRateBackward,

        /// <summary>WRExtended.</summary>
        WRExtended,

        /// <summary>TORQUENT.</summary>
        TORQUENT,

        /// <summary>TORQUET.</summary>
        TORQUET,

        /// <summary>Yield Tensile Welds.</summary>
        YieldTensileWelds,

        /// <summary>Hardness HB.</summary>
        HardnessHB,

        /// <summary>Simple Hardness.</summary>
        SimpleHardness,

        /// <summary>Min Max Wall Thickness.</summary>
        MinMaxWallThickness,

        /// <summary>To FThickness.</summary>
        ToFThickness,

        /// <summary>To FVelocity.</summary>
        ToFVelocity,

        /// <summary>CI.</summary>
        CI,

        /// <summary>Pit Thickness.</summary>
        PitThickness,

        /// <summary>Best Depth Value.</summary>
        BestDepthValue,

        /// <summary>Wedge Delay Value.</summary>
        WedgeDelayValue,

        /// <summary>Paint Depth Value.</summary>
        PaintDepthValue,

        /// <summary>Min Amplitude Position.</summary>
        MinAmplitudePosition,

        /// <summary>Corrected Amplitude.</summary>
        CorrectedAmplitude,

        /// <summary>Max Amplitude Depth.</summary>
        MaxAmplitudeDepth,

        /// <summary>Depth.</summary>
        Depth,

        /// <summary>Amplitude.</summary>
        Amplitude,

        /// <summary>Max Amplitude.</summary>
        MaxAmplitude,

        /// <summary>Tfm Min Depth.</summary>
        TfmMinDepth,

        /// <summary>Tfm Max Depth.</summary>
        TfmMaxDepth,

        /// <summary>Min Flank Length.</summary>
        MinFlankLength,

        /// <summary>Max Flank Length.</summary>
        MaxFlankLength,

        /// <summary>Distance Amplitude Corrected SAFTAmplitude.</summary>
        DistanceAmplitudeCorrectedSAFTAmplitude,

        /// <summary>Min Depth.</summary>
        MinDepth,

        /// <summary>SAFTAmplitude Depth Position.</summary>
        SAFTAmplitudeDepthPosition,

        /// <summary>Defect Length.</summary>
        DefectLength,

        /// <summary>Min Defect Length.</summary>
        MinDefectLength,

        /// <summary>SPosition.</summary>
        SPosition,

        /// <summary>Max Depth.</summary>
        MaxDepth,

        /// <summary>Lateral Amplitude.</summary>
        LateralAmplitude,

        /// <summary>Lateral Wave Depth.</summary>
        LateralWaveDepth,

        /// <summary>Max Height.</summary>
        MaxHeight,

        /// <summary>Diffraction Amplitude.</summary>
        DiffractionAmplitude,

        /// <summary>SAFTAmplitude.</summary>
        SAFTAmplitude,

        /// <summary>The thickness between the events of the thickness source, of the C-scan data.</summary>
        ThicknessC,

        /// <summary>The reference cursor on the scan axis.</summary>
        ScanReference,

        /// <summary>The measure cursor on the scan axis.</summary>
        ScanMeasurement,

        /// <summary>The distance between the scan cursors.</summary>
        ScanMeasurementReferenceDelta,

        /// <summary>Best Velocity Value: the velocity reading (same as Velocity).</summary>
        BestVelocityValue = Velocity
    }
}
