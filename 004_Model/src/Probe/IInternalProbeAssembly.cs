/*
 * Internal view of a probe assembly. It exposes pulser and receiver probes with shared mechanical
 * settings, an event for leg-count changes, and separate refresh calls for TOFD and standard
 * layouts.
 */
using System;

namespace Minoza.Model.Probe
{
    internal interface IInternalProbeAssembly : IProbeAssembly
    {
        IInternalProbe InternalPulser { get; }

        IInternalProbe InternalReceiver { get; }

        IInternalMechanicalSettings InternalMechanicalSettings { get; }

        event Action LegCountChanged;

        void RefreshForTofd();

        void RefreshForStandard();
    }
}
