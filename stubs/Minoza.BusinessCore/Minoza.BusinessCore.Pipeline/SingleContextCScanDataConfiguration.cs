// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;

namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// Asks the pipeline for C-scan data (readings) of one context of a group (fixed or tracked).
    /// </summary>
    public class SingleContextCScanDataConfiguration
    {
        private readonly Dictionary<CScanDataIdentifier, CScanDataConfiguration> _configurations =
            new Dictionary<CScanDataIdentifier, CScanDataConfiguration>();

        /// <summary>Gets the context group and context read.</summary>
        public SourceConfiguration Source { get; } = new SourceConfiguration();

        /// <summary>Gets or sets the identifier that tags the produced data.</summary>
        public int GroupDataID { get; set; }

        /// <summary>Gets the data produced, by identifier.</summary>
        public IReadOnlyDictionary<CScanDataIdentifier, CScanDataConfiguration> Configurations => _configurations;

        /// <summary>Gets the cursors zone of the zone readings, if any.</summary>
        public IndexDepthZoneParameters CursorsZone { get; private set; }

        /// <summary>Gets the scan and index zone of the zone readings, if any.</summary>
        public ScanIndexZoneParameters ScanIndexZone { get; private set; }

        /// <summary>Gets how many times the minimum thickness was cleared.</summary>
        public int MinimumThicknessClearCount { get; private set; }

        /// <summary>
        /// Adds the peak amplitude in a gate.
        /// </summary>
        /// <param name="id">The identifier of the datum.</param>
        /// <param name="gateId">The gate.</param>
        /// <param name="signalPolarity">The signal polarity of the gate.</param>
        public void AddGateAmplitude(CScanDataIdentifier id, ushort gateId, Enum signalPolarity)
        {
            _configurations[id] = new CScanDataConfiguration { Kind = CScanDataKind.GateAmplitude, GateId = gateId, SignalPolarity = signalPolarity };
        }

        /// <summary>
        /// Adds the position of a gate event.
        /// </summary>
        /// <param name="id">The identifier of the datum.</param>
        /// <param name="gateId">The gate.</param>
        /// <param name="eventType">The gate event.</param>
        /// <param name="correctionType">The correction applied to the position.</param>
        /// <param name="isMinimumThickness">Whether the datum keeps the minimum.</param>
        /// <param name="isInZone">Whether the minimum is kept in the cursors zone only.</param>
        public void AddGatePosition(CScanDataIdentifier id, ushort gateId, GateEventType eventType, UltrasoundPositionCorrectionType correctionType,
            bool isMinimumThickness, bool isInZone)
        {
            _configurations[id] = new CScanDataConfiguration
            {
                Kind = CScanDataKind.GatePosition,
                GateId = gateId,
                GateEventType = eventType,
                CorrectionType = correctionType,
                IsMinimumThickness = isMinimumThickness,
                IsInZone = isInZone
            };
        }

        /// <summary>
        /// Adds the position of a gate event in the water path.
        /// </summary>
        /// <param name="id">The identifier of the datum.</param>
        /// <param name="gateId">The gate.</param>
        /// <param name="eventType">The gate event.</param>
        /// <param name="correctionType">The correction applied to the position.</param>
        public void AddGateWaterPosition(CScanDataIdentifier id, ushort gateId, GateEventType eventType, UltrasoundPositionCorrectionType correctionType)
        {
            _configurations[id] = new CScanDataConfiguration
            {
                Kind = CScanDataKind.GateWaterPosition,
                GateId = gateId,
                GateEventType = eventType,
                CorrectionType = correctionType
            };
        }

        /// <summary>
        /// Adds the distance from the probe front face to a gate event.
        /// </summary>
        /// <param name="id">The identifier of the datum.</param>
        /// <param name="gateId">The gate.</param>
        /// <param name="eventType">The gate event.</param>
        public void AddDistanceBetweenProbeFrontFaceAndGatePosition(CScanDataIdentifier id, ushort gateId, GateEventType eventType)
        {
            _configurations[id] = new CScanDataConfiguration { Kind = CScanDataKind.ProbeFrontFaceToGateDistance, GateId = gateId, GateEventType = eventType };
        }

        /// <summary>
        /// Adds the distance between the events of two gates.
        /// </summary>
        /// <param name="id">The identifier of the datum.</param>
        /// <param name="secondGateId">The second gate.</param>
        /// <param name="secondEventType">The event of the second gate.</param>
        /// <param name="firstGateId">The first gate.</param>
        /// <param name="firstEventType">The event of the first gate.</param>
        /// <param name="correctionType">The correction applied to the positions.</param>
        /// <param name="isMinimumThickness">Whether the datum keeps the minimum.</param>
        /// <param name="isInZone">Whether the minimum is kept in the cursors zone only.</param>
        public void AddThickness(CScanDataIdentifier id, ushort secondGateId, GateEventType secondEventType, ushort firstGateId, GateEventType firstEventType,
            UltrasoundPositionCorrectionType correctionType, bool isMinimumThickness, bool isInZone)
        {
            _configurations[id] = new CScanDataConfiguration
            {
                Kind = CScanDataKind.Thickness,
                GateId = secondGateId,
                GateEventType = secondEventType,
                FirstGateId = firstGateId,
                FirstGateEventType = firstEventType,
                CorrectionType = correctionType,
                IsMinimumThickness = isMinimumThickness,
                IsInZone = isInZone
            };
        }

        /// <summary>
        /// Adds the peak amplitude of the whole A-scan.
        /// </summary>
        /// <param name="id">The identifier of the datum.</param>
        public void AddAmplitude(CScanDataIdentifier id)
        {
            _configurations[id] = new CScanDataConfiguration { Kind = CScanDataKind.Amplitude };
        }

        /// <summary>
        /// Adds the peak amplitude in the cursors zone.
        /// </summary>
        /// <param name="id">The identifier of the datum.</param>
        public void AddZoneAmplitude(CScanDataIdentifier id)
        {
            _configurations[id] = new CScanDataConfiguration { Kind = CScanDataKind.ZoneAmplitude };
        }

        /// <summary>
        /// Adds a position that no gate gives.
        /// </summary>
        /// <param name="id">The identifier of the datum.</param>
        /// <param name="correctionType">The correction (or measure) of the position.</param>
        public void AddPosition(CScanDataIdentifier id, UltrasoundPositionCorrectionType correctionType)
        {
            _configurations[id] = new CScanDataConfiguration { Kind = CScanDataKind.Position, CorrectionType = correctionType };
        }

        /// <summary>
        /// Removes all the data.
        /// </summary>
        public void ClearConfigurations()
        {
            _configurations.Clear();
        }

        /// <summary>
        /// Sets the cursors zone of the zone readings.
        /// </summary>
        /// <param name="cursorsZone">The zone.</param>
        public void SetCursorsZone(IndexDepthZoneParameters cursorsZone)
        {
            CursorsZone = cursorsZone;
        }

        /// <summary>
        /// Sets the scan and index zone of the zone readings.
        /// </summary>
        /// <param name="scanIndexZone">The zone.</param>
        public void SetScanIndexZone(ScanIndexZoneParameters scanIndexZone)
        {
            ScanIndexZone = scanIndexZone;
        }

        /// <summary>
        /// Restarts the minimum thickness from the next cycle.
        /// </summary>
        public void ClearMinimumThickness()
        {
            MinimumThicknessClearCount++;
        }
    }
}
