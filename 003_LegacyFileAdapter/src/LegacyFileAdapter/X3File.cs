/*
 * Copies the records of a legacy data file into a raw cycle file. WriteData sizes the destination
 * patch from the setup's data area and opens the source through the static LegacyFileReader, which
 * keeps the file open between calls. It reuses one RawCycleDataImpl for every record.
 * OpenInputFile must precede GetCycleSize and the reads, and CloseInputFile ends the sequence.
 */
using Minoza.DataComponent;
using Minoza.DataLayerToolbox.RAWCycleData.File;
using Minoza.FileAccess;
using X3File = Minoza.DataAbstraction.RawCycleFile.OdatFile;

namespace LegacyFileAdapter
{
    public partial class X3FileWriter
    {
        public static unsafe void WriteData(string sourceFileName, X3File destinationX3File, Setup setup)
        {
            // A-Scan Size
            var dataAreaSetup = setup.Business.DataAreaSetup;
            // Counts samples inclusive of both ends: ScanStart 0, ScanEnd 100 and ScanResolution
            // 0.5 give 200 + 1 = 201. Math.Round rounds halves to even, so a quotient of 10.5
            // gives 10 + 1 = 11.
            var aScanSize = (long)System.Math.Round((dataAreaSetup.ScanEnd - dataAreaSetup.ScanStart) / dataAreaSetup.ScanResolution) + 1;
            var cycleCount = Technology2CycleCount(setup.Business);

            if (cycleCount == 2)
            {
                // B-Scan Size
                var bScanSize = (long)System.Math.Round((dataAreaSetup.IndexEnd - dataAreaSetup.IndexStart) / dataAreaSetup.IndexResolution) + 1;

                destinationX3File.SetPatchSize(new Minoza.DataComponent.RawCycleStream.Size(aScanSize, bScanSize));
            }
            else
            {
                destinationX3File.SetPatchSize(new Minoza.DataComponent.RawCycleStream.Size(aScanSize));
            }

            LegacyFileReader.OpenInputFile(
                ConversionTools.ToWString(sourceFileName),
                setup.Model.GeneralDisplay.PercentageMode);

            var data = new RawCycleDataImpl();

            var cycleSize = LegacyFileReader.GetCycleSize();
            CopyDescriptor(GetDataDescriptor(cycleSize), data.Descriptor, cycleSize, cycleCount);
            InitializeCycleData(data, cycleSize);
            InitializeGates(data);
            for (var cycleIndex = 0; cycleIndex < cycleCount; cycleIndex++)
            {
                InitializeCycle(data, cycleIndex);
            }

            data.PreAllocateMemory(data.Descriptor);
            // The body runs before the first end-of-file check, so one record is read even when
            // the input holds none.
            do
            {
                ReadCycleHeader(data);
                ReadCycleData(data);
                ReadCycleGates(data);

                if (cycleCount == 2)
                {
                    // Cycle 0 supplies the B-scan coordinate and cycle 1 the A-scan coordinate,
                    // both in index units. Counts other than 1 or 2 append records with WriteNext
                    // instead.
                    int bScanPosition = GetCyclePosition(data, 0);
                    int aScanPosition = GetCyclePosition(data, 1);

                    var position = new Position(bScanPosition, aScanPosition, PositionUnitType.Index);
                    destinationX3File.WriteAt(position, data);
                }
                else if (cycleCount == 1)
                {
                    var position = new Position(GetCyclePosition(data, 0), PositionUnitType.Index);
                    destinationX3File.WriteAt(position, data);
                }
                else
                {
                    destinationX3File.WriteNext(data);
                }
            }
            while (!LegacyFileReader.IsEndOfFile());

            LegacyFileReader.CloseInputFile();
        }
    }
}
