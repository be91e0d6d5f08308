namespace Minoza.Model.File
{
    /// <summary>
    /// Why a legacy setup or data file could not be converted into the current setup.
    /// </summary>
    public enum LegacyConversionErrorCode
    {
        /// <summary>The setup could not be converted to the latest setup version.</summary>
        SetupConversionFailure,

        /// <summary>The sizing curve type is not supported.</summary>
        UnsupportedSizingCurveType,

        /// <summary>DGS sizing is not supported: its curves are not converted.</summary>
        DGSSizingCurveType,

        /// <summary>The sizing type is not supported.</summary>
        InvalidSizingType,

        /// <summary>The group technology is unknown.</summary>
        InvalidGroupTechnology,

        /// <summary>The group mode is unknown.</summary>
        InvalidGroupMode,

        /// <summary>The unit type is unknown.</summary>
        InvalidUnitType,

        /// <summary>The beam formation type is unknown.</summary>
        InvalidBeamFormationType,

        /// <summary>The inspection type is unknown.</summary>
        InvalidInspectionType,

        /// <summary>The transceiver mode is unknown.</summary>
        InvalidTransceiverMode,

        /// <summary>The DGS reflector type is unknown.</summary>
        InvalidDsgReflectorType,

        /// <summary>The gate geometry is unknown.</summary>
        InvalidGateGeometry,

        /// <summary>The gate measurement mode is unknown.</summary>
        InvalidGateMeasurementMode,

        /// <summary>The gate peak type is unknown.</summary>
        InvalidGatePeakType,

        /// <summary>The gate threshold type is unknown.</summary>
        InvalidGateThresholdType,

        /// <summary>The gate is unknown.</summary>
        InvalidGateId,

        /// <summary>The A-scan extra range is not one of the ranges offered.</summary>
        InvalidAscanExtraRange,

        /// <summary>The receiver rectification is unknown.</summary>
        InvalidReceiverRectification,

        /// <summary>The probe type is unknown.</summary>
        InvalidProbeType,

        /// <summary>The probe wave type is unknown.</summary>
        InvalidProbeWaveType,

        /// <summary>The amplitude (percentage) mode is unknown.</summary>
        InvalidPercentageMode,

        /// <summary>The material is unknown.</summary>
        InvalidMaterialType,

        /// <summary>The orientation of the probe on its wedge is unknown.</summary>
        InvalidProbeOrientation,

        /// <summary>The A-scan synchronization is unknown.</summary>
        InvalidAscanSynchronization
    }
}
