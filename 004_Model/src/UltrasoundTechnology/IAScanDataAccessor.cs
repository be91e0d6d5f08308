/*
 * Raises an event when new A-scan data is available and returns the samples as a read-only list.
 */
using System;
using System.Collections.Generic;
using Minoza.BusinessCore.Data;

namespace Minoza.Model.UltrasoundTechnology
{
    public interface IAScanDataAccessor
    {
        event Action NewAScanDataAvailable;

        IReadOnlyList<AScanSamples> GetAScanSample();
    }
}
