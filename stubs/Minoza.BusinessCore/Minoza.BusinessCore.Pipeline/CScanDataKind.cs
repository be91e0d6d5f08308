// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// What a C-scan datum of a single context configuration measures.
    /// </summary>
    public enum CScanDataKind
    {
        /// <summary>The peak amplitude in a gate.</summary>
        GateAmplitude,

        /// <summary>The position of a gate event.</summary>
        GatePosition,

        /// <summary>The position of a gate event in the water path.</summary>
        GateWaterPosition,

        /// <summary>The distance from the probe front face to a gate event.</summary>
        ProbeFrontFaceToGateDistance,

        /// <summary>The distance between the events of two gates.</summary>
        Thickness,

        /// <summary>The peak amplitude of the whole A-scan.</summary>
        Amplitude,

        /// <summary>The peak amplitude in the cursors zone.</summary>
        ZoneAmplitude,

        /// <summary>A position that no gate gives.</summary>
        Position
    }
}
