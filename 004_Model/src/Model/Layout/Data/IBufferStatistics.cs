namespace Minoza.Model.Layout.Data.Buffer
{
    /// <summary>
    /// Each getter resets its own counter, so two clients polling one buffer split the counts and
    /// both see rates that are too low. With a single poller, 500 writes read after 0.5 s gives
    /// 1000 writes per second.
    /// </summary>
    public interface IBufferStatistics
    {
        /// <summary>
        /// Gets the number of data written to the buffer since the last
        /// time the client for this interface requested this metric. The counter
        /// for this metric is zero-ed out after retrieving this value. This allows
        /// clients to monitor the time between samples to calculate a measurement
        /// such as writes per second (i.e. throughput).
        /// </summary>
        /// <returns>The number of data written to the buffer since the last call to this method.</returns>
        int GetAndClearWrittenDataCount();

        /// <summary>
        /// Gets the number of data read from the buffer since the last
        /// time the client for this interface requested this metric. The counter
        /// for this metric is zero-ed out after retrieving this value. This allows
        /// clients to monitor the time between samples to calculate a measurement
        /// such as reads per second (i.e. throughput).
        /// </summary>
        /// <returns>The number of data read from the buffer since the last call to this method.</returns>
        int GetAndClearReadDataCount();

        /// <summary>
        /// Gets the number of data rate updates canculated.
        /// </summary>
        /// <returns>The number of times the data rate has been updated since the last call to this method.</returns>
        int GetAndClearUpdateRateCount();
    }
}
