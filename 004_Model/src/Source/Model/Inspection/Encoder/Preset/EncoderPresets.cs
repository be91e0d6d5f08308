/*
 * Holds a fixed catalogue of read-only encoder presets, plus a separate default preset and a
 * settable current selection that is saved to and restored from setup objects. The constructor
 * builds every preset once through BuildPreset. BuildPreset turns raw numbers for the scan and
 * index axes into optional numeric properties, choosing the unit and property name by encoder
 * type, and skips any value passed as NaN. ApplySetup maps a stored preset id back to a catalogue
 * entry and falls back to the default when the setup is null or no id matches. ExtractSetup writes
 * the current id back, and CompareSetup checks a given setup against that result.
 */
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.DigitalInput;
using Minoza.Model.File;
using Minoza.Model.Inspection.Encoder;
using Minoza.Model.Setup;

namespace Minoza.Model.Inspection.Encoder.Preset
{
    /// <summary>
    /// CurrentPreset starts as null and stays null until ApplySetup runs or a caller assigns it;
    /// ExtractSetup copes with that null.
    /// </summary>
    public class EncoderPresets : IEncoderPresets, ISetupable<EncoderPresetSetup>
    {
        #region Private member variables

        /// <summary>
        /// Filled only in the constructor and exposed read-only through Presets; the default preset
        /// is not an entry here.
        /// </summary>
        private readonly List<EncoderPreset> _presets;

        #endregion

        #region Properties

        /// <summary>
        /// Built apart from the list and given an empty display name, so it never appears when
        /// Presets is enumerated.
        /// </summary>
        public IEncoderPreset DefaultPreset { get; }

        public IEnumerable<IEncoderPreset> Presets => _presets;

        /// <summary>
        /// Can be set to any IEncoderPreset, including one that is not in Presets; only its
        /// Identifier matters when the setup is extracted.
        /// </summary>
        public IEncoderPreset CurrentPreset { get; set; }

        #endregion

        public EncoderPresets()
        {
            // Both axes here are plain encoders with resolution 12.0, identifiers 1 and 2, no end
            // values and no clicker. For example, scanType Encoder with 12.0 yields a
            // pulses-per-millimetre scan property while the per-step property stays null.
            DefaultPreset = BuildPreset(EncoderPresetId.DefaultPreset, string.Empty, EncoderType.Encoder, Polarity.Positive, 12.0, 1u, double.NaN,
                EncoderType.Encoder, Polarity.Positive, 12.0, 2u, double.NaN, false);
            // List order is the enumeration order of Presets, and ApplySetup takes the first entry
            // with a matching Identifier. Under that rule a repeated id would leave the later
            // entry unreachable. In FlexoForm the two explicit nulls push FastReverse into the
            // third command slot. RollerFORM passes 12 and 48 as integer literals, which convert
            // implicitly to double.
            _presets = new List<EncoderPreset>
            {
                BuildPreset(EncoderPresetId.AxSEAM, "AxSEAM", EncoderType.Encoder, Polarity.Positive, 32.0,
                    1u, double.NaN, EncoderType.CompoundEncoder, Polarity.Positive,
                    double.NaN, 2u, double.NaN, false,
                    DigitalInputCommand.FastForward),
                BuildPreset(EncoderPresetId.ChainScanner, "ChainScanner", EncoderType.Encoder, Polarity.Positive,
                    19.2, 1u, double.NaN, EncoderType.Encoder, Polarity.Positive,
                    226.8, 2u, 480.0, false),
                BuildPreset(EncoderPresetId.Cobra, "Cobra", EncoderType.Encoder, Polarity.Positive, 32.08,
                    1u, double.NaN, EncoderType.CompoundEncoder, Polarity.Positive,
                    double.NaN, 2u, double.NaN, false),
                BuildPreset(EncoderPresetId.FlexoForm, "FlexoForm", EncoderType.Encoder, Polarity.Positive, 12.0,
                    1u, double.NaN, EncoderType.CompoundEncoder, Polarity.Positive,
                    55.0, 2u, double.NaN, true, null, null,
                    DigitalInputCommand.FastReverse),
                BuildPreset(EncoderPresetId.Glider, "Glider", EncoderType.Encoder, Polarity.Positive, 13.0,
                    1u, 500.0, EncoderType.Encoder, Polarity.Positive, 13.0,
                    2u, 500.0, false),
                BuildPreset(EncoderPresetId.HsmtCompact, "HSMT-Compact", EncoderType.Encoder, Polarity.Positive,
                    12.0, 1u, double.NaN, EncoderType.CompoundEncoder,
                    Polarity.Positive, double.NaN, 2u, double.NaN,
                    false),
                BuildPreset(EncoderPresetId.HsmtFlex, "HSMT-Flex", EncoderType.Encoder, Polarity.Positive, 12.0,
                    1u, double.NaN, EncoderType.CompoundEncoder, Polarity.Positive,
                    double.NaN, 2u, double.NaN, false),
                BuildPreset(EncoderPresetId.HstLite, "HST-Lite", EncoderType.Encoder, Polarity.Positive, 9.0,
                    1u, double.NaN, EncoderType.CompoundEncoder, Polarity.Positive,
                    double.NaN, 2u, double.NaN, false),
                BuildPreset(EncoderPresetId.HstX04, "HST-X04", EncoderType.Encoder, Polarity.Positive, 12.0,
                    1u, 510.0, EncoderType.CompoundEncoder, Polarity.Positive,
                    double.NaN, 2u, double.NaN, false),
                BuildPreset(EncoderPresetId.HydroForm, "HydroFORM", EncoderType.Encoder, Polarity.Positive, 8.0,
                    1u, double.NaN, EncoderType.CompoundEncoder, Polarity.Positive,
                    55.0, 2u, double.NaN, false),
                BuildPreset(EncoderPresetId.MapRover, "MapROVER", EncoderType.Encoder, Polarity.Positive,
                    1354.0, 1u, double.NaN, EncoderType.Encoder, Polarity.Positive,
                    240.2, 2u, 640.0, false),
                BuildPreset(EncoderPresetId.MapScanner, "MapScanner", EncoderType.Encoder, Polarity.Positive,
                    16.32, 1u, double.NaN, EncoderType.Encoder, Polarity.Positive,
                    40.31, 2u, 620.0, false),
                BuildPreset(EncoderPresetId.MiniWheel, "Mini-Wheel", EncoderType.Encoder, Polarity.Positive,
                    12.0, 1u, 510.0, EncoderType.CompoundEncoder,
                    Polarity.Positive, double.NaN, 2u, double.NaN,
                    false),
                BuildPreset(EncoderPresetId.RollerFormL, "RollerFORM", EncoderType.Encoder, Polarity.Positive,
                    12, 1u, double.NaN, EncoderType.CompoundEncoder,
                    Polarity.Positive, 48, 2u, double.NaN, true,
                    DigitalInputCommand.FastForward),
                BuildPreset(EncoderPresetId.RollerFormXL, "RollerFORM XL", EncoderType.Encoder, Polarity.Positive,
                    12.0, 1u, double.NaN, EncoderType.CompoundEncoder,
                    Polarity.Positive, 120, 2u, double.NaN, true,
                    DigitalInputCommand.FastForward),
                BuildPreset(EncoderPresetId.SteerRover, "SteerROVER", EncoderType.Encoder, Polarity.Positive,
                    13.78, 1u, double.NaN, EncoderType.Encoder, Polarity.Positive,
                    240.2, 2u, 640.0, false),
                BuildPreset(EncoderPresetId.VersaMouse, "VersaMOUSE", EncoderType.Encoder, Polarity.Positive, 8.4,
                    1u, double.NaN, EncoderType.CompoundEncoder, Polarity.Positive,
                    double.NaN, 2u, double.NaN, false),
                BuildPreset(EncoderPresetId.WeldRover, "Weld Rover", EncoderType.Encoder, Polarity.Positive,
                    2100.0, 1u, double.NaN, EncoderType.CompoundEncoder,
                    Polarity.Positive, double.NaN, 2u,
                    double.NaN, false)
            };
        }

        /// <summary>
        /// NaN in any resolution or end argument means "no value", and the matching property is
        /// left null. Each axis gets at most one resolution property: a micrometre-per-step
        /// property for CompoundEncoder, or a pulses-per-millimetre property for any other type.
        /// The uint identifiers are wrapped in EncoderIdentifier, and the four digital input
        /// commands default to null.
        /// </summary>
        private EncoderPreset BuildPreset(EncoderPresetId identifier, string displayName, EncoderType scanType,
          Polarity scanPolarity, double scanResolution, uint scanIdentifier, double scanEnd,
       EncoderType indexType, Polarity indexPolarity, double indexResolution, uint indexIdentifier,
         double indexEnd, bool clickerPreset, DigitalInputCommand? digitalInputCommand1 = null,
            DigitalInputCommand? digitalInputCommand2 = null, DigitalInputCommand? digitalInputCommand3 = null,
            DigitalInputCommand? digitalInputCommand4 = null)
        {
            // Stays null unless the scan axis is a compound encoder with a real resolution.
            NumericProperty<double> scanStepResolutionProperty = null;
            // Cobra, for example, has a plain encoder scan axis with 32.08, so this branch is
            // skipped and the next one handles the value.
            if (scanType == EncoderType.CompoundEncoder && !double.IsNaN(scanResolution))
            {
                // The value is marked read-only, and its unit is reused below so the property
                // starts in micrometres per step.
                var value = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(null, nameof(BuildPreset))
                    .SetValue(scanResolution)
                    .SetUnitType(UnitType.MicroMeterPerStep)
                    .SetReadOnly()
                    .BuildResult();
                // The property offers micrometre- and centimetre-per-step units; the string passed
                // to BuildResult names the property.
                scanStepResolutionProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(null,
                        nameof(BuildPreset))
                    .SetSourceValue(value)
                    .SetUnit(value.Unit)
                    .AddUnitParameters(UnitType.MicroMeterPerStep, new[] { 1.0 }, 1, 1)
                    .AddUnitParameters(UnitType.CentiMeterPerStep, new[] { 1.0 }, 1, 1)
                    .BuildResult("ScanResolutionPerStep_Value");
            }

            NumericProperty<double> scanResolutionProperty = null;
            // This condition is the exact complement of the one above, so both scan resolution
            // properties can never be set together.
            if (scanType != EncoderType.CompoundEncoder && !double.IsNaN(scanResolution))
            {
                var value = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(null, nameof(BuildPreset))
                    .SetValue(scanResolution)
                    .SetUnitType(UnitType.PulsePerMilliMeter)
                    .SetReadOnly()
                    .BuildResult();
                // Offers pulses per millimetre and pulses per metre as its units.
                scanResolutionProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(null,
                        nameof(BuildPreset))
                    .SetSourceValue(value)
                    .SetUnit(value.Unit)
                    .AddUnitParameters(UnitType.PulsePerMilliMeter, new[] { 1.0 }, 1, 1)
                    .AddUnitParameters(UnitType.PulsePerMeter, new[] { 1.0 }, 1, 1)
                    .BuildResult("ScanResolutionValue");
            }

            NumericProperty<double> scanEndProperty = null;
            // The end value is built whatever the encoder type and always uses the
            // micrometre-per-step unit. Glider passes 500.0 and gets a property here, while a NaN
            // scan end leaves it null.
            if (!double.IsNaN(scanEnd))
            {
                var value = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(null, nameof(BuildPreset))
                    .SetValue(scanEnd)
                    .SetUnitType(UnitType.MicroMeterPerStep)
                    .SetReadOnly()
                    .BuildResult();
                scanEndProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(null,
                        nameof(BuildPreset))
                    .SetSourceValue(value)
                    .SetUnit(value.Unit)
                    .AddUnitParameters(UnitType.MicroMeterPerStep, new[] { 1.0 }, 1, 1)
                    .AddUnitParameters(UnitType.CentiMeterPerStep, new[] { 1.0 }, 1, 1)
                    .BuildResult("ScanEnd_Value");
            }

            NumericProperty<double> indexStepResolutionProperty = null;
            // FlexoForm's index axis, for example, is compound with 55.0, so it gets a 55.0
            // micrometre-per-step property and indexResolutionProperty stays null.
            if (indexType == EncoderType.CompoundEncoder && !double.IsNaN(indexResolution))
            {
                var value = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(null, nameof(BuildPreset))
                    .SetValue(indexResolution)
                    .SetUnitType(UnitType.MicroMeterPerStep)
                    .SetReadOnly()
                    .BuildResult();
                indexStepResolutionProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(null,
                        nameof(BuildPreset))
                    .SetSourceValue(value)
                    .SetUnit(value.Unit)
                    .AddUnitParameters(UnitType.MicroMeterPerStep, new[] { 1.0 }, 1, 1)
                    .AddUnitParameters(UnitType.CentiMeterPerStep, new[] { 1.0 }, 1, 1)
                    .BuildResult("IndexResolutionPerStep_Value");
            }

            NumericProperty<double> indexResolutionProperty = null;
            // When an index axis is compound with NaN, as in HST-X04, both index resolution
            // properties stay null.
            if (indexType != EncoderType.CompoundEncoder && !double.IsNaN(indexResolution))
            {
                var value = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(null, nameof(BuildPreset))
                    .SetValue(indexResolution)
                    .SetUnitType(UnitType.PulsePerMilliMeter)
                    .SetReadOnly()
                    .BuildResult();
                indexResolutionProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(null,
                        nameof(BuildPreset))
                    .SetSourceValue(value)
                    .SetUnit(value.Unit)
                    .AddUnitParameters(UnitType.PulsePerMilliMeter, new[] { 1.0 }, 1, 1)
                    .AddUnitParameters(UnitType.PulsePerMeter, new[] { 1.0 }, 1, 1)
                    .BuildResult("IndexResolution_Value");
            }

            NumericProperty<double> indexEndProperty = null;
            // ChainScanner passes 480.0 and gets an index end property; every preset with NaN here
            // gets null.
            if (!double.IsNaN(indexEnd))
            {
                var value = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(null, nameof(BuildPreset))
                    .SetValue(indexEnd)
                    .SetUnitType(UnitType.MicroMeterPerStep)
                    .SetReadOnly()
                    .BuildResult();
                indexEndProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(null,
                        nameof(BuildPreset))
                    .SetSourceValue(value)
                    .SetUnit(value.Unit)
                    .AddUnitParameters(UnitType.MicroMeterPerStep, new[] { 1.0 }, 1, 1)
                    .AddUnitParameters(UnitType.CentiMeterPerStep, new[] { 1.0 }, 1, 1)
                    .BuildResult("IndexEnd_Value");
            }

            // Arguments are positional, so their order must match the EncoderPreset constructor:
            // the scan fields come first, then the index fields, the clicker flag and the four
            // commands. Null properties are passed through unchanged.
            return new EncoderPreset(
                    identifier,
                    displayName,
                    scanType,
                    scanPolarity,
                    scanStepResolutionProperty,
                    scanResolutionProperty,
                    new EncoderIdentifier(scanIdentifier),
                    scanEndProperty,
                    indexType,
                    indexPolarity,
                    indexStepResolutionProperty,
                    indexResolutionProperty,
                    new EncoderIdentifier(indexIdentifier),
                    indexEndProperty,
                    clickerPreset,
                    digitalInputCommand1,
                    digitalInputCommand2,
                    digitalInputCommand3,
                    digitalInputCommand4
                );
        }

        #region ISetupable<EncoderPresetSetup> Members

        /// <summary>
        /// A null setup and an unknown id both end in DefaultPreset, so CurrentPreset is never null
        /// after this method returns.
        /// </summary>
        public void ApplySetup(EncoderPresetSetup encoderPresetSetup)
        {
            if (encoderPresetSetup == null)
            {
                CurrentPreset = DefaultPreset;
                return;
            }

            // The id stored in the setup is converted into an EncoderPresetId before it is matched
            // against the catalogue.
            EncoderPresetId presetId = encoderPresetSetup.PresetId.Convert();
            // This is a linear search over the list. Because the default preset is not in the
            // list, a stored default id finds nothing and reaches DefaultPreset through the
            // fallback below.
            var currentPreset = Presets.FirstOrDefault(x => x.Identifier == presetId);
            CurrentPreset = currentPreset ?? DefaultPreset;
        }

        /// <summary>
        /// The setup holds only the preset id, not the preset's resolution values.
        /// </summary>
        public EncoderPresetSetup ExtractSetup()
        {
            // A null CurrentPreset is saved as the default id, so extracting before any selection
            // still gives a valid setup.
            return new EncoderPresetSetup
            {
                PresetId = (CurrentPreset?.Identifier ?? EncoderPresetId.DefaultPreset).Convert()
            };
        }

        /// <summary>
        /// The argument is compared with a freshly extracted setup, so the result depends on how
        /// EncoderPresetSetup defines Equals. When nothing is selected, a setup holding the default
        /// id compares against the default id.
        /// </summary>
        public bool CompareSetup(EncoderPresetSetup encoderPresetSetup)
        {
            return encoderPresetSetup.Equals(ExtractSetup());
        }

        #endregion
    }
}
