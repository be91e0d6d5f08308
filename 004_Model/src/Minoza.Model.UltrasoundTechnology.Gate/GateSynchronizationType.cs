namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// What a gate is synchronized on.
    /// </summary>
    public enum GateSynchronizationType
    {
        /// <summary>
        /// Not synchronized: the gate starts from the main bang.
        /// </summary>
        None,

        /// <summary>
        /// Same as <see cref="None"/>.
        /// </summary>
        NoSync = None,

        /// <summary>
        /// Same as <see cref="None"/>.
        /// </summary>
        Async = None,

        /// <summary>
        /// Same as <see cref="None"/>.
        /// </summary>
        Pulse = None,

        /// <summary>
        /// Same as <see cref="None"/>: what the source converters read the main bang back as, and turn into the main bang.
        /// </summary>
        HeightOfGateA = None,

        /// <summary>
        /// On the crossing of the gate I.
        /// </summary>
        OnGateICrossing,

        /// <summary>
        /// Same as <see cref="OnGateICrossing"/>.
        /// </summary>
        Gate1Front = OnGateICrossing,

        /// <summary>
        /// Same as <see cref="OnGateICrossing"/>.
        /// </summary>
        FirstEchoSynchronized = OnGateICrossing,

        /// <summary>
        /// On the crossing (end) of the gate A.
        /// </summary>
        EndOfGateA,

        /// <summary>
        /// Same as <see cref="EndOfGateA"/>.
        /// </summary>
        Gate2Rising = EndOfGateA,

        /// <summary>
        /// Same as <see cref="EndOfGateA"/>.
        /// </summary>
        SecondEchoSynchronized = EndOfGateA,

        /// <summary>
        /// On the peak of the gate A.
        /// </summary>
        Gate2Peak,

        /// <summary>
        /// Same as <see cref="Gate2Peak"/>.
        /// </summary>
        ToAlarmGateSynchronized = Gate2Peak,

        /// <summary>
        /// On the crossing (end) of the gate B.
        /// </summary>
        EndOfGateB,

        /// <summary>
        /// On the peak (height) of the gate B.
        /// </summary>
        HeightOfGateB
    }
}
