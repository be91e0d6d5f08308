/*
 * Bundles the ray-traced A-scan legs with the observable beam spread property; both are required,
 * and a null for either is rejected in the constructor.
 */
using System.Collections.Generic;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Display.RayTracing
{
    public class BeamRayTracing : IBeamRayTracing
    {
        public IReadOnlyList<IAScanLeg> Lines { get; }
        public IValueProperty<IBeamSpread> BeamSpread { get; }

        public BeamRayTracing(IReadOnlyList<IAScanLeg> lines, IValueProperty<IBeamSpread> beamSpread)
        {
            lines.ThrowIfNull(nameof(lines));
            beamSpread.ThrowIfNull(nameof(beamSpread));
            
            Lines = lines;
            BeamSpread = beamSpread;
        }
    }
}
