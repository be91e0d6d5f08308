/*
 * Raises an event when new C-scan data is available. It returns a sample by data identifier and
 * the absolute I-crossing position in two forms, one of them in seconds.
 */
using System;
using Minoza.BusinessCore.Pipeline;

namespace Minoza.Model.UltrasoundTechnology
{
    internal interface ICScanDataAccessor
    {
        event Action NewCScanDataAvailable;

        CScanData GetCScanSample(CScanDataIdentifier dataId);

        float GetAbsoluteICrossingPosition();

        float GetAbsoluteICrossingPositionInSeconds();
    }
}
