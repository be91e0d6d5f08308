/*
 * Read-only list view over an A-scan's amplitudes, scaled by percentageMode / 100 on every read,
 * without copying. For example, a mode of 80 gives a ratio of 0.8, so an amplitude of 50 reads as
 * 40.
 */
using Minoza.BusinessCore.Data;
using Minoza.Model.Tool;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Minoza.Model.Layout.Data
{
    internal class BusinessAScanAmplitudeReadonlyList
        : IReadOnlyList<float>
    {
        private readonly float _conversionRatio;

        private IAScan _businessAScan;

        public float this[int index] => _businessAScan.AmplitudeAt(index) * _conversionRatio;
        /// <summary>
        /// Count comes straight from PointCount and does not check IsNoData.
        /// </summary>
        public int Count => _businessAScan.PointCount;

        public BusinessAScanAmplitudeReadonlyList(IAScan businessAScan, float percentageMode)
        {
            if (percentageMode <= 0.0f)
            {
                throw new InvalidOperationException("Invalid percentage mode");
            }

            _conversionRatio = percentageMode / 100.0f;
            UpdateSource(businessAScan);
        }

        public void UpdateSource(IAScan businessAScan)
        {
            // Swapping the scan keeps the conversion ratio, which was fixed at construction.
            _businessAScan = businessAScan;
        }

        public IEnumerator<float> GetEnumerator()
        {
            // Each call returns a new enumerator over this list.
            var enumerator = new GenericListEnumerator<float>();
            enumerator.Initialize(this);
            return enumerator;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
