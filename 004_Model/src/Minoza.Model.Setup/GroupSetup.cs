using System.Collections.Generic;
using Minoza.Model.Setup.Enums;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The setup of one group: names, A-scan units, gates, thickness, readings, positions, palettes zoom and C-scan
    /// sources.
    /// </summary>
    public class GroupSetup
    {
        /// <summary>
        /// Gets or sets the identifier of the group.
        /// </summary>
        public uint ID { get; set; }

        /// <summary>
        /// Gets or sets the name the user gave the group.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the name the application gave the group.
        /// </summary>
        public string AutoName { get; set; }

        /// <summary>
        /// Gets or sets the correction of the ultrasound axis.
        /// </summary>
        public UltrasoundCorrectionType UltrasoundCorrectionType { get; set; }

        /// <summary>
        /// Gets or sets the unit of the ultrasound axis.
        /// </summary>
        public UltrasoundUnitType UltrasoundUnitType { get; set; }

        /// <summary>
        /// Gets or sets whether the time corrected gain is modified context by context.
        /// </summary>
        public bool TimeCorrectedGainIsModificationByContext { get; set; }

        /// <summary>
        /// Gets or sets the source of the A-scan data.
        /// </summary>
        public DataSourceType DataSource { get; set; }

        /// <summary>
        /// Gets or sets whether the gates are set context by context.
        /// </summary>
        public bool GatesByContext { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the gate selected.
        /// </summary>
        public uint CurrentGateID { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the context selected.
        /// </summary>
        public int CurrentContextID { get; set; }

        /// <summary>
        /// Gets or sets the thickness settings.
        /// </summary>
        public ThicknessSettingsSetup ThicknessSettings { get; set; } = new ThicknessSettingsSetup();

        /// <summary>
        /// Gets or sets the readings shown.
        /// </summary>
        public ReadingSetup ReadingSetup { get; set; } = new ReadingSetup();

        /// <summary>
        /// Gets or sets the positions of the group.
        /// </summary>
        public GroupPositionSetup GroupPositions { get; set; } = new GroupPositionSetup();

        /// <summary>
        /// Gets or sets the formation settings kept in the setup; null when the formation has none.
        /// </summary>
        public FormationSetup FormationSetup { get; set; }

        /// <summary>
        /// Gets or sets the zoom of the palettes.
        /// </summary>
        public List<PaletteZoomSetup> PaletteZoomSetups { get; set; } = new List<PaletteZoomSetup>();

        /// <summary>
        /// Gets or sets the sources of the C-scans.
        /// </summary>
        public List<CScanSourceSetup> CScanSources { get; set; } = new List<CScanSourceSetup>();

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return SetupEquality.AreEqual(this, obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return SetupEquality.GetHashCode(this);
        }
    }
}
