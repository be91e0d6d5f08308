using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.MemoryZone;
using Minoza.DataAbstraction.RawCycleFile.Hdf5;
using Minoza.DataComponent.RawData;

namespace Minoza.DataAbstraction.RawCycleFile
{
    /// <summary>
    /// The initialization of an OVD file for writing: the layout of the cycles goes to the HDF5 writer.
    /// </summary>
    public sealed partial class OvdFile
    {
        /// <summary>
        /// Hands the descriptors of <paramref name="rawCycleData"/> to the HDF5 writer, with the A-scan samples and
        /// the C-scans of a cycle as its chunk sizes, prepares the cycle read back, and makes the file ready to write.
        /// </summary>
        private unsafe void Initialize(IRawCycleData rawCycleData)
        {
            var descriptor = rawCycleData.Descriptor;
            var ascans = Items(descriptor.AscanDescriptors);
            var cscans = Items(descriptor.CscanDescriptors);
            var tfmColumns = Items(descriptor.TfmColumnDescriptor);
            var digitalInput = descriptor.DigitalInputDescriptor;
            var encoders = Items(descriptor.EncodersDescriptor).Select(encoder => encoder.EncoderId).ToArray();

            fixed (AscanDescriptor* ascanPointer = ascans)
            fixed (CscanDescriptor* cscanPointer = cscans)
            fixed (TfmColumnDescriptor* tfmPointer = tfmColumns)
            fixed (uint* encoderPointer = encoders)
            {
                Hdf5Ultrasound.Initialize(_h5FilePtr, TotalPointCapacity(descriptor.AscanDescriptors.DiscreteMemoryZones),
                                          descriptor.CscanDescriptors.TotalCapacity, ascanPointer, ascans.Length,
                                          cscanPointer, cscans.Length, tfmPointer, tfmColumns.Length, &digitalInput, 1,
                                          encoderPointer, encoders.Length);
            }

            _writeCycleAtPosition = _writeCycleAtPosition ?? WriteWholeCycleAtPosition;
            InitializeCacheRawCycleData(rawCycleData);
            _isInitialized = true;
        }

        private static T[] Items<T>(IMemoryZoneCollection<T> zones) where T : struct
        {
            var items = new List<T>(zones.TotalCount);
            foreach (var zone in zones.DiscreteMemoryZones)
            {
                for (int i = 0; i < zone.Count; i++)
                {
                    items.Add(zone[i]);
                }
            }
            return items.ToArray();
        }
    }
}
