/*
 * Declares P/Invoke entry points into a native library for HDF5 ultrasound files. Open or Create
 * returns an IntPtr handle, which is passed to every other call and released by Close. Reads and
 * writes address one cell by scan and index coordinates. They take raw pointers plus element
 * counts, so callers must pin buffers holding at least that many elements for the whole call.
 * Filenames are marshalled as ANSI with best-fit mapping off, so a character with no ANSI
 * equivalent throws instead of being silently replaced.
 */
using System;
using System.Runtime.InteropServices;
using Minoza.DataComponent.RawData;

namespace Minoza.DataAbstraction.RawCycleFile.Hdf5
{
    internal static class Hdf5Ultrasound
    {
        const string DllFilename = "Hdf5Ultrasound.dll";

        [DllImport(DllFilename, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        internal static extern IntPtr Open([MarshalAs(UnmanagedType.LPStr)] string filename, bool isReadOnly); 

        [DllImport(DllFilename, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        internal static extern IntPtr Create([MarshalAs(UnmanagedType.LPStr)] string filename, bool isOverWritten); 
        
        [DllImport(DllFilename)]
        internal static extern void Close(IntPtr h5file);

        /// <summary>
        /// Each descriptor array arrives as a pointer plus a count; a zero count tells the native
        /// side that array is absent, whatever the pointer.
        /// </summary>
        [DllImport(DllFilename)]
        internal static unsafe extern void Initialize(IntPtr h5file, int ascanDataChunkSize, int cscanDataChunkSize, AscanDescriptor* ascanDescriptors, int ascanDescriptorCount, CscanDescriptor* cscanDescriptors, int cscanDescriptorCount, TfmColumnDescriptor* tfmColumnDescriptors, int tfmColumnDescriptorCount, DigitalInputDescriptor* digitalInputDescriptors, int digitalInputDescriptorCount, uint* encodersDescriptors, int encodersDescriptorCount);

        [DllImport(DllFilename)]
        internal static extern void SetPatchSize(IntPtr h5File, long scanCellCount, long indexCellCount);

        [DllImport(DllFilename)]
        internal static unsafe extern void WriteAScanAt(IntPtr h5file, long scanCell, long indexCell, short* ascanData, int ascanDataCount); 
        
        [DllImport(DllFilename)]
        internal static unsafe extern void WriteAScanMetadataAt(IntPtr h5file, long scanCell, long indexCell, RawAScan* ascanData, int ascanMetadataCount); 
        
        [DllImport(DllFilename)]
        internal static unsafe extern void WriteCScanAt(IntPtr h5file, long scanCell, long indexCell, RawCScan* ascanData, int cscanDataCount); 
        
        /// <summary>
        /// A bool return without MarshalAs is marshalled as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport(DllFilename)]
        internal static unsafe extern bool ReadAScanAt(IntPtr h5file, long scanCell, long indexCell, short* ascanData, int ascanDataCount);

        [DllImport(DllFilename)]
        internal static unsafe extern bool ReadAScanMetadataAt(IntPtr h5file, long scanCell, long indexCell, RawAScan* ascanData, int ascanMetadataCount);

        [DllImport(DllFilename)]
        internal static unsafe extern bool ReadCScanAt(IntPtr h5file, long scanCell, long indexCell, RawCScan* ascanData, int cscanDataCount);

        [DllImport(DllFilename)]
        internal static extern void Save(IntPtr h5file);

        /// <summary>
        /// ReadDescriptors takes no lengths, so the arrays passed to it must hold at least the
        /// counts returned here and by GetCscanDescriptorCount.
        /// </summary>
        [DllImport(DllFilename)]
        internal static extern ulong GetAscanDescriptorCount(IntPtr h5file);

        [DllImport(DllFilename)]
        internal static extern ulong GetCscanDescriptorCount(IntPtr h5file);

        [DllImport(DllFilename)]
        internal static unsafe extern void ReadDescriptors(IntPtr h5File, AscanDescriptor* ascanDescriptors, CscanDescriptor* cscanDescriptors);

    }
}
