/*
 * Exposes an A-scan's absolute sample positions together with a parallel list of the same values
 * expressed as ratios of the A-scan axis. The ratio list wraps the absolute values and converts
 * each one through ConvertToRatio, which delegates to a shared RatioConverter. That converter's
 * start and range come from the axis chosen for the A-scan's correction level, both at
 * construction and in UpdateSource.
 */
using Minoza.BusinessCore;
using Minoza.BusinessCore.Data;
using Minoza.Model.Layout.Extensions;
using Minoza.Model.Tool.Converter;
using System;
using System.Collections.Generic;
using BaseUtil.Net.Data;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout.Data;

internal sealed class AScanPositionAccessorNormal : IUpdatableAScanPositionAccessor
{
    private readonly ConvertibleReadonlyList<float, float> _relativeValues;

    private readonly RatioConverter _ratioConverter;

    // Cache to distinguish need of caching of new axis conversion values
    private readonly UnitType _lastAxisUnitType;


    public IReadOnlyList<float> AbsoluteValues { get; }

    public IReadOnlyList<float> RelativeValues => _relativeValues;


    public AScanPositionAccessorNormal(IReadOnlyList<float> absoluteValues, IAScan businessAscan)
    {
        absoluteValues.ThrowIfNull(nameof(absoluteValues));
        businessAscan.ThrowIfNull(nameof(businessAscan));

        AbsoluteValues = absoluteValues;

        var axis = businessAscan.GetAxisFromCorrectionLevel();

        _lastAxisUnitType = axis.Unit;

        _relativeValues = new ConvertibleReadonlyList<float, float>(AbsoluteValues, ConvertToRatio);

        _ratioConverter = new RatioConverter();
        _ratioConverter.SetConversionRange((float)axis.Start, (float)axis.Range);
    }

    /// <summary>
    /// Re-reads the axis for the current correction level and resets the converter's start and
    /// range. The ratio list keeps converting through the same converter, so values it converts
    /// afterwards use the new axis without the list being rebuilt.
    /// </summary>
    public void UpdateSource(IAScan businessAScan)
    {
        var axis = businessAScan.GetAxisFromCorrectionLevel();
        _ratioConverter.SetConversionRange((float)axis.Start, (float)axis.Range);
    }

    /// <summary>
    /// Maps an absolute position onto the axis range set by the most recent SetConversionRange
    /// call.
    /// </summary>
    public float ConvertToRatio(float value)
    {
        return _ratioConverter.Convert(value);
    }

    public void Dispose()
    {
    }

    private bool IsAxisCacheMatches(IReadOnlyAxis businessAxis)
    {
        return _lastAxisUnitType == businessAxis.Unit;
    }
}
