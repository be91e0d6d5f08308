namespace Minoza.Model.UltrasoundTechnology
{
    internal interface IInternalFormationNotifier : ICurrentFormationNotifier
    {
        /// <summary>
        /// Gives the current formation as the internal settings type.
        /// </summary>
        IInternalFormationSettings InternalCurrentFormation { get; }
    }
}
