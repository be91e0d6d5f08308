// Stand-in for the legacy RDTIFF file library (device side), which can't be had. The real library reads the binary
// RDTIFF setup and data files of the earlier instruments; this stand-in reads, for real, a plain text format of its own
// that holds the same values:
//
//   RDTIFF 1                                   first line
//   <field> = <value>                          the setup header: a field of tagSetup each (enumerations by name or
//   Gate = <gate> <measurement> <peak> <threshold> <geometry>   number); one Gate line per gate; Preview in hex
//   [Cycles]                                   data files only, then one line per cycle:
//   <scan> <index> : <amplitudes in %, AscanPoints of them> : <amplitude %> <time µs> for gates A, B, I ("- -": none)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Rdtiff;

/// <summary>
/// Reads legacy setup and data files: the setup header, then the cycles of the input file one after the other.
/// One input file is open at a time.
/// </summary>
public static class LegacyFileReader
{
    private const string Signature = "RDTIFF 1";
    private const string CyclesLine = "[Cycles]";
    private static readonly tagEGate[] CycleGates = { tagEGate.GATE_A, tagEGate.GATE_B, tagEGate.GATE_I };

    private static tagSetup _setup;
    private static double _percentageMode;
    private static string[] _cycleLines;
    private static int _nextCycle;
    private static short[] _samples;
    private static Dictionary<tagEGate, tagGateResult> _gates;

    /// <summary>
    /// Reads the setup header of a legacy setup or data file.
    /// </summary>
    public static tagSetup ReadSetup(string fileName)
    {
        string[] lines = File.ReadAllLines(fileName);
        if (lines.Length == 0 || lines[0].Trim() != Signature)
        {
            throw new InvalidDataException($"{Path.GetFileName(fileName)} is not a legacy file.");
        }

        var setup = new tagSetup();
        foreach (string line in lines.Skip(1).TakeWhile(l => l.Trim() != CyclesLine).Where(l => l.Trim().Length > 0))
        {
            int equal = line.IndexOf('=');
            string name = equal < 0 ? line.Trim() : line.Substring(0, equal).Trim();
            string value = equal < 0 ? string.Empty : line.Substring(equal + 1).Trim();
            if (name == "Gate")
            {
                string[] parts = value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                setup.Gates.Add(new tagGate
                {
                    Gate = Parse<tagEGate>(parts[0]),
                    MeasurementMode = Parse<tagEGateMeasurementMode>(parts[1]),
                    PeakMode = Parse<tagEGatePeakMode>(parts[2]),
                    ThresholdType = Parse<tagFblUTGate_enumThresholdType>(parts[3]),
                    Geometry = Parse<tagEGateGeometry>(parts[4])
                });
            }
            else if (name == "Preview")
            {
                setup.Preview = Enumerable.Range(0, value.Length / 2).Select(i => Convert.ToByte(value.Substring(2 * i, 2), 16)).ToArray();
            }
            else
            {
                var field = typeof(tagSetup).GetField(name) ?? throw new InvalidDataException($"Unknown setup value {name}.");
                field.SetValue(setup, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value)
                                                             : Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
            }
        }

        return setup;
    }

    /// <summary>
    /// Opens a legacy data file to read its cycles; amplitudes are read as samples of 0 to <see cref="short.MaxValue"/>
    /// over 0 to <paramref name="percentageMode"/> percent.
    /// </summary>
    public static void OpenInputFile(string fileName, double percentageMode)
    {
        _setup = ReadSetup(fileName);
        _percentageMode = percentageMode;
        _cycleLines = File.ReadAllLines(fileName).SkipWhile(l => l.Trim() != CyclesLine).Skip(1).Where(l => l.Trim().Length > 0).ToArray();
        _nextCycle = 0;
        _samples = new short[_setup.AscanPoints];
        _gates = new Dictionary<tagEGate, tagGateResult>();
    }

    /// <summary>
    /// The count of samples of the A-scan of a cycle.
    /// </summary>
    public static int GetCycleSize()
    {
        return _setup.AscanPoints;
    }

    /// <summary>
    /// The amplitude range the input file was opened with, in percent.
    /// </summary>
    public static double GetAmplitudeRange()
    {
        return _percentageMode;
    }

    /// <summary>
    /// The start of the A-scans, in seconds.
    /// </summary>
    public static double GetAscanStart()
    {
        return _setup.AscanStart * 1e-6;
    }

    /// <summary>
    /// The end of the A-scans, in seconds.
    /// </summary>
    public static double GetAscanEnd()
    {
        return (_setup.AscanStart + _setup.AscanRange) * 1e-6;
    }

    /// <summary>
    /// Reads the next cycle and returns its header; its samples and gates are read next.
    /// </summary>
    public static tagCycleHeader ReadCycleHeader()
    {
        if (IsEndOfFile())
        {
            throw new EndOfStreamException("The legacy file holds no more cycles.");
        }

        string[] parts = _cycleLines[_nextCycle].Split(':');
        int[] position = parts[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
        double[] amplitudes = parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(ParseDouble).ToArray();
        if (amplitudes.Length != _samples.Length)
        {
            throw new InvalidDataException($"Cycle {_nextCycle} holds {amplitudes.Length} samples instead of {_samples.Length}.");
        }

        for (int i = 0; i < amplitudes.Length; i++)
        {
            _samples[i] = ToSample(amplitudes[i]);
        }

        string[] gates = parts[2].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < CycleGates.Length; i++)
        {
            bool detected = gates[2 * i] != "-";
            _gates[CycleGates[i]] = new tagGateResult
            {
                Detected = detected,
                Amplitude = detected ? ToSample(ParseDouble(gates[2 * i])) : (short)0,
                Time = detected ? ParseDouble(gates[2 * i + 1]) * 1e-6 : 0.0
            };
        }

        return new tagCycleHeader { CycleNumber = _nextCycle++, ScanPosition = position[0], IndexPosition = position[1] };
    }

    /// <summary>
    /// Copies the samples of the A-scan of the cycle read into <paramref name="samples"/>.
    /// </summary>
    public static void ReadCycleData(short[] samples)
    {
        Array.Copy(_samples, samples, _samples.Length);
    }

    /// <summary>
    /// What <paramref name="gate"/> measured in the cycle read.
    /// </summary>
    public static tagGateResult ReadCycleGate(tagEGate gate)
    {
        return _gates[gate];
    }

    /// <summary>
    /// True when every cycle of the input file was read.
    /// </summary>
    public static bool IsEndOfFile()
    {
        return _nextCycle >= _cycleLines.Length;
    }

    /// <summary>
    /// Closes the input file.
    /// </summary>
    public static void CloseInputFile()
    {
        _setup = null;
        _cycleLines = null;
        _samples = null;
        _gates = null;
    }

    private static T Parse<T>(string value)
    {
        return (T)Enum.Parse(typeof(T), value);
    }

    private static double ParseDouble(string value)
    {
        return double.Parse(value, CultureInfo.InvariantCulture);
    }

    private static short ToSample(double percent)
    {
        return (short)Math.Round(Math.Max(0.0, Math.Min(1.0, percent / _percentageMode)) * short.MaxValue);
    }
}
