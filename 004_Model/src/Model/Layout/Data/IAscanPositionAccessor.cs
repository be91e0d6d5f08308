using System;
using System.Collections.Generic;

namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// Provides both an absolute position and ratio to the full range of the ascan data
    /// </summary>
    interface IAscanPositionAccessor : IDisposable
    {
        IReadOnlyList<float> AbsoluteValues { get; }
        IReadOnlyList<float> RelativeValues { get; } // in range [0, 1.0]

        /// <summary>
        /// Maps an absolute value onto the same [0, 1] scale used by RelativeValues.
        /// </summary>
        float ConvertToRatio(float value);
    }

    interface IUpdatableAScanPositionAccessor : IAscanPositionAccessor, IDisposable
    {
        /// <summary>
        /// Replaces the business A-scan behind both value lists.
        /// </summary>
        void UpdateSource(BusinessCore.Data.IAScan businessAScan);
    }
}
