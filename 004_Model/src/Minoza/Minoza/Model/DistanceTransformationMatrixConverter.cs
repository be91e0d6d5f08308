/*
 * Converts a transformation matrix into display units by premultiplying it with a matrix built
 * from a fixed source length unit. The unit matrix is rebuilt whenever the shared distance unit
 * setting changes, and Changed is raised so consumers convert again. Dispose ends that
 * subscription.
 */
using System;
using BaseUtil.Net;
using BaseUtil.Net.Unit;
using FoundationCLI.Geometry3D;

namespace Minoza.Model.Tool
{
    /// <summary>
    /// Convert the input transformation matrix by applying the current unit transformation (from x to y)
    /// </summary>
    public class DistanceTransformationMatrixConverter : IValueConverter<TransformationMatrix>, IDisposable
    {
        private readonly UnitType _unitFrom;
        private TransformationMatrix _unitTransformationMatrix;

        
        public event EventHandler Changed;

        public DistanceTransformationMatrixConverter(UnitType unitFrom)
        {
            // Only length units are accepted, since the matrix scales distances; any other
            // category throws before anything is subscribed.
            if (UnitUtils.GetUnitTypeCategory(unitFrom) != UnitCategory.Length)
                throw new ArgumentException("Invalid unit type for length transformation matrix.");

            _unitFrom = unitFrom;
            _unitTransformationMatrix = MatrixUtils.CreateDisplayUnitTransformationMatrix(_unitFrom);
            // The singleton's event keeps this instance reachable until Dispose unsubscribes.
            Units.Instance.DistanceUnitType.PropertyChanged += OnDistanceUnitTypePropertyChanged;
        }

        public TransformationMatrix Convert(TransformationMatrix value)
        {
            if (value == null)
                return null;

            return _unitTransformationMatrix*value;
        }

        public TransformationMatrix ConvertBack(TransformationMatrix value)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            Units.Instance.DistanceUnitType.PropertyChanged -= OnDistanceUnitTypePropertyChanged;
        }

        private void OnDistanceUnitTypePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change of the unit's Value rebuilds the matrix; other property names are
            // ignored. Changed is raised with null event arguments.
            if (e.PropertyName == nameof(Units.Instance.DistanceUnitType.Value))
            {
                _unitTransformationMatrix = MatrixUtils.CreateDisplayUnitTransformationMatrix(_unitFrom);
                Changed?.Invoke(this, null);
            }
        }
    }
}
