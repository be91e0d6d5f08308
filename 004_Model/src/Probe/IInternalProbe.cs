/*
 * Internal, disposable view of a probe. It raises separate events when the probe or the wedge
 * changes. The configured transducer is a settable value property, while the wedge is only an
 * observable value and changes through SetWedge. Business-side data comes as either a conventional
 * or a phased-array probe.
 */
using System;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.PhasedArray;

namespace Minoza.Model.Probe
{
    internal interface IInternalProbe : IProbe, IDisposable
    {
        event Action ProbeChanged;

        event Action WedgeChanged;

        IInternalMechanicalSettings InternalMechanicalSettings { get; }

        IValueProperty<IProbeData> InternalConfiguredTransducer { get; }

        BaseUtil.Net.Value.IObservableValue<IProbeData> InternalConfiguredWedge { get; }

        IConventionalProbe ConventionalBusinessProbe { get; }

        IPhasedArrayProbe PhasedArrayBusinessProbe { get; }

        /// <summary>
        /// The probe argument is typed as object, and isWedge marks whether the update concerns the
        /// wedge instead of the transducer.
        /// </summary>
        void UpdateBusinessProbe(object businessProbe, bool isWedge);

        void SetHasGeometry(bool hasGeometry);

        void SetDualLinearCorrosionAvailabilityForCurrentGroup(bool isAvailable);

        /// <summary>
        /// Sets the read-only state of the transducer from the given flag.
        /// </summary>
        void UpdateTransducerReadonly(bool value);

        void SetTransducer(IProbeData probeData);

        void SetWedge(IProbeData probeData);
    }
}
