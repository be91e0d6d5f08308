using System.Collections.Generic;
using Minoza.Model.Validation;

namespace Minoza.Model
{
    /// <summary>
    /// Handles the parameters the engine adjusted.
    /// </summary>
    public delegate void BusinessParameterAdjustedHandler(IEnumerable<AdjustmentType> adjustments);
}
