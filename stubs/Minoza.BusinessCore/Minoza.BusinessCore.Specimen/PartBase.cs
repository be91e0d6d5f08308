// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using FoundationCLI.Geometry3D;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// What all parts keep: the material, the length and the solid, recomputed when a watched dimension changes.
    /// </summary>
    public abstract class PartBase : IPart, IDisposable
    {
        private readonly List<IDisposable> _values = new List<IDisposable>();
        private readonly MaterialClass _materialClass;
        private readonly BoundedValue<double> _length;
        private readonly ObservableValue<ISolid> _shape;

        /// <summary>
        /// Creates a part of <paramref name="length"/> millimetres made of <paramref name="material"/>.
        /// </summary>
        protected PartBase(Material material, double length)
        {
            _materialClass = new MaterialClass(material);
            _length = Keep(SpecimenValues.Create(length, 1.0, 100000.0, 0.01, UnitType.Millimeter, nameof(Length)));
            _shape = Keep(SpecimenValues.CreateObservable<ISolid>(null, nameof(Shape), true));
            Watch(_length);
        }

        /// <inheritdoc/>
        public IMaterialClass MaterialClass => _materialClass;

        /// <inheritdoc/>
        public IBoundedValue<double> Length => _length;

        /// <inheritdoc/>
        public IObservableValue<ISolid> Shape => _shape;

        /// <summary>
        /// Releases the values.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Builds the solid from the current dimensions.
        /// </summary>
        protected abstract ISolid BuildShape();

        /// <summary>
        /// Recomputes the solid.
        /// </summary>
        protected void UpdateShape()
        {
            _shape.SetValue(BuildShape());
        }

        /// <summary>
        /// Recomputes the solid whenever <paramref name="value"/> changes.
        /// </summary>
        protected void Watch<T>(IObservableValue<T> value)
        {
            value.ValueChanged += (sender, e) => UpdateShape();
        }

        /// <summary>
        /// Keeps <paramref name="value"/> to release it with the part.
        /// </summary>
        protected TValue Keep<TValue>(TValue value)
            where TValue : IDisposable
        {
            _values.Add(value);
            return value;
        }

        /// <summary>
        /// Releases the values.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            _materialClass.Dispose();
            foreach (var value in _values)
            {
                value.Dispose();
            }
        }
    }
}
