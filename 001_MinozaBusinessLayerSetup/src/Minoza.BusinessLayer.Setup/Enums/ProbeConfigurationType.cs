using System;

namespace Minoza.BusinessCore.Setup.Enums
{
    /// <summary>
    /// Ultrasonic probe configuration modes
    /// </summary>
    public enum ProbeConfigurationType
    {
        /// <summary>
        /// Conventional ultrasonic single linear array probe
        /// </summary>
        SingleLinearArray = 0,

        /// <summary>
        /// Conventional ultrasonic dual linear array probe
        /// </summary>
        DualLinearArray = 1,

        /// <summary>
        /// Corrosion mapping with ultrasonic dual linear array probe
        /// </summary>
        DualLinearCorrosion = 2,
        
        /// <summary>
        /// Ultrasonic dual matrix array probe
        /// </summary>
        DualMatrixArray = 3,

        /// <summary>
        /// Single element probe
        /// </summary>
        SingleElement = 4,

        /// <summary>
        /// Dual element probe
        /// </summary>
        DualElement = 5,
    }
}
