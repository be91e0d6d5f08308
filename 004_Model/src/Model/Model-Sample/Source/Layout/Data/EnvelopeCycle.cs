/*
 * Builds two-dimensional plot series from multi-context C-scan envelope data. Each entry's context
 * key becomes an x value and its C-scan values become the y values. The constructor fixes the
 * layout from the first data it receives. With a depth axis, only the envelope series exists and
 * its y bounds come from that axis. Without one, an uncorrected envelope series and a source
 * C-scan series are added, and each series gets percentageMode / 100 as a multiplier. UpdateSource
 * then refreshes the x axis, x values, y bounds and y values of every existing series from new
 * data.
 */
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Data;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Data;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Display.Colors;

namespace Minoza.Model.Layout.Data
{
    internal class EnvelopeCycle : ITwoDimensionalCycle
    {
        /// <summary>
        /// Keys of the series in DataSets, also passed to each series as its Id; identifiers 1 and
        /// 2 appear only when no depth axis was given.
        /// </summary>
        private const int EnvelopeIdentifier = 0;
        private const int UncorrectedEnvelopeIdentifier = 1;
        private const int SourceCScanIdentifier = 2;

        /// <summary>
        /// Filled once in the constructor and never changed afterwards, so the set of keys stays
        /// fixed for the life of the cycle.
        /// </summary>
        private readonly Dictionary<int, ITwoDimensionalDataSet> _dataSets;
        /// <summary>
        /// Index axis from the first to the last context key; it is created once and its bounds are
        /// changed in place by UpdateSource.
        /// </summary>
        private readonly StandaloneAxis _contextAxis;

        private readonly TwoDimensionalDataSet _envelopeDataSet;
        private readonly TwoDimensionalDataSet _uncorrectedEnvelopeDataSet;
        private readonly TwoDimensionalDataSet _sourceCScanDataSet;

        /// <summary>
        /// Lists kept across updates that hold the latest C-scan values of each series; the
        /// uncorrected and source lists stay null when a depth axis is given.
        /// </summary>
        private readonly CScanDataList _envelopeCScanValues;
        private readonly CScanDataList _uncorrectedCScanValues;
        private readonly CScanDataList _sourceCScanValues;

        private readonly Axes.IAxis _depthAxis;
        /// <summary>
        /// Decides both where the y bounds come from and whether the two extra series exist.
        /// </summary>
        private readonly bool _usePositionsForYAxis;

        public IReadOnlyDictionary<int, ITwoDimensionalDataSet> DataSets => _dataSets;

        public EnvelopeCycle(IMultiContextCScanEnvelopeData multiContextCScanDataEnvelope, float percentageMode, Axes.IAxis depthAxis)
        {
            _dataSets = new Dictionary<int, ITwoDimensionalDataSet>();
            _depthAxis = depthAxis;
            _usePositionsForYAxis = depthAxis != null;

            // Example: percentageMode 80 gives 0.8; with a depth axis the multiplier is 1 whatever
            // percentageMode is.
            var rangeMultiplier = _usePositionsForYAxis ? 1.0f : percentageMode / 100f;

            // The first key is taken as the start and the last as the end, so keys 3 to 10 give an
            // index axis from 3 to 10; the envelope data needs at least one entry for First to
            // succeed.
            var contextStart = multiContextCScanDataEnvelope.EnvelopeData.Keys.First().ToUint();
            var contextEnd = multiContextCScanDataEnvelope.EnvelopeData.Keys.Last().ToUint();
            _contextAxis = StandaloneAxis.Create(UnitType.Index, contextStart, contextEnd);

            // Only the first entry's axis supplies the y bounds, and all series share them.
            var businessCScanDataAxis = multiContextCScanDataEnvelope.EnvelopeData.Values.First().Axis;
            var businessDataYAxisStart = GetYAxisStart(businessCScanDataAxis);
            var businessDataYAxisRange = GetYAxisRange(businessCScanDataAxis);

            var xValues = multiContextCScanDataEnvelope.EnvelopeData.Keys.Select(key => (float) key.ToUint()).ToList();
            // With a depth axis the envelope uses the multi-context A-scan color; otherwise that
            // color goes to the two extra series and the envelope gets its own color.
            var envelopeColor = _usePositionsForYAxis ? UltrasoundColors.MultiContextAScanSignalColor : UltrasoundColors.EnvelopeSignalColor;
            _envelopeDataSet = new TwoDimensionalDataSet(EnvelopeIdentifier, envelopeColor,
                (float) _contextAxis.Start, (float) _contextAxis.Range, (float) businessDataYAxisStart, (float) businessDataYAxisRange, rangeMultiplier);
            _envelopeDataSet.UpdateXValues(xValues);

            _envelopeCScanValues = new CScanDataList();

            _dataSets.Add(_envelopeDataSet.Id, _envelopeDataSet);

            // The uncorrected and source series share the envelope's x range, x values, y bounds
            // and multiplier.
            if (!_usePositionsForYAxis)
            {
                _uncorrectedEnvelopeDataSet = new TwoDimensionalDataSet(UncorrectedEnvelopeIdentifier, UltrasoundColors.MultiContextAScanSignalColor,
                    (float)_contextAxis.Start, (float)_contextAxis.Range, (float)businessDataYAxisStart, (float)businessDataYAxisRange, rangeMultiplier);
                _uncorrectedEnvelopeDataSet.UpdateXValues(xValues);

                _uncorrectedCScanValues = new CScanDataList();

                _dataSets.Add(_uncorrectedEnvelopeDataSet.Id, _uncorrectedEnvelopeDataSet);

                _sourceCScanDataSet = new TwoDimensionalDataSet(SourceCScanIdentifier, UltrasoundColors.MultiContextAScanSignalColor,
                    (float)_contextAxis.Start, (float)_contextAxis.Range, (float)businessDataYAxisStart, (float)businessDataYAxisRange, rangeMultiplier);
                _sourceCScanDataSet.UpdateXValues(xValues);

                _sourceCScanValues = new CScanDataList();

                _dataSets.Add(_sourceCScanDataSet.Id, _sourceCScanDataSet);
            }
        }

        public void UpdateSource(IMultiContextCScanEnvelopeData multiContextCScanEnvelopeData)
        {
            // The x range and x values are recomputed from the new keys, so a different number of
            // contexts is handled on each update.
            var contextStart = multiContextCScanEnvelopeData.EnvelopeData.Keys.First().ToUint();
            var contextEnd = multiContextCScanEnvelopeData.EnvelopeData.Keys.Last().ToUint();
            _contextAxis.ChangeStartAndEnd(contextStart, contextEnd);
            var xValues = multiContextCScanEnvelopeData.EnvelopeData.Keys.Select(key => (float) key.ToUint()).ToList();

            _envelopeDataSet.UpdateXAxisValues((float) _contextAxis.Start, (float) _contextAxis.Range);
            _envelopeDataSet.UpdateXValues(xValues);

            // As in the constructor, the first entry's axis gives the y bounds for every series in
            // this update.
            var businessCScanDataAxis = multiContextCScanEnvelopeData.EnvelopeData.Values.First().Axis;
            var start = GetYAxisStart(businessCScanDataAxis);
            var range = GetYAxisRange(businessCScanDataAxis);

            _envelopeDataSet.UpdateYAxisValues((float)start, (float)range);

            // The new envelope values are loaded into the kept list, and that list is then handed
            // to the series as its y values.
            _envelopeCScanValues.Update(multiContextCScanEnvelopeData.EnvelopeData.Values.ToList());
            _envelopeDataSet.UpdateYValues(_envelopeCScanValues);

            if (!_usePositionsForYAxis)
            {
                _uncorrectedEnvelopeDataSet.UpdateXAxisValues((float) _contextAxis.Start, (float) _contextAxis.Range);
                _uncorrectedEnvelopeDataSet.UpdateXValues(xValues);
                _uncorrectedEnvelopeDataSet.UpdateYAxisValues((float)start, (float)range);
                // The uncorrected and source series read their own parts of the input but reuse
                // the x values and y bounds computed from the envelope data.
                _uncorrectedCScanValues.Update(multiContextCScanEnvelopeData.UncorrectedEnvelopeData.Values.ToList());
                _uncorrectedEnvelopeDataSet.UpdateYValues(_uncorrectedCScanValues);

                _sourceCScanDataSet.UpdateXAxisValues((float) _contextAxis.Start, (float) _contextAxis.Range);
                _sourceCScanDataSet.UpdateXValues(xValues);
                _sourceCScanDataSet.UpdateYAxisValues((float)start, (float)range);
                _sourceCScanValues.Update(multiContextCScanEnvelopeData.SourceCScanData.Values.ToList());
                _sourceCScanDataSet.UpdateYValues(_sourceCScanValues);
            }
        }

        /// <summary>
        /// With a depth axis, returns its start converted from its own unit into the C-scan axis
        /// unit; without one, returns the C-scan axis start as it is.
        /// </summary>
        private double GetYAxisStart(IReadOnlyAxis cScanDataAxis)
        {
            var yAxisBoundAccessor = _depthAxis?.Start;
            return yAxisBoundAccessor == null ? cScanDataAxis.Start : yAxisBoundAccessor.Value.Convert(yAxisBoundAccessor.Unit, cScanDataAxis.Unit);
        }

        /// <summary>
        /// Works like GetYAxisStart, but for the range.
        /// </summary>
        private double GetYAxisRange(IReadOnlyAxis cScanDataAxis)
        {
            var yAxisBoundAccessor = _depthAxis?.Range;
            return yAxisBoundAccessor == null ? cScanDataAxis.Range : yAxisBoundAccessor.Value.Convert(yAxisBoundAccessor.Unit, cScanDataAxis.Unit);
        }
    }
}
