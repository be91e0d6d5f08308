/*
 * Keeps the start and range of an index axis and a depth axis equal to the volumetric limits of a
 * total focusing method computation zone, converting units. BindToConfiguration sets the starting
 * values for each axis that is present and then subscribes to the zone's minimum and maximum. A
 * change to the minimum resets both start and range, because the range is the maximum minus the
 * minimum; a change to the maximum resets only the range. All subscriptions are released together
 * by Dispose.
 */
namespace Minoza.Model.Layout.Scans
{
    using System;
    using BaseUtil.Net.Extensions;
    using BaseUtil.Net.Unit;
    using BaseUtil.Net.Value.Presentation;
    using BaseUtil.Net.Disposable;
    using Minoza.Model.Layout.Axes;
    using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;

    class TotalFocusingMethodAxisSynchronizer : IDisposable
    {
        private IComputationZone _computationZone;
        private IAxis _indexAxis;
        private IAxis _depthAxis;
        private readonly DisposableComposite _disposables = new DisposableComposite();

        /// <summary>
        /// The zone is required, but either axis may be null and is then left alone. The start and
        /// range are set before subscribing, so the axes match the zone at once.
        /// </summary>
        public void BindToConfiguration(IComputationZone computationZone, IAxis indexAxis, IAxis depthAxis)
        {
            computationZone.ThrowIfNull("computationZone");
            this._computationZone = computationZone;
            this._indexAxis = indexAxis;
            this._depthAxis = depthAxis;

            if (this._indexAxis != null)
            {
                this.UpdateIndexMinimum();
                this._disposables.Add(this._computationZone.VolumetricIndexMinimum.CreateValueActionTrigger(this.OnIndexMinimumChanged));
                this._disposables.Add(this._computationZone.VolumetricIndexMaximum.CreateValueActionTrigger(this.OnIndexMaximumChanged));
            }

            if (this._depthAxis != null)
            {
                this.UpdateDepthMinimum();
                this._disposables.Add(this._computationZone.VolumetricDepthMinimum.CreateValueActionTrigger(this.OnDepthMinimumChanged));
                this._disposables.Add(this._computationZone.VolumetricDepthMaximum.CreateValueActionTrigger(this.OnDepthMaximumChanged));
            }
        }

        public void Dispose()
        {
            this._disposables?.Dispose();
        }

        /// <summary>
        /// The minimum is converted into the start's unit. The range is then recomputed because it
        /// depends on the minimum.
        /// </summary>
        private void UpdateIndexMinimum()
        {
            this._indexAxis.Start.Value = this.GetConvertedValue(this._computationZone.VolumetricIndexMinimum, this._indexAxis.Start);
            this.UpdateIndexRange();
        }

        private void UpdateIndexRange()
        {
            // Both limits are converted into the range's unit before subtracting; for example, a
            // minimum of 10 mm and a maximum of 60 mm give a range of 50 mm.
            this._indexAxis.Range.Value = this.GetConvertedValue(this._computationZone.VolumetricIndexMaximum, this._indexAxis.Range) - this.GetConvertedValue(this._computationZone.VolumetricIndexMinimum, this._indexAxis.Range);
        }

        /// <summary>
        /// The depth minimum becomes the depth start in the start's unit, and the depth range is
        /// then recomputed.
        /// </summary>
        private void UpdateDepthMinimum()
        {
            this._depthAxis.Start.Value = this.GetConvertedValue(this._computationZone.VolumetricDepthMinimum, this._depthAxis.Start);
            this.UpdateDepthRange();
        }

        private void UpdateDepthRange()
        {
            // Depth range is the converted maximum minus the converted minimum, the same as the
            // index range.
            this._depthAxis.Range.Value = this.GetConvertedValue(this._computationZone.VolumetricDepthMaximum, this._depthAxis.Range) - this.GetConvertedValue(this._computationZone.VolumetricDepthMinimum, this._depthAxis.Range);
        }

        private void OnIndexMinimumChanged(double value)
        {
            this.UpdateIndexMinimum();
        }

        private void OnIndexMaximumChanged(double value)
        {
            this.UpdateIndexRange();
        }

        private void OnDepthMinimumChanged(double value)
        {
            this.UpdateDepthMinimum();
        }

        private void OnDepthMaximumChanged(double value)
        {
            this.UpdateDepthRange();
        }

        /// <summary>
        /// Returns the source value expressed in the destination property's unit.
        /// </summary>
        private double GetConvertedValue(INumericProperty<double> source, INumericProperty<double> destination)
        {
            return UnitUtils.Convert(source.Value, source.Unit, destination.Unit);
        }
    }
}
