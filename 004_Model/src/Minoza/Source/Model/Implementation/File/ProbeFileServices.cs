/*
 * Importing probes into the model only asks the shared probe data sources to refresh their user
 * sources; nothing is read or returned here.
 */
using System.IO;
using Minoza.Model.Probe;
using Minoza.Model.Setup;

namespace Minoza.Model.File
{
    public class ProbeFileServices : IProbeFileServices
    {
        private readonly ProbeDataSources _probeSources;

        public ProbeFileServices(ProbeDataSources probeSources)
        {
            _probeSources = probeSources;
        }

        public void ImportProbesToModel()
        {
            _probeSources.RefreshUserSources();
        }
    }
}
