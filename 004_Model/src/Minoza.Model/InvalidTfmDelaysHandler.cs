using System.Collections.Generic;

namespace Minoza.Model
{
    /// <summary>
    /// Handles the groups whose TFM delays are invalid.
    /// </summary>
    public delegate void InvalidTfmDelaysHandler(IEnumerable<InvalidDelaysGroupInformation> groupInformations);
}
