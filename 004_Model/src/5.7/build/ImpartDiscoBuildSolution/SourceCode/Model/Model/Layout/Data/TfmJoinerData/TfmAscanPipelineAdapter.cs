/*
 * Adapts total focusing method cycle data into two-dimensional A-scan cycles for subscribers.
 * SetConfig must run before Push, because Push reads the group accessor, the column cursor, the
 * computation zone and the specimen. Each push selects the end scan collection for the configured
 * group. It builds a point at the column cursor and the zone's minimum depth and converts it to
 * meters. It then takes the polyline at that point, updates one reused TfmAscanCycle, and notifies
 * every handler. When the group or the point has no data, subscribers receive the shared empty
 * cycle instead.
 */
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Value.Presentation;
using FoundationCLI.Geometry3D;
using Minoza.BusinessCore.Data;
using Minoza.Model.Display.Colors;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Specimen;
using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;

namespace Minoza.Model.Layout.Data
{
    internal class TfmAscanPipelineAdapter : IEmptyCyclePublisher
    {
        /// <summary>
        /// Subscribers are kept in insertion order, without duplicates, and are notified
        /// synchronously in that order.
        /// </summary>
        private readonly List<TwoDimensionalCycleHandler> _handlers;

        /// <summary>
        /// Created lazily on the first successful push and then reused, so subscribers receive the
        /// same object on each update.
        /// </summary>
        private TfmAscanCycle _tfmAscanCycle;

        private INumericProperty<double> _columnCursorPosition;

        private IInternalSpecimen _specimen;

        private IComputationZone _computationZone;

        private IGroupDataAccessor _groupDataAccessor;

        public TfmAscanPipelineAdapter()
        {
            _handlers = new List<TwoDimensionalCycleHandler>();
        }

        public void Push(IBusinessCycleData data)
        {
            // FirstOrDefault returns null when no collection matches the group, which leads to
            // publishing the empty cycle.
            var matchingVolumetricData = GetMatchingVolumetricPolylineDataCollection(data, _groupDataAccessor.GroupDataID);
            if(matchingVolumetricData == null)
            {
                PublishEmptyCycle();
                return;
            }

            // The point has x 0, y at the column cursor value and z at the zone's minimum depth.
            var volumePosition = new Point(0,
                                           _columnCursorPosition.Value,
                                           _computationZone.DepthMinimum.Value);

            // Converted to meters in volumetric space before the lookup.
            volumePosition = _specimen.ConvertToVolumetricPointInMeters(volumePosition);

            var targetAscan = matchingVolumetricData.GetVolumetricPolylineDataAtPoint(volumePosition);

            if(targetAscan == null)
            {
                PublishEmptyCycle();
                return;
            }

            // The color is fixed when the cycle is first created and does not change on later
            // pushes.
            if(_tfmAscanCycle == null)
            {
                _tfmAscanCycle = new TfmAscanCycle(targetAscan, UltrasoundColors.AScanSignalColor);
            }

            _tfmAscanCycle.Update(targetAscan);

            NotifySubscribers(_tfmAscanCycle);
        }

        /// <summary>
        /// Adding the same handler twice has no effect.
        /// </summary>
        public void AddSubscriber(TwoDimensionalCycleHandler cycleHandler)
        {
            if(!_handlers.Contains(cycleHandler))
            {
                _handlers.Add(cycleHandler);
            }
        }

        /// <summary>
        /// Removing a handler that is not registered has no effect.
        /// </summary>
        public void RemoveSubscriber(TwoDimensionalCycleHandler cycleHandler)
        {
            if(_handlers.Contains(cycleHandler))
            {
                _handlers.Remove(cycleHandler);
            }
        }

        public void PublishEmptyCycle()
        {
            NotifySubscribers(EmptyAScanCycle.Instance);
        }

        private void NotifySubscribers(ITwoDimensionalCycle twoDimensionalCycle)
        {
            foreach(var handler in _handlers)
            {
                handler.Invoke(twoDimensionalCycle);
            }
        }

        /// <summary>
        /// Selects the first end scan collection whose group data id matches.
        /// </summary>
        private IVolumetricPolylineDataCollection GetMatchingVolumetricPolylineDataCollection(IBusinessCycleData cycleData, int groupDataID)
        {
            return cycleData.TotalFocusingMethodEndScans.FirstOrDefault(polydataCollection => polydataCollection.GroupDataID == groupDataID);
        }

        /// <summary>
        /// Replaces only the group accessor; the other fields set by SetConfig remain as they were.
        /// </summary>
        public void SetGroupDataAccessor(IGroupDataAccessor groupDataAccessor)
        {
            _groupDataAccessor = groupDataAccessor;
        }

        /// <summary>
        /// Stores references only; later changes to the position property are seen on the next
        /// push.
        /// </summary>
        public void SetConfig(IGroupDataAccessor groupDataAccessor,
                              INumericProperty<double> position,
                              IInternalSpecimen modelConfigurationInternalSpecimen,
                              IComputationZone valueComputationZone)
        {
            _specimen = modelConfigurationInternalSpecimen;
            _groupDataAccessor = groupDataAccessor;
            _computationZone = valueComputationZone;
            _columnCursorPosition = position;
        }
    }
}
