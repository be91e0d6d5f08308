/*
 * Public entry point to probe data, split into conventional and phased-array sources. Export takes
 * a destination path and returns a string. Import takes a source path and a merge flag, and Update
 * takes no arguments.
 */
using Minoza.Model.Probe.Persistence.Conventional;
using Minoza.Model.Probe.Persistence.PhasedArray;

namespace Minoza.Model.Probe
{
    public interface IProbeDataSource
    {
        IConventionalProbeSource Conventional { get; }

        IPhasedArrayProbeSource PhasedArray { get; }

        string Export(string destinationPath);

        void Import(string sourcePath, bool merge);

        void Update();
    }
}
