namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// What the A-scan window is synchronized on.
    /// </summary>
    public enum AScanSynchronizationType
    {
        /// <summary>
        /// On the main bang (the pulse).
        /// </summary>
        MainBang,

        /// <summary>
        /// Same as <see cref="MainBang"/>.
        /// </summary>
        Source = MainBang,

        /// <summary>
        /// Same as <see cref="MainBang"/>.
        /// </summary>
        Free = MainBang,

        /// <summary>
        /// On the crossing of the gate I.
        /// </summary>
        OnGateI,

        /// <summary>
        /// Same as <see cref="OnGateI"/>.
        /// </summary>
        Gate1 = OnGateI,

        /// <summary>
        /// Same as <see cref="OnGateI"/>.
        /// </summary>
        OnICrossing = OnGateI,

        /// <summary>
        /// Same as <see cref="OnGateI"/>.
        /// </summary>
        SourceSynchronization = OnGateI,

        /// <summary>
        /// Same as <see cref="OnGateI"/>.
        /// </summary>
        IgateArrival = OnGateI,

        /// <summary>
        /// Same as <see cref="OnGateI"/>.
        /// </summary>
        Synchronized = OnGateI,

        /// <summary>
        /// Same as <see cref="OnGateI"/>.
        /// </summary>
        AvailableInGroup = OnGateI,

        /// <summary>
        /// Same as <see cref="OnGateI"/>.
        /// </summary>
        Selection = OnGateI,

        /// <summary>
        /// Same as <see cref="OnGateI"/>.
        /// </summary>
        Resource = OnGateI,

        /// <summary>
        /// Same as <see cref="OnGateI"/>.
        /// </summary>
        Wedge = OnGateI,

        /// <summary>
        /// Same as <see cref="OnGateI"/>.
        /// </summary>
        BottomOfWireB = OnGateI,

        /// <summary>
        /// Same as <see cref="OnGateI"/>.
        /// </summary>
        Linear = OnGateI
    }
}
