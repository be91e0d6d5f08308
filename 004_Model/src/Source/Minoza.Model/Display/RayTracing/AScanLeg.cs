/*
 * Wraps one business-layer A-scan leg and converts its start and end positions through the given
 * unit converter once, at construction; a null leg throws ArgumentNullException.
 */
using System;
using Minoza.Model.Data;
using Minoza.Model.Tool.Converter;

namespace Minoza.Model.Display.RayTracing
{
    internal class AScanLeg : IAScanLeg
    {
        public VolumePosition Start { get; }
        public VolumePosition End { get; }

        internal AScanLeg(BusinessCore.Data.IAScanLeg ascanLeg, VolumePositionUnitConverter volumePositionUnitConverter)
        {
            if (ascanLeg == null) throw new ArgumentNullException(nameof(ascanLeg));

            Start = volumePositionUnitConverter.Convert(ascanLeg.Start);
            End = volumePositionUnitConverter.Convert(ascanLeg.End);
        }
    }
}
