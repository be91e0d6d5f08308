using Minoza.Model.Setup.Enums;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The cursors of a setup: how they move and whether they and their values are shown.
    /// </summary>
    public class CursorsSetup
    {
        /// <summary>
        /// Gets or sets how the cursors move.
        /// </summary>
        public CursorMovingMode MovingMode { get; set; }

        /// <summary>
        /// Gets or sets whether the cursors are shown.
        /// </summary>
        public bool ShowCursor { get; set; }

        /// <summary>
        /// Gets or sets whether the values of the cursors are shown.
        /// </summary>
        public bool ShowCursorValues { get; set; }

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
