/*
 * Owns a single TfmFormation built from a context group, a probe and a playback command manager,
 * and disposes it when the settings are disposed.
 */
using System;
using Minoza.BusinessCore;
using Minoza.Model.Playback;
using Minoza.Model.Probe;

namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    internal sealed class FormationSettings : IDisposable
    {
        public TfmFormation Formation { get; }

        public FormationSettings(ITotalFocusingMethodContextGroup businessGroup,
                                 IInternalProbe probe,
                                 IPlaybackCommandManager playbackCommandManager)
        {
            Formation = new TfmFormation(businessGroup, probe, playbackCommandManager);
        }

        public void Dispose()
        {
            Formation.Dispose();
        }
    }
}
