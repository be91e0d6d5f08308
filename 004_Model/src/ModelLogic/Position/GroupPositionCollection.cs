/*
 * Keeps one cursor position for each pairing of axis and position type in a single group. The
 * constructor builds all of them with computed defaults and gives each the shared setup-changed
 * callback. Lookups filter the list by axis and type. Extracting a setup sorts the positions by
 * type, then by axis, and copies each one. Applying a setup finds the matching position by the
 * same two keys and updates it, adds a position when none matches, or throws when several match.
 * Comparison rebuilds the current setup and checks it against the given one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.Model.Data;
using Minoza.Model.File;
using Minoza.Model.Setup;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Position {

    internal class GroupPositionCollection : IGroupPositionCollection {
        /// <summary>
        /// Stamped on every position this collection creates, including positions added later by
        /// ApplySetup.
        /// </summary>
        private readonly uint                                       _groupId;
        private readonly List<Position>                             _positionList = new List<Position>();
        /// <summary>
        /// Shared by every position, so a change made through any position's Value setter reports a
        /// model setup change.
        /// </summary>
        private readonly Action                                     _notifyModelSetupChanged;
        private readonly IDataArea                                  _dataArea;
        /// <summary>
        /// The A-scan start and range feed only the Y-axis defaults in GetDefaultValue.
        /// </summary>
        private readonly INumericProperty<double>                   _aScanStart;
        private readonly INumericProperty<double>                   _aScanRange;
        

        public GroupPositionCollection(uint groupId, Action notifyModelSetupChanged, IDataArea dataArea, IAScanWindow aScanWindow) {
            notifyModelSetupChanged.ThrowIfNull("notifyModelSetupChanged");
            dataArea.ThrowIfNull("dataArea");

            _groupId                 = groupId;
            _notifyModelSetupChanged = notifyModelSetupChanged;
            _dataArea                = dataArea;
            // aScanWindow may be null; in that case the null-conditional passes null to
            // DefaultIfNull instead of throwing here.
            _aScanStart              = (aScanWindow?.Start).DefaultIfNull();
            _aScanRange              = (aScanWindow?.Range).DefaultIfNull();

            // These three passes add 7 measure, 7 reference and 3 data positions, 17 in all. The
            // fields above must be assigned first, because the defaults read the data area and the
            // A-scan window.
            CreateAllMeasurePositions();
            CreateAllReferencePositions();
            CreateAllDataPositions();
        }

        /// <summary>
        /// Returns a new list on each call, so it is empty rather than null when nothing matches.
        /// </summary>
        public List<Position> GetPositions(AxisType axisType, PositionType positionType) {
            return _positionList
                .Where(position => position.ReferenceAxisType == axisType)
                .Where(position => position.Type == positionType)
                .ToList();
        }

        public GroupPositionSetup ExtractSetup() {
            var setup = new GroupPositionSetup();
            // Sorting by type and then by axis fixes the order of the extracted list regardless of
            // creation order; because each pair is unique, the order is fully determined.
            foreach (var position in _positionList.OrderBy(position => position.Type).ThenBy(position => position.ReferenceAxisType)) {
                setup.Positions.Add(position.ExtractSetup());
            }
            return setup;
        }

        public void ApplySetup(GroupPositionSetup newSetup) {
            foreach (var positionSetup in newSetup.Positions) {
                // Setup enums are converted back to model enums so the lookup uses the same keys
                // as the stored positions.
                var axisType = SetupEnumsConverter.Convert(positionSetup.ReferenceAxisType);
                var positionType = SetupEnumsConverter.Convert(positionSetup.Type);
                var collection   = GetPositions(axisType, positionType);

                // A pair that is missing here is created from the setup value rather than skipped,
                // so a later entry in the same loop with the same pair finds it and updates it.
                if (collection.Count <= 0) {
                    _positionList.Add(new Position(axisType, positionType, _groupId, positionSetup.Value, _notifyModelSetupChanged));
                    continue;
                }
                if (collection.Count > 1) {
                    throw new System.ArgumentException(string.Format("{0} : There should be only one position with the following types : Group - {1}, Axis - {2}, " + 
                        "Position - {3}. Quantity of positions : {4}", nameof(GroupPositionCollection), _groupId, axisType, positionType, collection.Count));
                }
                collection[0].ApplySetup(positionSetup);
            }
        }

        public bool CompareSetup(GroupPositionSetup setupToCompare) {
            // Builds a fresh setup on every call, so the comparison reflects the current values.
            return setupToCompare.Equals(ExtractSetup());
        }

        private void CreateAllMeasurePositions() {
            CreatePosition(AxisType.XAxis, PositionType.Measure);
            CreatePosition(AxisType.YAxis, PositionType.Measure);
            CreatePosition(AxisType.Gate1Axis, PositionType.Measure);
            CreatePosition(AxisType.Gate2Axis, PositionType.Measure);
            CreatePosition(AxisType.Gate3Axis, PositionType.Measure);
            CreatePosition(AxisType.DepthAxis, PositionType.Measure);
            CreatePosition(AxisType.ZoomAxis, PositionType.Measure);
        }

        private void CreateAllReferencePositions() {
            CreatePosition(AxisType.XAxis, PositionType.Reference);
            CreatePosition(AxisType.YAxis, PositionType.Reference);
            CreatePosition(AxisType.Gate1Axis, PositionType.Reference);
            CreatePosition(AxisType.Gate2Axis, PositionType.Reference);
            CreatePosition(AxisType.Gate3Axis, PositionType.Reference);
            CreatePosition(AxisType.DepthAxis, PositionType.Reference);
            CreatePosition(AxisType.ZoomAxis, PositionType.Reference);
        }

        private void CreateAllDataPositions() {
            CreatePosition(AxisType.Gate1Axis, PositionType.Data);
            CreatePosition(AxisType.Gate2Axis, PositionType.Data);
            CreatePosition(AxisType.DepthAxis, PositionType.Data);
        }

        private void CreatePosition(AxisType axisType, PositionType positionType) {
            var position = new Position(axisType, positionType, _groupId, GetDefaultValue(axisType, positionType), _notifyModelSetupChanged);
            _positionList.Add(position);
        }

        /// <summary>
        /// For example, with an A-scan start of 5 and a range of 30, the Y reference is 30 × 1/3 +
        /// 5 = 15 and the Y measure is 30 × 2/3 + 5 = 25, one third and two thirds into the window.
        /// The X measure is fixed at 100, and every pair not handled below defaults to 0.
        /// </summary>
        private double GetDefaultValue(AxisType axisType, PositionType positionType) {
            if (axisType == AxisType.XAxis && positionType == PositionType.Measure) {
                return 100d;
            }
            
            if (axisType == AxisType.YAxis && positionType == PositionType.Reference) {
                return _aScanRange.Value * (1d / 3) + _aScanStart.Value;
            }

            if (axisType == AxisType.YAxis && positionType == PositionType.Measure) {
                return _aScanRange.Value * (2d / 3) + _aScanStart.Value;
            }

            // The depth measure and depth reference start at the data area's scan start, while the
            // depth data position falls through to 0.
            if (axisType == AxisType.DepthAxis && positionType != PositionType.Data) {
                return _dataArea.ScanStart.Value;
            }

            return 0d;
        }
    }
}
