/*
 * Wraps five observable sources (a solid, its top, side and end contours and a transformation
 * matrix) in value properties that share one notification lock. Null sources become read-only
 * placeholders holding the default value, so every property always has a source. Update swaps all
 * sources inside one locked scope. The matrix property shows its source converted from millimetres
 * into the current display distance unit.
 */
using BaseUtil.Net;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using FoundationCLI.Geometry3D;

namespace Minoza.Model.Tool
{
    internal class TransformableSolid : ITransformableSolid
    {
        private readonly ValueProperty<ISolid> _solidProperty;
        private readonly ValueProperty<IContour> _topProperty;
        private readonly ValueProperty<IContour> _sideProperty;
        private readonly ValueProperty<IContour> _endProperty;
        private readonly ValueProperty<TransformationMatrix> _transformationMatrixProperty;
        /// <summary>
        /// The same lock is given to every property builder, so all five properties notify through
        /// it; it wraps the provider's shared property-changed lock.
        /// </summary>
        private readonly NotificationLock _notificationLock;
        private readonly DistanceTransformationMatrixConverter _distanceTransformationMatrixConverter;

        #region Implementation of ITransformableSolid

        public IValueProperty<ISolid> Solid
        {
            get { return _solidProperty; }
        }

        public IValueProperty<IContour> Top
        {
            get { return _topProperty; }
        }

        public IValueProperty<IContour> Side
        {
            get { return _sideProperty; }
        }

        public IValueProperty<IContour> End
        {
            get { return _endProperty; }
        }

        public IValueProperty<TransformationMatrix> TransformationMatrix
        {
            get { return _transformationMatrixProperty; }
        }

        #endregion
        public TransformableSolid(IObservableValue<ISolid> solid, IObservableValue<IContour> top, IObservableValue<IContour> side, IObservableValue<IContour> end, IObservableValue<TransformationMatrix> transformationMatrix)
        {

            // The lock must exist before the Initialize methods run, because each builder is
            // scoped to it.
            _notificationLock = new NotificationLock(NotificationLockProvider.Instance.PropertyChangedLock);

            InitializeSolid(this.DummyIfNull(solid), out _solidProperty);
            InitializeContour(this.DummyIfNull(top), out _topProperty);
            InitializeContour(this.DummyIfNull(side), out _sideProperty);
            InitializeContour(this.DummyIfNull(end), out _endProperty);
            InitializeTransformationMatrix(this.DummyIfNull(transformationMatrix), out _transformationMatrixProperty, out _distanceTransformationMatrixConverter);
        }

        public void Update(IObservableValue<ISolid> solid, IObservableValue<IContour> top, IObservableValue<IContour> side, IObservableValue<IContour> end, IObservableValue<TransformationMatrix> transformationMatrix)
        {
            // The five sources are swapped within a single scope of the lock shared by all
            // properties, so they change together under it.
            using (_notificationLock.GetLockedScope())
            {
                _solidProperty.ObservableValue = this.DummyIfNull(solid);
                _topProperty.ObservableValue = this.DummyIfNull(top);
                _sideProperty.ObservableValue = this.DummyIfNull(side);
                _endProperty.ObservableValue = this.DummyIfNull(end);
                _transformationMatrixProperty.ObservableValue = this.DummyIfNull(transformationMatrix);
            }
        }

        /// <summary>
        /// Returns the given source, or for null a new read-only observable built with no logging
        /// callback whose value is default(T), for example null for ISolid and IContour.
        /// </summary>
        private IObservableValue<T> DummyIfNull<T>(IObservableValue<T> observable)
        {
            IObservableValue<T> result = observable;
            if (observable == null)
                result = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<T>(null).SetReadOnly(true).SetValue(default(T)).BuildResult();

            return result;
        }

        #region Checker factory
        private void InitializeSolid(IObservableValue<ISolid> solid, out ValueProperty<ISolid> solidProperty)
        {
            // The scope sets the pooled builder's lock to _notificationLock for this build. When
            // disposed, it restores the builder's previous lock, as set up in BuilderUtils.
            using (BuilderUtils.CreateValuePropertyBuilder(out ValuePropertyBuilder<ISolid> builder, _notificationLock))
            {
                solidProperty = builder.SetSourceValue(solid).BuildResult();
            }
        }

        private void InitializeContour(IObservableValue<IContour> contour, out ValueProperty<IContour> contourProperty)
        {
            using (BuilderUtils.CreateValuePropertyBuilder(out ValuePropertyBuilder<IContour> builder, _notificationLock))
            {
                contourProperty = builder.SetSourceValue(contour).BuildResult();
            }
        }

        private void InitializeTransformationMatrix(IObservableValue<TransformationMatrix> transformationMatrix, out ValueProperty<TransformationMatrix> transformationMatrixProperty, out DistanceTransformationMatrixConverter distanceTransformationMatrixConverter)
        {
            // The converter is created before the builder so it can be attached. Its source unit
            // is fixed to millimetres, and it rebuilds its matrix when the display distance unit
            // changes.
            distanceTransformationMatrixConverter = new DistanceTransformationMatrixConverter(UnitType.Millimeter);
            using (BuilderUtils.CreateValuePropertyBuilder(out ValuePropertyBuilder<TransformationMatrix> builder, _notificationLock))
            {
                // The property is read-only and has the converter attached, so it exposes the
                // source matrix multiplied by the display unit matrix.
                transformationMatrixProperty = builder
                    .SetSourceValue(transformationMatrix)
                    .SetReadOnly(true)
                    .SetConverter(_distanceTransformationMatrixConverter)
                    .BuildResult();
            }
        }

        #endregion

        /// <summary>
        /// The lock is disposed first, then each property, then the converter, which detaches it
        /// from the distance unit setting.
        /// </summary>
        public void Dispose()
        {
            _notificationLock?.Dispose();
            _solidProperty?.Dispose();
            _topProperty?.Dispose();
            _sideProperty?.Dispose();
            _endProperty?.Dispose();
            _transformationMatrixProperty?.Dispose();
            _distanceTransformationMatrixConverter?.Dispose();
        }
    }
}
