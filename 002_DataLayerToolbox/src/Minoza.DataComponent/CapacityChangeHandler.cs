namespace Minoza.DataComponent
{
    /// <summary>
    /// Raised when a RAW file can't hold the patch asked for: its capacity, and the patch it suggests instead.
    /// </summary>
    public delegate void CapacityChangeHandler(long streamActualCapacity, long streamMaximumCapacity,
                                               IPosition suggestedMin, IPosition suggestedMax);
}
