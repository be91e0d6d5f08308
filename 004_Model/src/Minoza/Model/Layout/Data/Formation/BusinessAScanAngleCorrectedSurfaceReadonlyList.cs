/*
 * Presents the angle-corrected surface value of each point of one A-scan, chosen by id from a
 * formation, as a read-only float list. Values are read live from the A-scan on every index
 * access.
 */
using System.Collections.Generic;
using Minoza.BusinessCore.Data;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout.Data;

internal class BusinessAScanAngleCorrectedSurfaceReadonlyList : IReadOnlyList<float>
{
    private readonly int _id;

    private IAScan _businessAScan;

    public BusinessAScanAngleCorrectedSurfaceReadonlyList(int id, IAScanFormation aScanFormation)
    {
        _id = id;
        UpdateSource(aScanFormation);
    }

    public void UpdateSource(IAScanFormation aScanFormation)
    {
        // The id is cast to uint to index the formation. The list keeps only this A-scan
        // reference, so it must be called again whenever a new formation arrives.
        _businessAScan = aScanFormation[(uint)_id];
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

    public float this[int index] => _businessAScan.PositionAt(index).AngleCorrectedSurface;

    /// <summary>
    /// Follows the point count of the currently bound A-scan.
    /// </summary>
    public int Count => _businessAScan.PointCount;

    #endregion
}
