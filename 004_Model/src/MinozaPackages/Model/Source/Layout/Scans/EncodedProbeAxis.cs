/*
 * Builds a probe display axis from a business axis plus a read-only translation offset computed
 * from the inspection state. The offset adds an encoder or playback position, a probe start and
 * index offset that only count for TOFD, and, during playback, the data area's index start.
 * GetTranslationOffset supplies that value, and every subscribed change only calls
 * NotifyValuePropertyChanged so that listeners re-read it. The constructor subscribes to the
 * business axis, the index encoder position, the probe index offset, the playback index position
 * and the inspection's playback-position change. Dispose detaches all of them and disposes the
 * offset value and the axis. The inspection may be null; then only the business axis and the probe
 * index offset drive the offset.
 */
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Data;
using Minoza.Model.Generic;
using Minoza.Model.Inspection;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Layout.Scans
{
    public class EncodedProbeAxis : IDisposable
    {
        private readonly ObservableValue<double> _translationOffset;
        private readonly NumericPropertyAxis _probeAxis;
        private readonly IReadOnlyAxis _businessProbeAxis;
        private readonly IObservableValue<double> _indexEncoderPosition;
        private readonly IObservableValue<double> _probeIndexOffset;
        private readonly IInternalInspection _inspection;
        private readonly IObservableValue<double> _indexResolution;
        /// <summary>
        /// Not readonly because the inspection can report a new playback position source, which is
        /// then swapped in.
        /// </summary>
        private IObservableValue<long> _playbackIndexPosition;
        private readonly FormationType _formationType;

        public INumericProperty<double> Start
        {
            get { return _probeAxis.Start; }
        }

        public INumericProperty<double> Range
        {
            get { return _probeAxis.Range; }
        }

        public EncodedProbeAxis(IReadOnlyAxis probeAxis, IObservableValue<double> probeIndexOffset, IInternalInspection inspection, FormationType formationType)
        {
            _businessProbeAxis = probeAxis;
            // Null-conditional access lets the inspection be null; the dependent fields are then
            // null and skipped below.
            _indexEncoderPosition = inspection?.DistanceIndexPosition;
            _probeIndexOffset = probeIndexOffset;
            _inspection = inspection;
            _indexResolution = inspection?.InternalPatch.BusinessDataArea.IndexCellResolution;
            _formationType = formationType;
            _playbackIndexPosition = _inspection?.PlaybackIndexPosition;

            // The value comes from the GetTranslationOffset delegate and is read-only, so it is
            // always derived from its sources and never set directly.
            _translationOffset = ValueBuilderPool.Instance
                                     .GetObservableValueBuilderInstance<double>((Action<string>)null, ".ctor")
                .SetValue(GetTranslationOffset, false)
                .SetUnitType(UnitType.Distance)
                .SetReadOnly(true)
                .BuildResult();
            // The offset is handed to the axis, which ties the display axis to the computed shift.
            _probeAxis = new NumericPropertyAxis(probeAxis, Units.Instance.DistanceUnitType.ChoiceValue, null, _translationOffset);

            _businessProbeAxis.Changed += OnSurfaceAxisChanged;
            if (_indexEncoderPosition != null)
            {
                _indexEncoderPosition.ValueChanged += OnIndexEncoderPosition_ValueChanged;
            }

            // Subscribed without a null check, so the probe index offset passed in must not be
            // null.
            _probeIndexOffset.ValueChanged += OnProbeIndexOffset_ValueChanged;

            if (_playbackIndexPosition != null)
            {
                _playbackIndexPosition.ValueChanged += OnPlaybackIndexPosition_ValueChanged;
            }

            if (_inspection != null)
            {
                _inspection.PlaybackIndexPositionPropertyChanged += OnPlaybackIndexPosition_PropertyChanged;
            }
        }

        public void Dispose()
        {
            _businessProbeAxis.Changed -= OnSurfaceAxisChanged;
            if (_indexEncoderPosition != null)
            {
                _indexEncoderPosition.ValueChanged -= OnIndexEncoderPosition_ValueChanged;
            }
            _probeIndexOffset.ValueChanged -= OnProbeIndexOffset_ValueChanged;

            if (_playbackIndexPosition != null)
            {
                _playbackIndexPosition.ValueChanged -= OnPlaybackIndexPosition_ValueChanged;
            }
            if (_inspection != null)
            {
                _inspection.PlaybackIndexPositionPropertyChanged -= OnPlaybackIndexPosition_PropertyChanged;
            }

            _translationOffset.Dispose();
            _probeAxis.Dispose();
        }

        /// <summary>
        /// Example for TOFD in playback: axis start 5, probe index offset 2, encoder 100 and index
        /// start 3 give −5 + 2 + 100 + 3 = 100.
        /// </summary>
        private double GetTranslationOffset()
        {
            var encoderPosition = GetEncoderPosition();
            var probeAxisStartOffset = GetProbeAxisStartOffset();
            var probeIndexOffset = GetProbeIndexOffset();
            var indexStart = GetIndexStart();
            return probeAxisStartOffset + probeIndexOffset + encoderPosition + indexStart;
        }

        private bool IsInAcquisition()
        {
            // A missing playback position is read as live acquisition rather than playback.
            return (_playbackIndexPosition == null);
        }

        private double GetIndexStart()
        {
            if (_inspection == null)
            {
                return 0;
            }

            if (IsInAcquisition())
            {
                return 0;
            }

            IBoundedValue<double> indexStart = _inspection.InternalPatch.BusinessDataArea.IndexStart;
            // The index start is converted into the distance unit so it can be added to the other
            // distances.
            return UnitUtils.Convert(indexStart.Value, indexStart.Unit, UnitType.Distance);
        }

        private double GetProbeIndexOffset()
        {
            // Only TOFD formations add the probe index offset.
            if(_formationType != FormationType.Tofd)
            {
                return 0;
            }

            return _probeIndexOffset.Value;
        }

        private double GetProbeAxisStartOffset()
        {
            if (_formationType != FormationType.Tofd)
            {
                return 0;
            }

            // For TOFD the business axis start is subtracted, shifting the axis back by its own
            // start.
            return -_businessProbeAxis.Start;
        }


        private double GetEncoderPosition()
        {
            // Manual inspections carry no encoder offset; with no inspection the check fails and
            // the later sources are used.
            if (_inspection?.Type != null && _inspection.Type.Value == InspectionType.Manual)
            {
                return 0;
            }
            
            if (_playbackIndexPosition != null && _indexResolution != null)
            {
                // In playback the position is a cell index: 200 cells at a 0.5 mm resolution gives
                // 100 mm.
                return _playbackIndexPosition.Value * UnitUtils.Convert(_indexResolution.Value, _indexResolution.Unit, UnitType.Distance);
            }
            
            // In acquisition the raw encoder distance is used, or 0 when there is no encoder.
            if (_indexEncoderPosition == null)
            {
                return 0;
            }
            return _indexEncoderPosition.Value;
        }

        private void OnSurfaceAxisChanged(object obj)
        {
            _translationOffset.NotifyValuePropertyChanged();
        }

        private void OnIndexEncoderPosition_ValueChanged(object sender, EventArgs e)
        {
            _translationOffset.NotifyValuePropertyChanged();
        }

        private void OnProbeIndexOffset_ValueChanged(object sender, EventArgs e)
        {
            _translationOffset.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Moves the value subscription from the old playback position to the new one, which also
        /// changes what IsInAcquisition reports, then notifies.
        /// </summary>
        private void OnPlaybackIndexPosition_PropertyChanged()
        {
            if (_playbackIndexPosition != null)
            {
                _playbackIndexPosition.ValueChanged -= OnPlaybackIndexPosition_ValueChanged;
            }
            _playbackIndexPosition = _inspection.PlaybackIndexPosition;
            if (_playbackIndexPosition != null)
            {
                _playbackIndexPosition.ValueChanged += OnPlaybackIndexPosition_ValueChanged;
            }
            _translationOffset.NotifyValuePropertyChanged();
        }

        private void OnPlaybackIndexPosition_ValueChanged(object sender, EventArgs e)
        {
            _translationOffset.NotifyValuePropertyChanged();
        }
    }
}
