namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The units of the ultrasound axis (saved form of the model's UltrasoundTechnology.UltrasoundUnitType).
    /// </summary>
    public enum UltrasoundUnitType
    {
        /// <summary>Inspection.</summary>
        Inspection,

        /// <summary>Same as Inspection.</summary>
        Decibel = Inspection,

        /// <summary>Ultrasound.</summary>
        Ultrasound,

        /// <summary>In depth (a group without ultrasound axis settings); read back as Ultrasound.</summary>
        Depth = Ultrasound
    }
}
