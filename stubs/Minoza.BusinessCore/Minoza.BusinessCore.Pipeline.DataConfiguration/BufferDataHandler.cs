// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.Data.Buffer;

namespace Minoza.BusinessCore.Pipeline.DataConfiguration
{
    /// <summary>
    /// Receives the buffers after a cycle.
    /// </summary>
    /// <param name="bufferContainer">The buffers.</param>
    public delegate void BufferDataHandler(IBufferContainer bufferContainer);
}
