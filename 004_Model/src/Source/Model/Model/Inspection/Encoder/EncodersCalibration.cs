/*
 * Runs a calibration session over every encoder the encoding exposes. Each business encoder is
 * wrapped in a model encoder and an EncoderCalibration, and the business pipeline is set to
 * deliver all encoder readings to a registered handler. That handler copies readings under a lock
 * into per-encoder holders, then posts a main-thread call that pushes position and raw tick into
 * each EncoderCalibration. Setting the holder map to null under the same lock pauses this flow, as
 * during an encoder reset or after leaving. Leave tears the session down once; Cancel restores
 * every encoder's original settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Threading;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Data;
using Minoza.BusinessCore.Mechanical;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.Model.Diagnostic;
using Minoza.Model.Inspection.Encoder.Calibration;
using BusinessEncoderIdentifier = Minoza.BusinessCore.Mechanical.EncoderIdentifier;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Tool;

namespace Minoza.Model.Inspection.Encoder
{
    internal sealed class EncodersCalibration : IEncodersCalibration, ILeavable
    {
        private readonly IEncoding _encoding;
        private readonly SynchronizedObservableReadOnlyDictionary
            <
                EncoderIdentifier,
                IEncoder,
                BusinessEncoderIdentifier,
                BusinessCore.Mechanical.IEncoder
            > _encoders;
        private readonly IReadOnlyDictionary<BusinessEncoderIdentifier, EncoderCalibration> _encoderCalibrationsMap;
        /// <summary>
        /// Guards _encoderCalibrationDatas and the holders in it between the pipeline handler and
        /// the main-thread handler.
        /// </summary>
        private readonly object _dataLock;
        private readonly DisposableComposite _disposables;
        private readonly Dispatcher _mainThreadDispatcher;
        private readonly EncoderIdentifierConverter _identifierConverter;
        private readonly IBusinessPipelineConfigurator _businessPipelineConfigurator;

        /// <summary>
        /// Latest reading per business encoder. It is null while readings are suspended, and both
        /// handlers then return without doing anything.
        /// </summary>
        private Dictionary<BusinessEncoderIdentifier, CalibrationEncoderData> _encoderCalibrationDatas;
        private IReadOnlyList<IEncoderCalibration> _encoderCalibrations;

        public IReadOnlyList<IEncoderCalibration> EncoderCalibrations => _encoderCalibrations;

        internal bool CanLeave { get; private set; }

        public event LeavedEventHandler Leaved;

        public EncodersCalibration(
            IEncoding encoding,
            IBusinessPipelineConfigurator businessPipelineConfigurator,
            IObservableValue<UnitType> systemDistanceUnitType,
            IObservableValue<UnitType> systemStepPerDistanceUnitType)
        {
            encoding.ThrowIfNull(nameof(encoding));

            _encoding = encoding;
            _businessPipelineConfigurator = businessPipelineConfigurator;

            _dataLock = new object();
            _disposables = new DisposableComposite();
            _identifierConverter = new EncoderIdentifierConverter();

            var businessEncoders = _encoding.Encoders;
            _encoders = CreateModelEncoders(businessEncoders);
            _encoderCalibrationsMap = CreateEncoderCalibrations(systemDistanceUnitType, systemStepPerDistanceUnitType);
            _encoderCalibrations = _encoderCalibrationsMap.Values.ToList();
            ConfigurePipeline();
            _encoderCalibrationDatas = CreateEncoderCalibrationData(businessEncoders);
            AddDisposablesToComposite();
            // Captures the constructing thread's dispatcher; every reading is later marshalled to
            // this thread before it reaches an EncoderCalibration.
            _mainThreadDispatcher = Dispatcher.CurrentDispatcher;
            CanLeave = true;
        }

        public void LeaveCalibrationState()
        {
            Leave();
        }

        /// <summary>
        /// Clears the holders first so readings arriving during the reset are dropped. It then
        /// rebuilds them, zeroed, from the encoder set present after the reset.
        /// </summary>
        public void ResetAllEncoders()
        {
            FreeEncoderPositions();
            _encoding.ResetAllEncoders();
            CreateEncoderPositions();
        }

        private void CreateEncoderPositions()
        {
            lock (_dataLock)
            {
                _encoderCalibrationDatas = CreateEncoderCalibrationData(_encoding.Encoders);
            }
        }

        /// <summary>
        /// Rolls every encoder back through its own restorer without leaving the session.
        /// </summary>
        public void Cancel()
        {
            foreach (var encoderCalibration in _encoderCalibrationsMap.Values)
            {
                encoderCalibration.RestoreOriginalSettings();
            }
        }

        /// <summary>
        /// A second call throws. The steps run inside a pipeline configuration scope: readings are
        /// suspended before the pipeline configuration is cleared and the model encoders are
        /// disposed, then the list is nulled and Leaved is raised last.
        /// </summary>
        public void Leave()
        {
            EnsureCanLeave();

            using (_businessPipelineConfigurator.GetPipelineConfigurationScope())
            {
                FreeEncoderPositions();
                ClearPipelineConfiguration();
                Unsubscribe();
                _disposables.Dispose();

                _encoderCalibrations = null;
                CanLeave = false;
                Leaved?.Invoke();
            }
        }

        /// <summary>
        /// Builds a new map under the lock that holds the same holder objects, so the caller's key
        /// set does not change if the field is later replaced.
        /// </summary>
        internal IReadOnlyDictionary<BusinessEncoderIdentifier, CalibrationEncoderData> GetLastEncoderDataCopy()
        {
            lock (_dataLock)
            {
                var result = new Dictionary<BusinessEncoderIdentifier, CalibrationEncoderData>();
                foreach (var businessIdentifierAndDataPair in _encoderCalibrationDatas)
                {
                    result.Add(businessIdentifierAndDataPair.Key, businessIdentifierAndDataPair.Value);
                }
                return result;
            }
        }

        /// <summary>
        /// Model-side dictionary kept in step with the business encoders; any change to it throws
        /// through the handler below.
        /// </summary>
        private SynchronizedObservableReadOnlyDictionary
            <
                EncoderIdentifier,
                IEncoder,
                BusinessEncoderIdentifier,
                BusinessCore.Mechanical.IEncoder
            > CreateModelEncoders(IObservableReadOnlyDictionary<BusinessEncoderIdentifier, BusinessCore.Mechanical.IEncoder> businessEncoders)
        {
            var converter = new EncoderConverter();
            var modelEncoders = new SynchronizedObservableReadOnlyDictionary<EncoderIdentifier, IEncoder, BusinessEncoderIdentifier, BusinessCore.Mechanical.IEncoder>(businessEncoders, _identifierConverter, converter, true, null);
            modelEncoders.CollectionChanged += OnBusinessEncoderCollectionChanged;
            return modelEncoders;
        }

        /// <summary>
        /// Throws on any collection change, since the calibration map and the reading holders are
        /// built once with a fixed key set.
        /// </summary>
        private static void OnBusinessEncoderCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            throw new NotSupportedException("Model assumes encoder list does never changes during encoder calibration.");
        }

        /// <summary>
        /// One EncoderCalibration per model encoder, keyed by business identifier.
        /// MainThreadDataHandler indexes the reading holders with these same keys, which come from
        /// the same business encoder set.
        /// </summary>
        private IReadOnlyDictionary<BusinessEncoderIdentifier, EncoderCalibration> CreateEncoderCalibrations(
            IObservableValue<UnitType> systemDistanceUnitType,
            IObservableValue<UnitType> systemStepPerDistanceUnitType)
        {
            var encoderCalibrationMap = new Dictionary<BusinessEncoderIdentifier, EncoderCalibration>(_encoders.Count);
            foreach (IEncoder modelEncoder in _encoders.Values)
            {
                BusinessEncoderIdentifier businessIdentifier = _identifierConverter.Convert(modelEncoder.Identifier);
                BusinessCore.Mechanical.IEncoder businessEncoder = _encoding.Encoders[businessIdentifier];
                var encoderCalibration = new EncoderCalibration(modelEncoder, businessEncoder, systemDistanceUnitType, systemStepPerDistanceUnitType);
                encoderCalibrationMap.Add(businessIdentifier, encoderCalibration);
            }
            return encoderCalibrationMap;
        }

        /// <summary>
        /// Turns on production of every encoder reading and registers the handler before the
        /// configuration is applied and the pipeline activated.
        /// </summary>
        private void ConfigurePipeline()
        {
            _businessPipelineConfigurator.ForceProduceAllEncoderReadings = true;
            _businessPipelineConfigurator.RegisterEncoderDataHandler(DataThreadHandler);
            _businessPipelineConfigurator.ApplyConfiguration();
            _businessPipelineConfigurator.ActivatePipeline();
        }

        private void ClearPipelineConfiguration()
        {
            _businessPipelineConfigurator.ForceProduceAllEncoderReadings = false;
            _businessPipelineConfigurator.ClearConfiguration();
        }

        private void AddDisposablesToComposite()
        {
            _disposables.Add(_encoders);
        }

        private void EnsureCanLeave()
        {
            if (CanLeave)
            {
                return;
            }

            const string Message = "Cannot leave a leaved calibration.";
            throw new InvalidOperationException(Message);
        }

        private void Unsubscribe()
        {
            _encoders.CollectionChanged -= OnBusinessEncoderCollectionChanged;
        }

        /// <summary>
        /// Copying happens under the lock, but the dispatch is posted after the lock is released,
        /// so this handler never waits on main-thread work.
        /// </summary>
        private void DataThreadHandler(IBusinessCycleData data)
        {
            lock (_dataLock)
            {
                if (_encoderCalibrationDatas == null)
                {
                    return;
                }

                Copy(data.EncoderReadings);
            }
            _mainThreadDispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)MainThreadDataHandler);
        }

        /// <summary>
        /// Readings whose identifier has no holder are skipped, and only value and raw position are
        /// kept. Callers must hold _dataLock.
        /// </summary>
        private void Copy(IReadOnlyDictionary<BusinessEncoderIdentifier, IEncoderData> encoderDatas)
        {
            foreach (var encoderIdentifierAndDataPair in encoderDatas)
            {
                if (!_encoderCalibrationDatas.TryGetValue(encoderIdentifierAndDataPair.Key, out CalibrationEncoderData calibrationEncoderData))
                {
                    continue;
                }

                IEncoderData encoderData = encoderIdentifierAndDataPair.Value;
                calibrationEncoderData.Position = encoderData.Value;
                calibrationEncoderData.RawPosition = encoderData.RawEncoderPosition;
            }
        }

        /// <summary>
        /// Pushes each holder into its EncoderCalibration under the lock, so a reset or leave
        /// cannot swap the map mid-loop. A null map means the posted call arrived after suspension,
        /// and it is ignored.
        /// </summary>
        private void MainThreadDataHandler()
        {
            lock (_dataLock)
            {
                if (_encoderCalibrationDatas == null)
                {
                    return;
                }

                foreach (var encoderCalibrationAndIdentifierPair in _encoderCalibrationsMap)
                {
                    BusinessEncoderIdentifier businessIdentifier = encoderCalibrationAndIdentifierPair.Key;
                    CalibrationEncoderData calibrationEncoderData = _encoderCalibrationDatas[businessIdentifier];
                    encoderCalibrationAndIdentifierPair.Value.SetBusinessEncoderData(calibrationEncoderData.Position, calibrationEncoderData.RawPosition);
                }
            }
        }

        private void FreeEncoderPositions()
        {
            lock (_dataLock)
            {
                _encoderCalibrationDatas = null;
            }
        }

        /// <summary>
        /// Each business encoder key gets a new holder whose position and raw position start at 0.
        /// </summary>
        private static Dictionary<BusinessEncoderIdentifier, CalibrationEncoderData> CreateEncoderCalibrationData(IReadOnlyDictionary<BusinessEncoderIdentifier, BusinessCore.Mechanical.IEncoder> businessEncoders) =>
            businessEncoders.Keys.ToDictionary(key => key, key => new CalibrationEncoderData());

        /// <summary>
        /// Mutable per-encoder holder written by the pipeline handler and read on the main thread,
        /// both under _dataLock.
        /// </summary>
        internal class CalibrationEncoderData
        {
            public double Position { get; set; }
            public int RawPosition { get; set; }
        }
    }
}
