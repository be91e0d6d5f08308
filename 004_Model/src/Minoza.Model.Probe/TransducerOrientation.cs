namespace Minoza.Model.Probe
{
    /// <summary>
    /// Where the first element of a phased array transducer is.
    /// </summary>
    public enum TransducerOrientation
    {
        /// <summary>
        /// The first element is at the top.
        /// </summary>
        FirstElementAtTop,

        /// <summary>
        /// The first element is at the bottom.
        /// </summary>
        FirstElementAtBottom
    }
}
