/*
 * Builds probe solids from the pulser geometry and the receiver's geometry; an unset receiver
 * gives a null receiver geometry, while a null assembly is not handled.
 */
using System;
using BaseUtil.Net;
using Minoza.Model.Probe;

namespace Minoza.Model.Tool
{
    internal class ProbeAssemblyToProbeSolidsConverter : IConverter<IProbeAssembly, IProbeSolids>
    {
        #region Implementation of IConverter<in IProbeAssembly,out IProbeSolids>

        public IProbeSolids Convert(IProbeAssembly value)
        {
            return new ProbeSolids(value.Pulser.Geometry, value.Receiver.Value?.Geometry);
        }

        public IProbeAssembly ConvertBack(IProbeSolids value)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
