/*
 * Static helpers that turn business-layer probe interfaces into database probe objects: either a
 * full conventional probe, or a wedge-only record with its pulser and receiver cleared.
 */
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.PhasedArray;

namespace Minoza.Model.Probe
{
    public static class BusinessDatabaseProbeConverter
    {
        /// <summary>
        /// Copies the probe. The wedge stays attached only when it is integrated.
        /// </summary>
        public static ConventionalProbe ConvertBusinessProbeToDatabaseProbe(IConventionalProbe businessProbe)
        {
            var dbProbe = new ConventionalProbe(businessProbe);
            if (!businessProbe.IsIntegratedWedge)
            {
                dbProbe.Wedge = null;
            }

            return dbProbe;
        }
        /// <summary>
        /// The `as` casts give a null wedge when the business wedge is not the database type.
        /// ProbeType starts as Wedge and becomes DualWedge only when the source is a dual wedge.
        /// </summary>
        public static PhasedArrayProbe ConvertBusinessWedgeToDatabaseWedge(IPhasedArrayProbe businessProbe)
        {
            var phasedArrayProbe = new PhasedArrayProbe
            {
                ProbeType = ProbeType.Wedge,
                IsIntegratedWedge = false,
                Orientation = businessProbe.Orientation,                
                Pulser = null,
                Receiver = null,
                Wedge = businessProbe.Wedge as PhasedArrayWedge,
                DualWedge = businessProbe.DualWedge as PhasedArrayDualWedge
            };
            
            if (businessProbe.ProbeType == ProbeType.DualWedge)
            {
                phasedArrayProbe.ProbeType = ProbeType.DualWedge;
            }
            return phasedArrayProbe;
        }
        /// <summary>
        /// Conventional counterpart. It has no orientation and no dual-wedge case.
        /// </summary>
        public static ConventionalProbe ConvertBusinessWedgeToDatabaseWedge(IConventionalProbe businessProbe)
        {
            return new ConventionalProbe
            {
                ProbeConfigurationType = ProbeConfigurationType.Wedge,
                IsIntegratedWedge = false,
                Pulser = null,
                Wedge = businessProbe.Wedge as ConventionalWedge
            };
        }
    }
}
