/*
 * Receives business cycle data and passes the A-scan formation that matches the configured group
 * to every subscribed handler, wrapped in a FormationCycle. The cycle object is built once and
 * then re-pointed at each new formation. The setters for percentage mode and amplitude palette
 * drop the cycle, so the next write rebuilds it with the new settings. Production is skipped while
 * there are no subscribers or while the group accessor is missing or uninitialized. One lock
 * serializes subscriptions, writes and cache clearing.
 */
using System.Collections.Generic;
using BaseUtil.Net.Extensions;
using Minoza.BusinessCore.Data;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Configuration;

namespace Minoza.Model.Layout.Data;

/// <summary>
/// Business pipeline adapter for formation cycle production.
/// </summary>
internal class FormationCycleBusinessPipelineAdapter : IEmptyCyclePublisher
{
    private readonly object _dataAccessLock = new object();

    private readonly List<FormationCycleHandler> _twoDimensionalCycleWithPaletteHandlers =
        new List<FormationCycleHandler>();

    private int TotalClientCount => _twoDimensionalCycleWithPaletteHandlers.Count;

    private FormationCycle _cycle;
    private IGroupDataAccessor _formationGroupDataAccessor;
    /// <summary>
    /// True exactly when at least one handler is subscribed; it is recomputed on every subscribe
    /// and unsubscribe.
    /// </summary>
    private bool _productionNeeded;
    private float _percentageMode;
    private float _amplitudePaletteStart;
    private float _amplitudePaletteEnd;
    private Axes.IAxis _horizontalAxis;

    public bool UseLegs { get; set; }

    public void SetHorizontalAxis(Axes.IAxis horizontalAxis)
    {
        horizontalAxis.ThrowIfNull(nameof(horizontalAxis));

        _horizontalAxis = horizontalAxis;
    }

    public void SetFormationGroupDataAccessor(IGroupDataAccessor groupDataAccessor)
    {
        if (groupDataAccessor == null)
            throw new System.ArgumentNullException(nameof(groupDataAccessor));

        _formationGroupDataAccessor = groupDataAccessor;
    }

    public void SubscribeCycleHandler(FormationCycleHandler cycleHandler)
    {
        lock (_dataAccessLock)
        {
            _twoDimensionalCycleWithPaletteHandlers.Add(cycleHandler);
            UpdateProductionNeeded();
        }
    }

    public void UnsubscribeCycleHandler(FormationCycleHandler cycleHandler)
    {
        lock (_dataAccessLock)
        {
            _twoDimensionalCycleWithPaletteHandlers.Remove(cycleHandler);
            UpdateProductionNeeded();
        }
    }

    /// <summary>
    /// The lock is released between finding the formation and updating the cycle, so the cycle may
    /// be cleared in between; UpdateCycle then rebuilds it. Handlers run while the lock is held and
    /// the handler list is being enumerated. A handler that subscribes or unsubscribes from the
    /// same thread therefore changes the list during the foreach.
    /// </summary>
    public void WriteData(IBusinessCycleData cycleData)
    {
        IAScanFormation aScanFormation;

        lock (_dataAccessLock)
        {
            if (!_productionNeeded)
                return;

            if (_formationGroupDataAccessor == null || !_formationGroupDataAccessor.IsInitialized)
                return;

            aScanFormation = GetMatchingAscanFormation(cycleData, _formationGroupDataAccessor.GroupDataID);
        }

        if (aScanFormation == null)
            return;

        lock (_dataAccessLock)
        {
            UpdateCycle(aScanFormation);
            CallHandlers(_cycle);
        }
    }

    /// <summary>
    /// Clearing the cache makes the next WriteData build a new cycle that uses the new mode.
    /// </summary>
    public void SetPercentageMode(float percentageMode)
    {
        lock (_dataAccessLock)
        {
            _percentageMode = percentageMode;
            ClearCache();
        }
    }

    public void ClearCache()
    {
        lock (_dataAccessLock)
        {
            _cycle?.Dispose();
            _cycle = null;
        }
    }

    public void SetAmplitudePaletteProperties(double start, double end)
    {
        lock (_dataAccessLock)
        {
            _amplitudePaletteStart = (float)start;
            _amplitudePaletteEnd = (float)end;
            ClearCache();
        }
    }

    /// <summary>
    /// Sends the shared empty instance rather than the current cycle, so handlers receive a blank
    /// cycle even when cached data exists.
    /// </summary>
    public void PublishEmptyCycle()
    {
        lock (_dataAccessLock)
        {
            CallHandlers(EmptyFormationCycle.Instance);
        }
    }

    /// <summary>
    /// Horizontal axis, percentage mode, legs flag and palette bounds are captured only when the
    /// cycle is created. Changing UseLegs or the horizontal axis therefore has no effect until the
    /// cache is cleared. The inner lock is already held by the caller and simply re-enters.
    /// </summary>
    private void UpdateCycle(IAScanFormation aScanFormation)
    {
        if (_cycle == null)
        {
            lock (_dataAccessLock)
            {
                _cycle = new FormationCycle(aScanFormation, _horizontalAxis, _percentageMode, UseLegs,
                    _amplitudePaletteStart, _amplitudePaletteEnd);
            }
        }
        else
        {
            _cycle.UpdateSource(aScanFormation);
        }
    }

    private void UpdateProductionNeeded()
    {
        _productionNeeded = TotalClientCount > 0;
    }

    private void CallHandlers(IFormationCycle cycle)
    {
        foreach (var cycleHandler in _twoDimensionalCycleWithPaletteHandlers)
            cycleHandler(cycle);
    }

    /// <summary>
    /// Returns the first formation whose group id matches, or null when none does.
    /// </summary>
    private IAScanFormation GetMatchingAscanFormation(IBusinessCycleData cycleData, int groupDataIndex)
    {
        foreach (var aScanFormation in cycleData.AScanFormations)
        {
            if (aScanFormation.GroupDataID == groupDataIndex)
                return aScanFormation;
        }

        return null;
    }
}
