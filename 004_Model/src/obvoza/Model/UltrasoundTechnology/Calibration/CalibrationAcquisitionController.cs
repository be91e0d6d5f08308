/*
 * Receives each pipeline cycle through WriteData and keeps, under the shared DataLock, the latest
 * C-scan samples per data identifier, the last first and second envelope collections, and the last
 * absolute I-crossing position. The Set...GroupDataAccessor methods choose which group data IDs
 * are picked out of each cycle, and WriteData skips any part whose accessor is unset or does not
 * report IsInitialized. GetCScanSample, SetToReference, GrabEnvelope and the position getters read
 * that state under the same lock. NewCScanDataAvailable tells listeners when a cycle brought fresh
 * C-scan data.
 */
using System;
using System.Collections.Generic;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Data;
using Minoza.BusinessCore.Pipeline;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.UltrasoundTechnology.Gate;

using CScanDataAccessor = Minoza.Model.UltrasoundTechnology.ICScanDataAccessor;
using CScanDataCollectionByContext = System.Collections.Generic.Dictionary<Minoza.BusinessCore.Pipeline.CScanDataIdentifier, Minoza.Model.UltrasoundTechnology.CScanData>;
using BusinessCScanData = Minoza.BusinessCore.Data.ICScanData;
using NewCScanDataEventHandler = System.Action;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    internal class CalibrationAcquisitionController : ICalibrationAcquisitionController, Minoza.BusinessCore.Calibration.ICalibrationEnvelopeGrabber, IReferenceAmplitudeSetter, CScanDataAccessor, IDisposable
    {
        /// <summary>
        /// Holds only the contexts from the most recent cycle that matched the C-scan group. It is
        /// cleared and refilled as a whole, so an identifier absent from that cycle is no longer
        /// found.
        /// </summary>
        private readonly CScanDataCollectionByContext _cScanDataCollection = new CScanDataCollectionByContext();
        /// <summary>
        /// Last envelope data copied in for the first and second envelope groups; each keeps its
        /// previous content when a cycle has no matching envelope.
        /// </summary>
        private readonly Data.BusinessCScanDataCollectionByContext _firstEnvelopeLastDataClone = new Data.BusinessCScanDataCollectionByContext();
        private readonly Data.BusinessCScanDataCollectionByContext _secondEnvelopeLastDataClone = new Data.BusinessCScanDataCollectionByContext();

        private IPhasedArrayConventionalContextGroup _contextGroup;
        private IGroupDataAccessor _cScanGroupDataAccessor;
        private IGroupDataAccessor _gateSynchronizationGroupDataAccessor;
        private IGroupDataAccessor _firstEnvelopeGroupDataAccessor;
        private IGroupDataAccessor _secondEnvelopeGroupDataAccessor;
        /// <summary>
        /// Both positions keep the value from the last cycle that had at least one gate window, and
        /// stay 0 until such a cycle arrives.
        /// </summary>
        private float _absoluteICrossingPosition;
        private float _absoluteICrossingPositionInSeconds;

        public event NewCScanDataEventHandler NewCScanDataAvailable;

        /// <summary>
        /// Guards every field that WriteData writes. Because it is exposed, a caller can hold it
        /// across several reads to see values from one cycle; Monitor locks are re-entrant, so the
        /// getters below still work inside such a block.
        /// </summary>
        public object DataLock { get; } = new object();

        public BusinessCore.Data.ICScanDataCollectionByContext GrabEnvelope()
        {
            lock(DataLock)
            {
                // The clone is taken inside the lock so it cannot interleave with CopyFrom in
                // WriteData.
                return _firstEnvelopeLastDataClone.DeepClone();
            }
        }

        public BusinessCore.Data.ICScanDataCollectionByContext GrabSecondEnvelope()
        {
            lock (DataLock)
            {
                return _secondEnvelopeLastDataClone.DeepClone();
            }
        }

        public float GetAbsoluteICrossingPosition()
        {
            lock (DataLock)
            {
                return _absoluteICrossingPosition;
            }
        }

        public float GetAbsoluteICrossingPositionInSeconds()
        {
            lock (DataLock)
            {
                return _absoluteICrossingPositionInSeconds;
            }
        }

        /// <summary>
        /// These setters take no lock and only store the reference. WriteData checks the accessors
        /// on every cycle, so a part starts being captured from the first cycle after its accessor
        /// is set and reports IsInitialized as true.
        /// </summary>
        public void SetContextGroup(IPhasedArrayConventionalContextGroup contextGroup)
        {
            _contextGroup = contextGroup;
        }

        public void SetCScanGroupDataAccessor(IGroupDataAccessor groupDataAccessor)
        {
            _cScanGroupDataAccessor = groupDataAccessor;
        }

        public void SetGateSynchronizationGroupDataAccessor(IGroupDataAccessor groupDataAccessor)
        {
            _gateSynchronizationGroupDataAccessor = groupDataAccessor;
        }

        public void SetFirstEnvelopeGroupDataAccessor(IGroupDataAccessor groupDataAccessor)
        {
            _firstEnvelopeGroupDataAccessor = groupDataAccessor;
        }

        public void SetSecondEnvelopeGroupDataAccessor(IGroupDataAccessor groupDataAccessor)
        {
            _secondEnvelopeGroupDataAccessor = groupDataAccessor;
        }

        /// <summary>
        /// If no sample exists for the identifier, the context group receives the Value of
        /// CScanData.CreateDefault(). _contextGroup must already be set.
        /// </summary>
        public void SetToReference(CScanDataIdentifier referenceAmplitudeGateDataId)
        {
            var cScanSample = GetCScanSample(referenceAmplitudeGateDataId);
            _contextGroup.SetToReferenceAmplitude(cScanSample.Value);
        }

        public void SetToReference(CScanDataIdentifier referenceAmplitudeGateDataId, uint contextId)
        {
            var cScanSample = GetCScanSample(referenceAmplitudeGateDataId);
            _contextGroup.SetToReferenceAmplitude(cScanSample.Value, contextId);
        }

        /// <summary>
        /// Returns the sample stored by the last matching cycle, or CScanData.CreateDefault() when
        /// the identifier is missing.
        /// </summary>
        public CScanData GetCScanSample(CScanDataIdentifier dataId)
        {
            lock(DataLock)
            {
                if (_cScanDataCollection.TryGetValue(dataId, out CScanData cScanData))
                {
                    return cScanData;
                }

                return CScanData.CreateDefault();
            }
        }

        /// <summary>
        /// Empties only the C-scan samples; the envelope clones and the I-crossing positions keep
        /// their values.
        /// </summary>
        public void Dispose()
        {
            _cScanDataCollection.Clear();
        }

        /// <summary>
        /// Runs once per cycle and does all captures under one lock, so a reader holding DataLock
        /// sees every part from the same cycle.
        /// </summary>
        public void WriteData(IBusinessCycleData cycleData)
        {
            var cScanDataReceived = false;

            lock (DataLock)
            {
                if (_cScanGroupDataAccessor?.IsInitialized == true)
                {
                    var matchingCScans = GetMatchingCScans(cycleData, _cScanGroupDataAccessor.GroupDataID);
                    if (matchingCScans != null)
                    {
                        // Cleared only once a matching collection is found, so a cycle without
                        // this group keeps the previous samples.
                        _cScanDataCollection.Clear();
                        foreach (CScanDataIdentifier dataId in matchingCScans.Keys)
                        {
                            var cScanData = matchingCScans[dataId];
                            // Each business sample is converted into a model CScanData by
                            // CScanData.Create.
                            _cScanDataCollection[dataId] = CScanData.Create(cScanData);
                        }

                        // The positions are refreshed only when the cycle has gate windows;
                        // otherwise the earlier values stay.
                        if (cycleData.GateSynchronization.GateWindows.Count > 0)
                        {
                            _absoluteICrossingPosition = cycleData.GateSynchronization.AbsoluteICrossingPosition;
                            _absoluteICrossingPositionInSeconds = cycleData.GateSynchronization.AbsoluteICrossingPositionInSeconds;
                        }

                        cScanDataReceived = true;
                    }
                }

                if (_gateSynchronizationGroupDataAccessor?.IsInitialized == true && cycleData.GateSynchronization.GateWindows.Count > 0)
                {
                    _absoluteICrossingPosition = cycleData.GateSynchronization.AbsoluteICrossingPosition;
                    _absoluteICrossingPositionInSeconds = cycleData.GateSynchronization.AbsoluteICrossingPositionInSeconds;
                }

                if (_firstEnvelopeGroupDataAccessor?.IsInitialized == true)
                {
                    var matchingEnvelope = GetMatchingEnvelope(cycleData, _firstEnvelopeGroupDataAccessor.GroupDataID);
                    if (matchingEnvelope != null)
                    {
                        _firstEnvelopeLastDataClone.CopyFrom(matchingEnvelope);
                    }
                }

                if (_secondEnvelopeGroupDataAccessor?.IsInitialized == true)
                {
                    var matchingEnvelope = GetMatchingEnvelope(cycleData, _secondEnvelopeGroupDataAccessor.GroupDataID);
                    if (matchingEnvelope != null)
                    {
                        _secondEnvelopeLastDataClone.CopyFrom(matchingEnvelope);
                    }
                }
            }

            // Raised after the lock is released, so handlers run without holding DataLock. It is
            // raised only when the C-scan group matched in this cycle; envelope-only updates raise
            // nothing.
            if (cScanDataReceived)
            {
                NewCScanDataAvailable?.Invoke();
            }
        }

        /// <summary>
        /// Returns the first collection whose GroupDataID equals groupDataId, or null if none does.
        /// For example, with collections for IDs 3 and 5 and groupDataId 5, the second is returned.
        /// </summary>
        private static BusinessCore.Data.ICScanDataCollectionByContext GetMatchingCScans(IBusinessCycleData cycleData, int groupDataId)
        {
            foreach (var cScans in cycleData.CScans)
            {
                if (cScans.GroupDataID == groupDataId)
                {
                    return cScans;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches on the uncorrected envelope data's group ID and returns only that uncorrected
        /// collection. A null result means the cycle carried no envelope for the group.
        /// </summary>
        private static BusinessCore.Data.ICScanDataCollectionByContext GetMatchingEnvelope(IBusinessCycleData cycleData, int groupDataId)
        {
            foreach (var cScanDataEnvelope in cycleData.MultiContextCScanDataEnvelopes)
            {
                if (cScanDataEnvelope.UncorrectedEnvelopeData.GroupDataID == groupDataId)
                {
                    return cScanDataEnvelope.UncorrectedEnvelopeData;
                }
            }

            return null;
        }
    }
}
