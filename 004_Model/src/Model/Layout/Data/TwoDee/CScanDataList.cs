using System.Collections.Generic;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Data;
using System.Linq;
using BaseUtil.Net.Extensions;

namespace Minoza.Model.Layout.Data;

/// <summary>
/// Implements readonly list encapsulation of business cscan datas to be accessed for live thickness informations.
/// </summary>
internal class CScanDataList : IReadOnlyList<float>
{
    /// <summary>
    /// Holds the caller's list by reference without copying, so later changes to that list show up
    /// here. It is null until Update is called, and any read before then throws
    /// NullReferenceException.
    /// </summary>
    private IList<ICScanData> _internalListOfCScanDatas;

    /// <summary>
    /// Enumerates values.
    /// </summary>
    /// <returns>Iterator.</returns>
    public IEnumerator<float> GetEnumerator()
    {
        // Values are projected lazily on each enumeration. Changing the underlying list during
        // enumeration follows that list's own rules.
        return _internalListOfCScanDatas.Select(cScanData => cScanData.Value).GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Gets number of values.
    /// </summary>
    public int Count => _internalListOfCScanDatas.Count;

    /// <summary>
    /// Gets value at requested index.
    /// </summary>
    /// <param name="index">Zero-based value index.</param>
    /// <returns>Value at requested index.</returns>
    public float this[int index] => _internalListOfCScanDatas[index].Value;

    /// <summary>
    /// Updates reference to list of value.
    /// </summary>
    /// <param name="cScanDatas">Reference to new list of values.</param>
    public void Update(IList<ICScanData> cScanDatas)
    {
        cScanDatas.ThrowIfNull(nameof(cScanDatas));

        // Replaces the reference; Count and the indexer reflect the new list immediately.
        _internalListOfCScanDatas = cScanDatas;
    }
}
