/*
 * Exposes the point amplitudes of volumetric polyline data as a read-only list of floats without
 * copying them. The indexer and the enumerator both read each value from the source on demand
 * through AmplitudeAt, while Count is cached from PointCount whenever a source is set.
 * UpdateSource lets one adapter be pointed at new data.
 */
namespace Minoza.Model.Layout.Data
{
    using Minoza.BusinessCore.Data;
    using BaseUtil.Net.Extensions;
    using System.Collections;
    using System.Collections.Generic;

    internal class BusinessVolumetricPolylineDataToIReadonlyListOfAmplitudeAdapter : IReadOnlyList<float>
    {
        public BusinessVolumetricPolylineDataToIReadonlyListOfAmplitudeAdapter(IVolumetricPolylineData businessData)
        {
            businessData.ThrowIfNull(nameof(businessData));
            _businessData = businessData;
            // Count is cached, so it reflects PointCount as it was at construction or at the last
            // UpdateSource call.
            _count = _businessData.PointCount;
        }

        public float this[int index] => _businessData.AmplitudeAt(index);

        public int Count => _count;

        public IEnumerator<float> GetEnumerator()
        {
            var enumerator = new Enumerator();
            // Each call builds a new enumerator that captures the current source and its point
            // count at that moment.
            enumerator.Initialize(_businessData);
            return enumerator;
        }

        public void UpdateSource(IVolumetricPolylineData businessData)
        {
            _businessData = businessData;
            _count = _businessData.PointCount;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private class Enumerator : IEnumerator<float>
        {
            private int _index;

            private int _count;

            private IVolumetricPolylineData _businessData;

            public float Current => _businessData.AmplitudeAt(_index);

            object IEnumerator.Current => Current;

            public void Initialize(IVolumetricPolylineData businessData)
            {
                _businessData = businessData;
                // Starting at -1 means the first MoveNext call moves to index 0.
                _index = -1;
                _count = _businessData.PointCount;
            }

            public void Dispose()
            {
                _businessData = null;
            }

            public bool MoveNext()
            {
                _index++;
                // With a count of 3, MoveNext returns true for indices 0, 1 and 2, then false once
                // the index reaches 3.
                return _index < _count;
            }

            public void Reset()
            {
                _index = -1;
            }
        }


        private IVolumetricPolylineData _businessData;

        private int _count;
    }
}
