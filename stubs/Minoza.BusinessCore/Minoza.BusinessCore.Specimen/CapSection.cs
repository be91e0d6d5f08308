// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// Keeps the width and height of a weld cap.
    /// </summary>
    public sealed class CapSection : IWeldCap, IDisposable
    {
        private readonly BoundedValue<double> _width;
        private readonly BoundedValue<double> _height;

        /// <summary>
        /// Creates a cap of half width <paramref name="width"/> and height <paramref name="height"/>, in millimetres.
        /// </summary>
        public CapSection(double width, double height)
        {
            _width = SpecimenValues.Create(width, 0.0, 1000.0, 0.01, UnitType.Millimeter, nameof(Width));
            _height = SpecimenValues.Create(height, 0.0, 100.0, 0.01, UnitType.Millimeter, nameof(Height));
        }

        /// <inheritdoc/>
        public IBoundedValue<double> Width => _width;

        /// <inheritdoc/>
        public IBoundedValue<double> Height => _height;

        /// <summary>
        /// Releases the values.
        /// </summary>
        public void Dispose()
        {
            _width.Dispose();
            _height.Dispose();
        }
    }
}
