// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// Keeps the height of a section of a weld bevel.
    /// </summary>
    public class BevelSection : IWeldSection, IDisposable
    {
        private readonly BoundedValue<double> _height;

        /// <summary>
        /// Creates a section <paramref name="height"/> millimetres high.
        /// </summary>
        public BevelSection(double height)
        {
            _height = SpecimenValues.Create(height, 0.0, 1000.0, 0.01, UnitType.Millimeter, nameof(Height));
        }

        /// <inheritdoc/>
        public IBoundedValue<double> Height => _height;

        /// <summary>
        /// Releases the values.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the values.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _height.Dispose();
            }
        }
    }
}
