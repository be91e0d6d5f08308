using BaseUtil.Net.Extensions;
using Minoza.BusinessCore;
using System;
using System.Collections.Generic;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// This class observes the parameters of beams and detects change on those parameters to update
    /// list of beam scan offset values.
    /// </summary>
    internal class BeamOffsetsObserver : IDisposable
    {
        /// <summary>
        /// Stays non-null from construction until the first Dispose, which clears it so that a
        /// second Dispose call returns early.
        /// </summary>
        private IPhasedArrayConventionalContextGroup _contextGroup;

        private readonly List<double> _cellScanOffsets;

        /// <summary>
        /// Returns the list of the cells scan offsets.
        /// </summary>
        public IReadOnlyList<double> CellScanOffsets => _cellScanOffsets;

        /// <summary>
        /// Occurs when the scan offsets of the beam cells have been recomputed.
        /// </summary>
        public Action BeamScanOffsetsChanged;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="contextGroup">Probe context for this run.</param>
        public BeamOffsetsObserver(IPhasedArrayConventionalContextGroup contextGroup)
        {
            contextGroup.ThrowIfNull(nameof(contextGroup));
            _contextGroup = contextGroup;

            _cellScanOffsets = new List<double>();

            foreach (IContext context in _contextGroup.Contexts)
            {
                // This handler must be removed in Dispose; as long as it is attached, each
                // context's ScanOffset holds a reference to this observer.
                context.BeamPositioning.ScanOffset.ValueChanged += OnScanOffsetValueChanged;
            }

            // The list starts empty, so only this first call appends, adding one entry per context
            // in Contexts order. Later updates overwrite entries by index, so the context count
            // must stay what it was at construction.
            UpdateCellScanOffsets(needToAdd: true);
        }

        /// <summary>
        ///   Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        ///   Disposes this instance.
        /// </summary>
        /// <param name="disposing">If true disposes managed resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing || _contextGroup == null)
            {
                return;
            }

            foreach (IContext context in _contextGroup.Contexts)
            {
                context.BeamPositioning.ScanOffset.ValueChanged -= OnScanOffsetValueChanged;
            }
            _contextGroup = null;
        }

        /// <summary>
        /// Handles change in beams scan offset.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event parameters.</param>
        private void OnScanOffsetValueChanged(object sender, EventArgs e)
        {
            // The offsets are recomputed before the notification so that handlers read the new
            // values.
            UpdateCellScanOffsets();
            BeamScanOffsetsChanged?.Invoke();
        }

        /// <summary>
        /// Updates the <see cref="_cellScanOffsets"/>.
        /// </summary>
        /// <param name="needToAdd">Indicates if need to add a new item to <see cref="_cellScanOffsets"/></param>
        private void UpdateCellScanOffsets(bool needToAdd = false)
        {
            // Contexts[0] requires at least one context, and its ScanOffset unit is the one used
            // for the whole group.
            var unitConverter = new BaseUtil.Net.Unit.UnitConverter<double>(_contextGroup.Contexts[0].BeamPositioning.ScanOffset.Unit, _contextGroup.DataArea.ScanStart.Unit);
            var distanceInScanAxisUnit =
                unitConverter.Convert(_contextGroup.DataArea.ScanEnd.Value)
                - unitConverter.Convert(_contextGroup.DataArea.ScanStart.Value);

            for (int i = 0; i < _contextGroup.Contexts.Count; i++)
            {
                // This gives the offset as a fraction of the data area span. For example, a span
                // of 200 and an offset of 10 give 0.05.
                double cellScanOffsetPosition = _contextGroup.Contexts[i].BeamPositioning.ScanOffset.Value / distanceInScanAxisUnit;
                if (needToAdd)
                {
                    _cellScanOffsets.Add(cellScanOffsetPosition);
                }
                else
                {
                    _cellScanOffsets[i] = cellScanOffsetPosition;
                }
            }
        }
    }
}
