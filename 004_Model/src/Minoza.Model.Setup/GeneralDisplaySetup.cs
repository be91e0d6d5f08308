using System;
using Minoza.Model.Setup.Enums;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The general display of a setup: layout, theme, weld overlay, palettes and the file header.
    /// </summary>
    public class GeneralDisplaySetup
    {
        /// <summary>
        /// Gets or sets the layout shown.
        /// </summary>
        public LayoutType CurrentLayout { get; set; }

        /// <summary>
        /// Gets or sets how the groups share the layout.
        /// </summary>
        public LayoutGroupMode LayoutGroupMode { get; set; }

        /// <summary>
        /// Gets or sets how the layout uses the screen.
        /// </summary>
        public LayoutScreenMode LayoutScreenMode { get; set; }

        /// <summary>
        /// Gets or sets the display theme.
        /// </summary>
        public ThemeType Theme { get; set; }

        /// <summary>
        /// Gets or sets whether the indication table is shown.
        /// </summary>
        public bool ShowIndicationTable { get; set; }

        /// <summary>
        /// Gets or sets whether the wizards show their help.
        /// </summary>
        public bool ShowHelpInWizard { get; set; }

        /// <summary>
        /// Gets or sets whether the legs are shown on the scans.
        /// </summary>
        public bool ShowLegs { get; set; }

        /// <summary>
        /// Gets or sets whether the weld is shown on the scans.
        /// </summary>
        public bool ShowWeld { get; set; }

        /// <summary>
        /// Gets or sets whether more than one leg is shown on the scans.
        /// </summary>
        public bool ShowMultipleLegs { get; set; }

        /// <summary>
        /// Gets or sets the amplitude range, in percent of the full screen height (100 to 800).
        /// </summary>
        public double PercentageMode { get; set; } = 200;

        /// <summary>
        /// Gets or sets the header written in the files.
        /// </summary>
        public string Header { get; set; }

        /// <summary>
        /// Gets or sets the notes written in the files.
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// Gets or sets when the setup was saved.
        /// </summary>
        public DateTime SaveDateTime { get; set; }

        /// <summary>
        /// Gets or sets the color palettes.
        /// </summary>
        public PalettesSetup PalettesSetup { get; set; } = new PalettesSetup();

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
