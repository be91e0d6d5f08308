/*
 * Static, settable holder for a shared GPU destination and GPU model.
 */
using Minoza.DataComponent;
using Minoza.Model;

namespace Minoza.Model.Layout
{
    public static class GpuLayoutSource
    {
        public static IGpuDestination GpuDestination { get; set; }

        public static IModelGpu ModelGpu { get; set; }
    }
}
