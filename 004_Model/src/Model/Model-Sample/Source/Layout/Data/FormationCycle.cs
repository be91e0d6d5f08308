/*
 * Turns an A-scan formation into one palette-colored line collection per leg key, stored under
 * that key cast to int, plus x and y axes to draw them on. The constructor picks the y axis from
 * the correction level of the first leg. The x axis is the formation's angle-corrected surface
 * axis, unless a horizontal axis is given, which is then wrapped for meter units. UpdateSource
 * either rebuilds all collections when the leg count changes or feeds the new formation to each
 * existing collection through a kept enumerator, and then refreshes the adapted axes. The
 * enumerator and any wrapped axis sit in a disposable composite that Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Data;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Unit;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Data;
using Minoza.Model.Layout.Axes;

namespace Minoza.Model.Layout.Data
{
    internal class FormationCycle : IFormationCycle, IDisposable
    {
        private readonly CovariantDictionary<int, ITwoDimensionalLineWithPaletteCollection, IUpdatableTwoDimensionalLineWithPaletteCollection> _lineSegmentCollections;
        private readonly BusinessAxisAdapter _xAxisAdapter;
        private readonly BusinessAxisAdapter _yAxisAdapter;
        /// <summary>
        /// Reads, from each later formation, the same kind of depth axis the constructor chose for
        /// the first one, so the y axis keeps following one correction level.
        /// </summary>
        private readonly Func<IAScanFormation, IReadOnlyAxis> _businessAxisAccessor;

        private readonly UltrasoundPositionCorrectionLevel _correctionLevel;
        /// <summary>
        /// Selects multi-segment collections when true and single-line collections when false.
        /// </summary>
        private readonly bool _useLegs;
        private readonly float _amplitudePaletteStart;
        private readonly float _amplitudePaletteEnd;

        /// <summary>
        /// Holds the converted horizontal axis and the current line enumerator; it is null after
        /// Dispose.
        /// </summary>
        private DisposableComposite _disposableComposite;

        /// <summary>
        /// Enumerator over the collection values, reset and reused on each update instead of being
        /// obtained again.
        /// </summary>
        private IEnumerator<IUpdatableTwoDimensionalLineWithPaletteCollection> _updatableLineEnumerator;

        public float PercentageMode { get; }

        public IReadOnlyDictionary<int, ITwoDimensionalLineWithPaletteCollection> LineCollections => _lineSegmentCollections;

        public IAxis XAxis { get; }
        public IAxis YAxis { get; }

        public FormationCycle(IAScanFormation aScanFormation, Model.Layout.Axes.IAxis horizontalAxis, float percentageMode, bool useLegs, float amplitudePaletteStart, float amplitudePaletteEnd)
        {
            _useLegs = useLegs;
            _amplitudePaletteStart = amplitudePaletteStart;
            _amplitudePaletteEnd = amplitudePaletteEnd;
            PercentageMode = percentageMode;
            _disposableComposite = new DisposableComposite();

            if (horizontalAxis == null)
            {
                // Without a horizontal axis, the x axis follows the surface axis and is updated on
                // each UpdateSource. With one, _xAxisAdapter stays null and updates leave the x
                // axis alone.
                _xAxisAdapter = new BusinessAxisAdapter(aScanFormation.AngleCorrectedSurfaceAxis);
                XAxis = _xAxisAdapter;
            }
            else
            {
                // The given horizontal axis is wrapped for meter units, and the wrapper is
                // registered so Dispose releases it.
                var convertedHorizontalAxis = new UnitConvertibleAxis(horizontalAxis, UnitType.Meter);
                _disposableComposite.Add(convertedHorizontalAxis);
                XAxis = convertedHorizontalAxis;
            }

            // The first leg's correction level fixes which depth axis is the y axis for the life
            // of the cycle.
            _correctionLevel = aScanFormation.ElementAt(0).CorrectionLevel;
            switch (_correctionLevel)
            {
                case UltrasoundPositionCorrectionLevel.VolumeCorrected:
                    _yAxisAdapter = new BusinessAxisAdapter(aScanFormation.VolumeDepthAxis);
                    _businessAxisAccessor = formation => formation.VolumeDepthAxis;
                    break;
                case UltrasoundPositionCorrectionLevel.AngleCorrected:
                    _yAxisAdapter = new BusinessAxisAdapter(aScanFormation.AngleCorrectedDepthAxis);
                    _businessAxisAccessor = formation => formation.AngleCorrectedDepthAxis;
                    break;
                case UltrasoundPositionCorrectionLevel.Uncorrected:
                    _yAxisAdapter = new BusinessAxisAdapter(aScanFormation.HalfPathDistanceAxis);
                    _businessAxisAccessor = formation => formation.HalfPathDistanceAxis;
                    break;
            }

            YAxis = _yAxisAdapter;

            // The formation's leg count is used as the initial capacity.
            _lineSegmentCollections = new CovariantDictionary<int, ITwoDimensionalLineWithPaletteCollection, IUpdatableTwoDimensionalLineWithPaletteCollection>(aScanFormation.Count);

            CreateLineSegmentCollections(aScanFormation, _lineSegmentCollections);
        }

        public void UpdateSource(IAScanFormation aScanFormation)
        {
            // A change in leg count rebuilds every collection. The old enumerator is removed from
            // the composite before Clear, and CreateLineSegmentCollections registers a new one.
            if (aScanFormation.Count != _lineSegmentCollections.Count)
            {
                _disposableComposite.Remove(_updatableLineEnumerator);
                _lineSegmentCollections.Clear();
                CreateLineSegmentCollections(aScanFormation, _lineSegmentCollections);
            }
            else
            {
                // With the same count, the existing collections are updated in place, each
                // receiving the whole formation.
                _updatableLineEnumerator.Reset();

                while (_updatableLineEnumerator.MoveNext())
                {
                    _updatableLineEnumerator.Current?.UpdateSource(aScanFormation);
                }
            }

            // Only the adapter built from the surface axis is updated; a wrapped horizontal axis
            // is not changed here.
            _xAxisAdapter?.Update(aScanFormation.AngleCorrectedSurfaceAxis);
            // Uses the depth axis kind chosen at construction, even if the new formation's legs
            // report a different correction level.
            _yAxisAdapter.Update(_businessAxisAccessor(aScanFormation));
        }

        public void Dispose()
        {
            _disposableComposite?.Dispose();
            _disposableComposite = null;
        }

        private void CreateLineSegmentCollections(IAScanFormation aScanFormation, CovariantDictionary<int, ITwoDimensionalLineWithPaletteCollection, IUpdatableTwoDimensionalLineWithPaletteCollection> destinationDictionary)
        {
            // Both branches create one collection per leg key, passing the key, percentage mode,
            // formation and palette bounds.
            if (_useLegs)
            {
                foreach (var legIndex in aScanFormation.Keys)
                {
                    var lineSegmentCollection = new TwoDimensionalLineWithPaletteCollection(legIndex, PercentageMode, aScanFormation, _amplitudePaletteStart, _amplitudePaletteEnd);
                    destinationDictionary.Add((int) legIndex, lineSegmentCollection);
                }
            }
            else
            {
                foreach (var legIndex in aScanFormation.Keys)
                {
                    var lineSegmentCollection = new TwoDimensionalLineWithPaletteCollectionSingleLine(legIndex, PercentageMode, aScanFormation, _amplitudePaletteStart, _amplitudePaletteEnd);
                    destinationDictionary.Add((int) legIndex, lineSegmentCollection);
                }
            }

            // The enumerator is taken after filling so it covers the new values, and it is
            // registered for disposal.
            _updatableLineEnumerator = _lineSegmentCollections.Values.GetEnumerator();
            _disposableComposite.Add(_updatableLineEnumerator);
        }

        /// <summary>
        /// A null formation is invalid, and one with zero or one leg is valid. Otherwise it is
        /// valid only when every leg has the same correction level. For example, levels Angle,
        /// Angle, Volume give false on the third leg.
        /// </summary>
        private static bool IsFormationValid(IAScanFormation aScanFormation)
        {
            if (aScanFormation == null)
            {
                return false;
            }

            if (aScanFormation.Count <= 1)
            {
                return true;
            }

            UltrasoundPositionCorrectionLevel? formationCorrectionLevel = null;

            foreach (var legData in aScanFormation.Values)
            {
                if (formationCorrectionLevel == null)
                {
                    formationCorrectionLevel = legData.CorrectionLevel;
                }
                else if (formationCorrectionLevel != legData.CorrectionLevel)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compatible means valid and with a first leg at the correction level this cycle was built
        /// for.
        /// </summary>
        private bool IsFormationCompatible(IAScanFormation aScanFormation)
        {
            if (!IsFormationValid(aScanFormation))
            {
                return false;
            }

            var firstLegData = aScanFormation.ElementAt(0);
            return _correctionLevel == firstLegData.CorrectionLevel;
        }
    }
}
