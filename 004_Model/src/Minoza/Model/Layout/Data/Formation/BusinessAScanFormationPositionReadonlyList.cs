/*
 * Presents the position of each point of one A-scan, chosen by id from a formation, as a read-only
 * float list. The position field that is read depends on the A-scan's correction level.
 * UpdateSource binds both the A-scan and an accessor delegate for that level. The indexer then
 * reads through the delegate on every access.
 */
using System;
using System.Collections.Generic;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Data;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout.Data;

/// <summary>
/// Readonly list of scalable data for numeric axis.
/// Retireves data from IAScan.
/// </summary>
internal class BusinessAScanFormationPositionReadonlyList : IReadOnlyList<float>
{
    private readonly int _id;

    private IAScan _businessAScan;

    /// <summary>
    /// Chosen in UpdateSource; it reads the _businessAScan field, so it always targets the most
    /// recently bound A-scan.
    /// </summary>
    private Func<int, float> _correctionLevelAccessor;

    public BusinessAScanFormationPositionReadonlyList(int id, IAScanFormation aScanFormation)
    {
        _id = id;
        UpdateSource(aScanFormation);
    }

    /// <summary>
    /// WedgeDelayed reads VolumeDepth, AngleCorrected reads AngleCorrectedDepth and Raw reads
    /// HalfPathDistance. Any other level throws ArgumentException. In that case the new A-scan is
    /// already stored, but the accessor from the previous call stays in place. The choice is
    /// refreshed only here, so a change of correction level takes effect only on the next call.
    /// </summary>
    public void UpdateSource(IAScanFormation aScanFormation)
    {
        _businessAScan = aScanFormation[(uint)_id];
        if (_businessAScan.CorrectionLevel == UltrasoundPositionCorrectionLevel.WedgeDelayed)
        {
            _correctionLevelAccessor = index =>
            {
                return _businessAScan.PositionAt(index).VolumeDepth;
            };
        }
        else if (_businessAScan.CorrectionLevel == UltrasoundPositionCorrectionLevel.AngleCorrected)
        {
            _correctionLevelAccessor = index =>
            {
                return _businessAScan.PositionAt(index).AngleCorrectedDepth;
            };
        }
        else if (_businessAScan.CorrectionLevel == UltrasoundPositionCorrectionLevel.Raw)
        {
            _correctionLevelAccessor = index =>
            {
                return _businessAScan.PositionAt(index).HalfPathDistance;
            };
        }
        else
        {
            throw new ArgumentException("Unknown ultrasound correction level");
        }
    }

    #region IReadOnlyList interface implementation

    public IEnumerator<float> GetEnumerator()
    {
        var enumerator = new GenericListEnumerator<float>();
        enumerator.Initialize(this);
        return enumerator;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public float this[int index] => _correctionLevelAccessor(index);

    public int Count => _businessAScan.PointCount;

    #endregion
}
