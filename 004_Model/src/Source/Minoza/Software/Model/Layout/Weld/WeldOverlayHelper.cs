/*
 * Controls whether a weld overlay and its center line are visible, based on a group's probe
 * assembly, two show flags and an optional specimen. BindToConfiguration sizes the overlay to two
 * axes, binds the updater to it, computes both visibilities once, and then subscribes to later
 * changes. Every overlay recomputation also re-subscribes to the current assembly's skew angle,
 * because a new assembly brings its own skew-angle property. UnbindConfiguration clears the
 * subscriptions and the overlay axes, while Dispose releases the published properties.
 */
using System;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Math;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Specimen;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Layout.Weld
{
    public class WeldOverlayHelper : IDisposable
    {
        private readonly WeldOverlayUpdater _weldOverlayUpdater = new WeldOverlayUpdater();
        private readonly WeldOverlay _weldOverlay = new WeldOverlay();

        private readonly ValueProperty<bool> _isWeldOverlayVisibleProperty;
        private readonly ValueProperty<bool> _isCenterLineVisibleProperty;

        private readonly ObservableValue<bool> _isWeldOverlayVisible;
        private readonly ObservableValue<bool> _isCenterLineVisible;

        /// <summary>
        /// Kept outside _disposables because it is replaced on every overlay update to follow the
        /// current assembly's skew angle.
        /// </summary>
        private PropertyChangeActionTrigger _skewAngleObserver;
        private IGroup _group;

        private IValueProperty<bool> _showWeld;
        private IValueProperty<bool> _showCenterLine;
        private ISpecimen _specimen;

        /// <summary>
        /// When false, the overlay stays hidden while the specimen is a pipe scanned axially.
        /// </summary>
        private readonly bool _showWhenPipeAxial;

        private readonly DisposableComposite _disposables = new DisposableComposite();

        public IWeldOverlay WeldOverlay => _weldOverlay;

        public IValueProperty<bool> IsWeldOverlayVisible => _isWeldOverlayVisibleProperty;

        public IValueProperty<bool> IsCenterLineVisible => _isCenterLineVisibleProperty;

        public WeldOverlayHelper()
            : this(showWhenPipeAxial: true)
        {
        }

        /// <summary>
        /// The overlay starts hidden and the center line starts visible until BindToConfiguration
        /// recomputes both. The public properties are built on these two observable values.
        /// </summary>
        public WeldOverlayHelper(bool showWhenPipeAxial)
        {
            _showWhenPipeAxial = showWhenPipeAxial;

            _isWeldOverlayVisible = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>().SetValue(false).BuildResult();
            _isWeldOverlayVisibleProperty = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>().SetSourceValue(_isWeldOverlayVisible).BuildResult();

            _isCenterLineVisible = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>().SetValue(true).BuildResult();
            _isCenterLineVisibleProperty = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>().SetSourceValue(_isCenterLineVisible).BuildResult();
        }

        public void BindToConfiguration(IAxis horizontalAxis, IAxis verticalAxis, ITransformableWeldSolid weldSolid, ICustomWeldOverlay customWeldOverlay, IGroup group, IValueProperty<bool> showWeld, IValueProperty<bool> showCenterLine)
        {
            // With a null specimen, IsOnPipeAxial is false, so the overlay is never suppressed for
            // axial pipes; showMultipleLegs is passed as null.
            BindToConfiguration(horizontalAxis, verticalAxis, weldSolid, customWeldOverlay, group, showWeld, showCenterLine, null, null);
        }

        public void BindToConfiguration(IAxis horizontalAxis, IAxis verticalAxis, ITransformableWeldSolid weldSolid, ICustomWeldOverlay customWeldOverlay, IGroup group, IValueProperty<bool> showWeld, IValueProperty<bool> showCenterLine, IValueProperty<bool> showMultipleLegs, ISpecimen specimen)
        {
            // Only the axes are null-checked. group, showWeld and showCenterLine are read right
            // after this, so they must also be non-null.
            if (horizontalAxis == null)
            {
                throw new ArgumentNullException(nameof(horizontalAxis));
            }

            if (verticalAxis == null)
            {
                throw new ArgumentNullException(nameof(verticalAxis));
            }

            _specimen = specimen;
            _group = group;
            _showWeld = showWeld;
            _showCenterLine = showCenterLine;

            // The overlay is sized to the axes' current start and range before the updater is
            // bound to it.
            _weldOverlay.Initialize(horizontalAxis.Start, horizontalAxis.Range, verticalAxis.Start, verticalAxis.Range);
            _weldOverlayUpdater.BindToConfiguration(_weldOverlay, weldSolid, customWeldOverlay, showMultipleLegs);

            // Computed right away so the flags reflect this configuration before any change
            // notification arrives.
            UpdateWeldOverlayVisibility();
            UpdateCenterLine();

            // These triggers are collected so that UnbindConfiguration and Dispose can release
            // them together.
            _disposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_group.SourceProbeAssembly, _ => UpdateWeldOverlayVisibility()));
            _disposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_showWeld, _ => UpdateWeldOverlayVisibility()));
            _disposables.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_showCenterLine, _ => UpdateCenterLine()));
        }

        public void UnbindConfiguration()
        {
            _disposables.Clear();
            // Null bounds clear the overlay's axis extents after unbinding.
            _weldOverlay.Initialize(null, null, null, null);
            _weldOverlayUpdater.UnbindConfiguration();
            _skewAngleObserver?.Dispose();
        }

        private void DisableWeldOverlayVisibility()
        {
            _isWeldOverlayVisible.Value = false;
        }

        private void UpdateWeldOverlayVisibility()
        {
            // The flag is reset to false before it is recomputed, so a result of true still passes
            // through false.
            DisableWeldOverlayVisibility();

            var skewAngle = _group.SourceProbeAssembly.Value.Pulser.MechanicalSettings.SkewAngle;

            // The previous skew-angle trigger is disposed before a new one is made, so only one
            // skew observer is live at a time.
            _skewAngleObserver?.Dispose();
            _skewAngleObserver = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(skewAngle, _ => UpdateWeldOverlayVisibility());

            _isWeldOverlayVisible.Value = CanShowOverlay() && GetWeldOverlayVisibility(skewAngle);

            UpdateCenterLine();
        }

        private void UpdateCenterLine()
        {
            var skewAngle = _group.SourceProbeAssembly.Value.Pulser.MechanicalSettings.SkewAngle;
            // The center line needs a skew of about 90 or 270 degrees, but unlike the overlay it
            // ignores showWeld and the pipe-axial rule. For example, a skew of 270 with
            // show-center-line on shows it, while 180 hides it.
            var focusDistanceVisibility = Comparison.AreApproximatelyEqual(skewAngle.Value, 90.0) || Comparison.AreApproximatelyEqual(skewAngle.Value, 270.0);
            _isCenterLineVisible.Value = _showCenterLine.Value && focusDistanceVisibility;
        }

        private bool GetWeldOverlayVisibility(IValueProperty<double> skewAngle)
        {
            return _showWeld.Value && (Comparison.AreApproximatelyEqual(skewAngle.Value, 90.0) || Comparison.AreApproximatelyEqual(skewAngle.Value, 270.0));
        }

        private bool CanShowOverlay()
        {
            // Returns true unless the specimen is an axial pipe and the helper was created with
            // showWhenPipeAxial set to false.
            return !IsOnPipeAxial() || _showWhenPipeAxial;
        }

        private bool IsOnPipeAxial()
        {
            // A null specimen gives false through the null-conditional comparison, and && stops
            // before _specimen.Pipe is read.
            return _specimen?.PartType.Value == PartType.Pipe && _specimen.Pipe.ScanOrientation.Value == ScanOrientation.Axial;
        }

        public void Dispose()
        {
            // Unlike UnbindConfiguration, Dispose does not reset the overlay's axis bounds.
            _weldOverlayUpdater?.UnbindConfiguration();
            _isWeldOverlayVisibleProperty?.Dispose();
            _isWeldOverlayVisible?.Dispose();
            _isCenterLineVisibleProperty?.Dispose();
            _isCenterLineVisible?.Dispose();
            _skewAngleObserver?.Dispose();
            _disposables?.Dispose();
        }
    }
}
