namespace Minoza.DataComponent
{
    /// <summary>
    /// Kind of data held by the display's GPU buffers.
    /// </summary>
    public enum GpuDataType
    {
        /// <summary>TFM end view.</summary>
        TfmEnd
    }
}
