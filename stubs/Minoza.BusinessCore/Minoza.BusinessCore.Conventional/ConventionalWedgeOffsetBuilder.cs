// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.ProbeWedge;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// Edits the offset of a conventional wedge (metres).
    /// </summary>
    public sealed class ConventionalWedgeOffsetBuilder
    {
        private readonly BoundedValue<double> _primary = EquipmentValues.Unbounded(0.0, UnitType.Meter, nameof(Primary));
        private readonly BoundedValue<double> _secondary = EquipmentValues.Unbounded(0.0, UnitType.Meter, nameof(Secondary));
        private readonly BoundedValue<double> _tertiary = EquipmentValues.Unbounded(0.0, UnitType.Meter, nameof(Tertiary));

        internal ConventionalWedgeOffsetBuilder()
        {
        }

        /// <summary>
        /// Offset along the primary axis.
        /// </summary>
        public IBoundedValue<double> Primary => _primary;

        /// <summary>
        /// Offset along the secondary axis.
        /// </summary>
        public IBoundedValue<double> Secondary => _secondary;

        /// <summary>
        /// Offset along the tertiary (height) axis.
        /// </summary>
        public IBoundedValue<double> Tertiary => _tertiary;

        /// <summary>
        /// Takes the values of an offset.
        /// </summary>
        internal void Initialize(ConventionalWedgeOffset offset)
        {
            _primary.SetValue(offset?.Primary ?? 0.0);
            _secondary.SetValue(offset?.Secondary ?? 0.0);
            _tertiary.SetValue(offset?.Tertiary ?? 0.0);
        }

        /// <summary>
        /// The offset from the current values.
        /// </summary>
        internal ConventionalWedgeOffset BuildResult()
        {
            return new ConventionalWedgeOffset { Primary = _primary.Value, Secondary = _secondary.Value, Tertiary = _tertiary.Value };
        }
    }
}
