using System;
using System.IO;
using System.Linq;
using Minoza.Example;
using Xunit;

namespace Minoza.Tests
{
    /// <summary>
    /// The calibrations (M20-M24) through the model the start creates: each command's measurements come from the cycles
    /// the engine stand-in produces on a calibration block.
    /// </summary>
    [Collection("Model")]
    public class CalibrationTests
    {
        /// <summary>
        /// Each calibration gets a new folder, so the files of one run never meet another's.
        /// </summary>
        private static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), "minoza-tests", Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void M20_EncoderCalibratedFromTheDistanceMovedAndTheStepsCounted()
        {
            // 5000 steps over 250 mm give 20 steps/mm, and the negative step count gives the
            // Backward polarity. The distance of 50000000 mm is refused because it goes past the
            // minimum resolution.
            var lines = ModelJobsCalibration.CalibrateEncoder(NewFolder(), 250, -5000);

            Assert.Contains("moved 250 mm (can calibrate True): Success, now 20 steps/mm, polarity Backward", lines);
            Assert.Contains(lines, line => line.StartsWith("moved 50000000 mm: MinimumResolutionExceeded"));
            Assert.Contains("back to acquisition: calibrating False", lines);
            // The encoder, read after the return to acquisition, keeps the calibrated resolution.
            Assert.Equal("Encoder 1 after the calibration: 20 steps/mm", lines.Last());
        }

        [Fact]
        public void M21_VelocityAndWedgeDelayFoundFromTheBlocksEchoes()
        {
            var lines = ModelJobsCalibration.CalibrateVelocityAndWedgeDelay(NewFolder(), 3100, 4, 25, 50);

            // The block's velocity and the wedge's delay, to the A-scan's sampling.
            Assert.Contains("  grabbed: gate A Success, gate I Success; velocity found 3097 m/s; velocity 3097 m/s, wedge delay 4.012 us", lines);
            // Accepting a second time over a calibrated group is refused until the group is reset.
            Assert.Contains("  accepted again: refused, Cannot accept calibration over a calibrated group. Reset first.", lines);
            Assert.Contains("  grabbed: gate A Success, gate B Success; velocity found 3097 m/s", lines);
            Assert.Contains("  calibrated over the beams: Success; velocity 3097 m/s, wedge delay 4.012 us", lines);
            // Each of the three calibrations ends back in acquisition.
            Assert.Equal(3, lines.Count(line => line == "back to acquisition: calibrating False"));
        }

        [Fact]
        public void M22_SensitivityGainsAndTcgPointsBringTheEchoesToTheReference()
        {
            var lines = ModelJobsCalibration.CalibrateSensitivityAndTcg(NewFolder(), new[] { Tuple.Create(25.0, 5.0), Tuple.Create(50.0, 4.0), Tuple.Create(75.0, 3.0) });

            // After acceptance, every beam carries the same gain.
            Assert.Contains("  accepted: calibrated True; beam gains 4.2 4.2 4.2 4.2 4.2 4.2 4.2 4.2 ... dB", lines);
            // Gates set in sound path keep their value (they are programmed in tenths of nanoseconds).
            Assert.Contains("  gate A 70 mm + 10 mm: Success, point added True, curve 0:0 25.05:0 49.93:2 74.98:4.3", lines);
            // No echo in the gate: no point.
            Assert.Contains("  gate A 145 mm + 10 mm: Success, point added False, curve 0:0 25.05:0 49.93:2 74.98:4.3", lines);
            // The TCG is accepted with the points found in the gates that held an echo.
            Assert.Contains("  accepted: calibrated True", lines);
            // The calibrated points fall on the A-scan's ultrasound axis (0 to 98.9 mm of sound path) at the reflectors' places.
            Assert.Contains("sizing Tcg, acquisition, layout 'ACS': the A-scan's TCG curve, visible True, 4 point(s) at (0, 0) (0.2533, -0.0003) (0.505, 0.0202) (0.7582, 0.0434) " +
                            "of the ultrasound and amplitude axes, reference line at 1.6", lines);
        }

        [Fact]
        public void M23_DacPointsAndDgsCurveReachTheAscan()
        {
            var lines = ModelJobsCalibration.CalibrateDacAndDgs(NewFolder(), "C5-12.7,CW-45S", 3, 2,
                new[] { Tuple.Create(25.0, 35.0), Tuple.Create(50.0, 30.0), Tuple.Create(75.0, 25.0) });

            // The sizing types are offered once each.
            Assert.Contains("sizing calibrations: None, Dac, Tcg, Dgs", lines);
            // The gate at 145 mm finds no echo, so the three points found before are kept
            // unchanged.
            Assert.Contains("  gate A 145 mm + 10 mm: point added False, points 15.46 us:0.866 30.82 us:0.733 46.28 us:0.623", lines);
            Assert.Contains("  the A-scan of layout ACC shows the Dac curve, 3 points (ultrasound, amplitude axis ratios) (0.309, 0.693) (0.616, 0.586) (0.926, 0.499)", lines);
            // The DGS refuses an echo off the reference amplitude; set to reference brings it there (not twice as high).
            Assert.Contains("  refused: the echo is not within 5 % of the reference amplitude", lines);
            // Set to reference brings the echo to the reference amplitude; a second accept attempt
            // then becomes possible.
            Assert.Contains("  set to reference, 1.2 dB: can accept True", lines);
            Assert.Contains("  accepted: DGS calibrated True, reference gain 0 dB", lines);
            Assert.Contains(lines, line => line.StartsWith("  the A-scan of layout AC shows the Dgs curve, 6 points"));
            // The DAC and the DGS each end back in acquisition.
            Assert.Equal(2, lines.Count(line => line == "back to acquisition: calibrating False"));
        }

        [Fact]
        public void M24_CalibrationPutsTheStateBackSetsToReferenceAndTofdCalibratesFromTheCursors()
        {
            var lines = ModelJobsCalibration.CalibrationStateAndTofd(NewFolder(), "C5-12.7,CW-45S", Tuple.Create(25.0, 35.0), Tuple.Create(50.0, 30.0), 40, 20, 22, 30.5);

            Assert.Contains(lines, line => line.StartsWith("DAC calibration started, during: gain 0 dB, correction half path"));
            // Only one calibration may run at a time.
            Assert.Contains("DGS calibration started meanwhile: refused, Cannot start two calibration at the same time.", lines);
            // Set to reference reads the peak of the echo in gate A: the point is at the reference amplitude.
            Assert.Contains("  point added True: 15.46 us:0.995", lines);
            Assert.Contains("gate A on the echo at 50 mm, envelope kept: point added True: 15.46 us:0.995 30.82 us:0.995", lines);
            // With the envelope kept, the second point reads the same peak as the first (0.995).
            // With the envelope cleared, it reads its own echo (0.841).
            Assert.Contains("  envelope cleared: point added True: 15.46 us:0.995 30.82 us:0.841", lines);
            Assert.Contains(lines, line => line.StartsWith("after: gain 1.2 dB, correction true depth"));
            // TOFD: the cursors (mm of half path) against the lateral wave and back wall of the probe separation and thickness.
            Assert.Contains("  wedge delay 1.235 us, velocity 3240 m/s, ultrasound cursors 22 and 30.5 mm", lines);
            Assert.Contains(lines, line => line.StartsWith("  wedge delay and velocity calibrated") && line.EndsWith("velocity 3157.8"));
            // The last TOFD attempt, with the cursors that follow, fails.
            Assert.Equal("  wedge delay and velocity calibration failed", lines.Last());
        }
    }
}
