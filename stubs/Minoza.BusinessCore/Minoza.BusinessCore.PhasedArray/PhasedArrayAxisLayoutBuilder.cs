// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.ProbeWedge;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// Edits the element layout of a phased array transducer along one axis (distances in metres).
    /// </summary>
    public sealed class PhasedArrayAxisLayoutBuilder
    {
        private readonly PhasedArrayAxisLayoutType _type;
        private readonly BoundedValue<double> _referencePoint;
        private readonly BoundedValue<double> _elementLength;
        private readonly BoundedValue<int> _elementQuantity;
        private double _elementGap;
        private double _casingLength;

        internal PhasedArrayAxisLayoutBuilder(PhasedArrayAxisLayoutType type)
        {
            _type = type;
            _referencePoint = EquipmentValues.Unbounded(0.0, UnitType.Meter, nameof(ReferencePoint));
            _elementLength = EquipmentValues.Bounded(0.0, 0.0, 1.0, UnitType.Meter, nameof(ElementLength));
            _elementQuantity = EquipmentValues.Bounded(1, 1, 1024, UnitType.None, nameof(ElementQuantity));
        }

        /// <summary>
        /// Distance from the casing reference to the first element.
        /// </summary>
        public IBoundedValue<double> ReferencePoint => _referencePoint;

        /// <summary>
        /// Length of an element.
        /// </summary>
        public IBoundedValue<double> ElementLength => _elementLength;

        /// <summary>
        /// Number of elements along the axis.
        /// </summary>
        public IBoundedValue<int> ElementQuantity => _elementQuantity;

        /// <summary>
        /// Takes the values of a layout (a missing layout is one element long).
        /// </summary>
        internal void Initialize(PhasedArrayAxisLayout layout)
        {
            _referencePoint.SetValue(layout?.ReferencePoint ?? 0.0);
            _elementLength.SetValue(layout?.ElementLength ?? 0.0);
            _elementQuantity.SetValue(layout == null ? 1 : System.Math.Max(1, layout.ElementQuantity));
            _elementGap = layout?.ElementGap ?? 0.0;
            _casingLength = layout?.CasingLength ?? 0.0;
        }

        /// <summary>
        /// Makes the values read-only or editable.
        /// </summary>
        internal void SetReadOnly(bool isReadOnly)
        {
            _referencePoint.IsReadOnly = isReadOnly;
            _elementLength.IsReadOnly = isReadOnly;
            _elementQuantity.IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// The layout from the current values (the casing grows to hold the elements).
        /// </summary>
        internal PhasedArrayAxisLayout BuildResult()
        {
            return new PhasedArrayAxisLayout
            {
                Type = _type,
                ReferencePoint = _referencePoint.Value,
                ElementLength = _elementLength.Value,
                ElementGap = _elementGap,
                ElementQuantity = _elementQuantity.Value,
                CasingLength = System.Math.Max(_casingLength, _elementQuantity.Value * (_elementLength.Value + _elementGap))
            };
        }
    }
}
