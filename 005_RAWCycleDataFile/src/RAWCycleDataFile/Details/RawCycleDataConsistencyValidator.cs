/*
 * Checks that a raw cycle's data has the shape its descriptor declares, and throws on the first
 * mismatch instead of returning a result. Validate runs the enabled checks in a fixed order, and
 * public flags turn individual checks off. A mismatch between descriptor and data raises
 * InvalidDataException, and a descriptor that contradicts itself raises InvalidOperationException.
 * Null inputs raise ArgumentNullException named after the parameter's type. Most checks compare
 * zone counts and, for each zone, element count and capacity.
 */
using System.Linq;
using BaseUtil.Net.MemoryZone;
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;
using System;
using System.IO;

namespace Minoza.DataAbstraction.RAWCycleDataFile
{
    public class RawCycleDataConsistencyValidator
    {
        public bool ValidateConfigurationNumber = true;
        public bool ValidateDigitalInput = true;
        public bool ValidateEncoders = true;
        public bool ValidateContextCycleInfo = true;
        public bool ValidateAscan16 = true;
        /// <summary>
        /// Off by default, so normalized A-scan amplitudes are not checked unless a caller sets
        /// this to true.
        /// </summary>
        public bool ValidateAscanNormalized = false;
        public bool ValidateCscanData = true;
        public bool ValidateTfmData = true;

        /// <summary>
        /// The first failing check throws, so the checks after it are not reached for that cycle.
        /// </summary>
        public void Validate(IRawCycleData rawCycleData)
        {
            RequireNotNull(rawCycleData);
            RequireNotNull(rawCycleData.Descriptor);
            var rawCycleDescriptor = rawCycleData.Descriptor;
            if(ValidateConfigurationNumber) ConfigurationNumberValidation(rawCycleDescriptor.ConfigId, rawCycleData.Information);
            if(ValidateDigitalInput) DigitalInputValidation(rawCycleDescriptor.DigitalInputDescriptor, rawCycleData.DigitalInput);
            if(ValidateEncoders) EncodersValidation(rawCycleDescriptor.EncodersDescriptor, rawCycleData.Encoders);
            if(ValidateAscan16) Ascan16Validation(rawCycleDescriptor.AscanDescriptors, rawCycleData.AscanAmplitude16, rawCycleData.AscanData);
            if(ValidateAscanNormalized) AscanNormalizedValidation(rawCycleDescriptor.AscanDescriptors, rawCycleData.AscanAmplitudeNormalized, rawCycleData.AscanData);
            if(ValidateCscanData) CscanDataValidation(rawCycleDescriptor.CscanDescriptors, rawCycleData.CscanData);
            if(ValidateTfmData) TfmDataValidation(rawCycleDescriptor.TfmColumnDescriptor, rawCycleData.TfmAmplitudeNormalized, rawCycleData.TFMColumnData);
        }

        /// <summary>
        /// Only the StoppingAcquisition members of the two ConfigId values are compared; other
        /// members may differ without an error.
        /// </summary>
        private static void ConfigurationNumberValidation(ConfigId configIdDescriptor, CycleInfo rawCycleInformation)
        {
                if (rawCycleInformation.ConfigId.StoppingAcquisition != configIdDescriptor.StoppingAcquisition)
                {
                    Exceptions.ThrowDescriptorAndCycleDataDiffers("ConfigId");
                }
        }

        /// <summary>
        /// First checks the descriptor against itself: DigitalInputQuantity must equal the number
        /// of set bits in AvailableDigitalInputMask, so mask 0b1011 needs quantity 3. Then the
        /// cycle's InputsMask may have at most that many set bits. Bit positions are not compared,
        /// so InputsMask 0b0100 passes against 0b1011.
        /// </summary>
        private static void DigitalInputValidation(DigitalInputDescriptor digitalInputDescriptor, DigitalInput rawCycleDigitalInput)
        {
            var sizeMask = CountBits(digitalInputDescriptor.AvailableDigitalInputMask);
            if (digitalInputDescriptor.DigitalInputQuantity != sizeMask)
            {
                Exceptions.ThrowUnexpectedError("DigitalInputQuantity is not compatible with AvailableDigitalInputMask");
            }
            if (CountBits(rawCycleDigitalInput.InputsMask) > digitalInputDescriptor.DigitalInputQuantity)
            {
                Exceptions.ThrowDescriptorAndCycleDataDiffers("IRawCycleData.DigitalInput");
            }
        }

        /// <summary>
        /// Compares only the total element count and the number of discrete zones. The sizes of
        /// individual zones are not compared.
        /// </summary>
        private static void EncodersValidation(IMemoryZoneCollection<EncodersDescriptor> encodersDescriptor, IMemoryZoneCollection<EncoderValue> rawCycleEncoders)
        {
            RequireNotNull(rawCycleEncoders);
            RequireNotNull(encodersDescriptor);
                if (rawCycleEncoders.TotalCount != encodersDescriptor.TotalCount)
                {
                    Exceptions.ThrowDescriptorAndCycleDataDiffers("Encoders.TotalCount");
                }
                if (rawCycleEncoders.DiscreteMemoryZones.Count != encodersDescriptor.DiscreteMemoryZones.Count)
                {
                    Exceptions.ThrowDescriptorAndCycleDataDiffers("Encoders.Count");
                }
        }

        /// <summary>
        /// Each descriptor zone must hold exactly one AscanDescriptor, which describes the
        /// amplitude zone at the same index. The raw A-scan data zones are only counted, not sized.
        /// </summary>
        private static void Ascan16Validation(IMemoryZoneCollection<AscanDescriptor> ascan16Descriptors, IMemoryZoneCollection<short> rawCycleAmplitude16, IMemoryZoneCollection<RawAScan> rawCycleAscanData16)
        {
            RequireNotNull(rawCycleAmplitude16);
            RequireNotNull(rawCycleAscanData16);
            RequireNotNull(ascan16Descriptors);
            // Zone counts are compared before the loop because the loop indexes the amplitude
            // collection with the descriptor's index and relies on equal counts to stay in range.
            if (ascan16Descriptors.DiscreteMemoryZones.Count != rawCycleAscanData16.DiscreteMemoryZones.Count)
            {
                Exceptions.ThrowDescriptorAndCycleDataDiffers("AscanData");
            }
            if (ascan16Descriptors.DiscreteMemoryZones.Count != rawCycleAmplitude16.DiscreteMemoryZones.Count)
            {
                Exceptions.ThrowDescriptorAndCycleDataDiffers("AscanAmplitude16");
            }
            for (int i = 0; i < ascan16Descriptors.DiscreteMemoryZones.Count; i++)
            {
                if (ascan16Descriptors.DiscreteMemoryZones[i].Count != 1)
                {
                    Exceptions.ThrowUnexpectedError("ascan16Descriptors.DiscreteMemoryZones[i].Count != 1");
                }
                var descriptorForAscan16 = ascan16Descriptors.DiscreteMemoryZones[i][0];
                var descriptorForAmplitude16 = rawCycleAmplitude16.DiscreteMemoryZones[i];
                // Both the element count and the capacity of the amplitude zone must match the
                // descriptor. For example, SampleQuantity 500 with SampleCapacity 512 needs a zone
                // with Count 500 and Capacity 512.
                if (descriptorForAscan16.SampleQuantity != descriptorForAmplitude16.Count)
                {
                    Exceptions.ThrowDescriptorAndCycleDataDiffers("ascan16Amplitudes.SampleQuantity");
                }
                if (descriptorForAscan16.SampleCapacity != descriptorForAmplitude16.Capacity)
                {
                    Exceptions.ThrowDescriptorAndCycleDataDiffers("ascan16Amplitudes.SampleCapacity");
                }
            }
        }

        /// <summary>
        /// Applies the same rules as Ascan16Validation to float amplitudes, except for the early
        /// return when there are no descriptor zones.
        /// </summary>
        private static void AscanNormalizedValidation(IMemoryZoneCollection<AscanDescriptor> ascanNormalizedDescriptors, IMemoryZoneCollection<float> rawCycleAmplitudeNormalized, IMemoryZoneCollection<RawAScan> rawCycleAscanDataNormalized)
        {
            RequireNotNull(rawCycleAmplitudeNormalized);
            RequireNotNull(rawCycleAscanDataNormalized);
            RequireNotNull(ascanNormalizedDescriptors);
            // With no descriptor zones, the normalized collections are not compared at all, so
            // they pass even when non-empty, as long as they are not null.
            if (ascanNormalizedDescriptors.DiscreteMemoryZones.Count == 0)
            {
                return;
            }
            if (ascanNormalizedDescriptors.DiscreteMemoryZones.Count != rawCycleAscanDataNormalized.DiscreteMemoryZones.Count)
            {
                Exceptions.ThrowDescriptorAndCycleDataDiffers("AscanDataNormalized");
            }
            if (ascanNormalizedDescriptors.DiscreteMemoryZones.Count != rawCycleAmplitudeNormalized.DiscreteMemoryZones.Count)
            {
                Exceptions.ThrowDescriptorAndCycleDataDiffers("AscanAmplitudeNormalized");
            }
            for (int i = 0; i < ascanNormalizedDescriptors.DiscreteMemoryZones.Count; i++)
            {
                if (ascanNormalizedDescriptors.DiscreteMemoryZones[i].Count != 1)
                {
                    Exceptions.ThrowUnexpectedError("ascanNormalizedDescriptors.DiscreteMemoryZones[i].Count != 1");
                }
                var descriptorForAscan = ascanNormalizedDescriptors.DiscreteMemoryZones[i][0];
                var descriptorForAmplitude = rawCycleAmplitudeNormalized.DiscreteMemoryZones[i];
                if (descriptorForAscan.SampleQuantity != descriptorForAmplitude.Count)
                {
                    Exceptions.ThrowDescriptorAndCycleDataDiffers("ascanNormalizedAmplitudes.SampleQuantity");
                }
                if (descriptorForAscan.SampleCapacity != descriptorForAmplitude.Capacity)
                {
                    Exceptions.ThrowDescriptorAndCycleDataDiffers("ascanNormalizedAmplitudes.SampleCapacity");
                }
            }
        }

        /// <summary>
        /// For C-scan data only the number of zones is compared.
        /// </summary>
        private static void CscanDataValidation(IMemoryZoneCollection<CscanDescriptor> cscanDescriptors, IMemoryZoneCollection<RawCScan> rawCycleCscanData)
        {
            RequireNotNull(cscanDescriptors);
            RequireNotNull(rawCycleCscanData);
            if (cscanDescriptors.DiscreteMemoryZones.Count != rawCycleCscanData.DiscreteMemoryZones.Count)
            {
                Exceptions.ThrowDescriptorAndCycleDataDiffers("CscanData");
            }
        }

        /// <summary>
        /// Follows the same pattern for TFM columns: one TfmColumnDescriptor per zone, whose
        /// PointQuantity and PointCapacity must equal the Count and Capacity of the matching
        /// normalized amplitude zone. There is no early return, so an empty descriptor requires
        /// zero data zones.
        /// </summary>
        private static void TfmDataValidation(IMemoryZoneCollection<TfmColumnDescriptor> tfmColumnDescriptor, IMemoryZoneCollection<float> rawCycleAmplitudeNormalized, IMemoryZoneCollection<TFMColumn> rawCycleTFMColumnData)
        {
            RequireNotNull(rawCycleAmplitudeNormalized);
            RequireNotNull(rawCycleTFMColumnData);
            RequireNotNull(tfmColumnDescriptor);
            if (tfmColumnDescriptor.DiscreteMemoryZones.Count != rawCycleTFMColumnData.DiscreteMemoryZones.Count)
            {
                Exceptions.ThrowDescriptorAndCycleDataDiffers("TFMColumnData");
            }

            if (tfmColumnDescriptor.DiscreteMemoryZones.Count != rawCycleAmplitudeNormalized.DiscreteMemoryZones.Count)
            {
                Exceptions.ThrowDescriptorAndCycleDataDiffers("TfmAmplitudeNormalized");
            }
            for (int i = 0; i<tfmColumnDescriptor.DiscreteMemoryZones.Count; i++)
            {
                if (tfmColumnDescriptor.DiscreteMemoryZones[i].Count != 1)
                {
                    Exceptions.ThrowUnexpectedError("TfmColumnDescriptor.DiscreteMemoryZones[i].Count != 1");
                }
                var descriptorForTfmColumn = tfmColumnDescriptor.DiscreteMemoryZones[i][0];
                var descriptorForAmplitude = rawCycleAmplitudeNormalized.DiscreteMemoryZones[i];
                if (descriptorForTfmColumn.PointQuantity != descriptorForAmplitude.Count)
                {
                    Exceptions.ThrowDescriptorAndCycleDataDiffers("TfmNormalizedAmplitudes.PointQuantity");
                }
                if (descriptorForTfmColumn.PointCapacity != descriptorForAmplitude.Capacity)
                {
                    Exceptions.ThrowDescriptorAndCycleDataDiffers("TfmNormalizedAmplitudes.PointCapacity");
                }
            }
        }

        /// <summary>
        /// Each pass clears the lowest set bit, so the loop runs once per set bit: 0b1011 becomes
        /// 0b1010, then 0b1000, then 0, giving 3.
        /// </summary>
        private static UInt64 CountBits(UInt64 mask)
        {
            UInt64 counter = 0;
            while (mask != 0)
            {
                // strips the last bit which is 1. https://www.geeksforgeeks.org/count-set-bits-in-an-integer/
                mask = mask & (mask - 1);
                counter++;
            }
            return counter;
        }

        /// <summary>
        /// The exception's parameter name is the static type name, not the variable name. Generic
        /// collections all report names such as IMemoryZoneCollection`1, so several checks can give
        /// the same name.
        /// </summary>
        private static void RequireNotNull<T>(T patente) where T : class
        {
            if(patente == null)
            {
                throw new ArgumentNullException(typeof(T).Name);
            }
        }

        private static class Exceptions
        {
            /// <summary>
            /// Produces messages such as "RawDescriptor And RawCycleData Differs for
            /// Encoders.Count!".
            /// </summary>
            public static void ThrowDescriptorAndCycleDataDiffers(string argument)
            {
                throw new InvalidDataException("RawDescriptor And RawCycleData Differs for " + argument + "!");
            }

            public static void ThrowUnexpectedError(string argument)
            {
                throw new InvalidOperationException("Unexpected error: " + argument);
            }
        }


    }
}
