/*
 * Hands out position accessors for cursors on each axis, either for the current group or for a
 * group picked by ID, and owns the cursor moving mode and the scan and index seekability flags.
 * Every accessor comes from one shared builder, which is reset for each build. The builder is then
 * given the group's ultrasound correction type, a depth unit converter, boundaries or a scan
 * resolution as the axis and cursor usage call for. Current-group accessors are cached under a key
 * of axis, correction type and formation type, and they are disposed with this object; accessors
 * built by group ID are not stored here. The seekability flags follow the data area's playback
 * state between attach and detach, and the moving mode round-trips through CursorsSetup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using JetBrains.Annotations;
using Minoza.BusinessCore;
using Minoza.Model.Setup;
using Minoza.Model.Extensions;
using Minoza.Model.File;
using Minoza.Model.Position;
using Minoza.Model.Position.Boundary;
using Minoza.Model.UltrasoundTechnology;
using UltrasoundCorrectionType = Minoza.Model.UltrasoundTechnology.UltrasoundCorrectionType;

namespace Minoza.Model.Data
{
    [UsedImplicitly]
    internal sealed class CursorPositions : ICursorPositions
    {
        private const CursorPositionDeltaStrategy DefaultDeltaStrategy =
            CursorPositionDeltaStrategy.Simple;

        private readonly IDataAreaWithPlayback _dataArea;
        /// <summary>
        /// Data-cursor accessors for the current group, filled lazily by
        /// GetDataAccessorForCurrentGroup; entries live until Dispose disposes and clears them.
        /// </summary>
        private readonly Dictionary<CurrentGroupPositionKey, IPositionAccessor> _currentGroupDataPositionAccessorCache
            = new Dictionary<CurrentGroupPositionKey, IPositionAccessor>();

        /// <summary>
        /// Requested/measured pairs for the current group, filled lazily by
        /// GetAccessorPairForCurrentGroup and disposed in Dispose.
        /// </summary>
        private readonly Dictionary<CurrentGroupPositionKey, IPositionPairWithDelta> _currentGroupPositionPairCache
            = new Dictionary<CurrentGroupPositionKey, IPositionPairWithDelta>();

        /// <summary>
        /// Collects the properties built in the constructor so Dispose releases them together.
        /// </summary>
        private readonly DisposableComposite _disposables = new DisposableComposite();

        private readonly IPositionAccessorBuilder _positionAccessorBuilder;
        private readonly IInternalGroups _groups;
        /// <summary>
        /// Built once from the factory's scan-axis method and shared by every current-group scan
        /// data cursor as its boundary and resolution.
        /// </summary>
        private readonly IAxisBoundaryAndResolution _currentGroupScanDataCursorBoundary;
        
        private readonly ValueProperty<bool> _isScanDataSeekable;
        private readonly ValueProperty<bool> _isIndexDataSeekable;
        private readonly CursorPositionPairFactory _positionPairFactory;

        public IValueProperty<bool> IsScanDataSeekable => _isScanDataSeekable;

        public IValueProperty<bool> IsIndexDataSeekable => _isIndexDataSeekable;

        public IChoiceProperty<CursorMovingMode> MovingMode { get; }

        internal CursorPositions(IDataAreaWithPlayback dataArea,
            IPositionAccessorBuilder positionAccessorBuilder,
            IInternalGroups groups,
            IAxisBoundaryAndResolutionFactory axisBoundaryAndResolutionFactory,
            CursorMovingMode defaultMovingMode)
        {
            if (dataArea == null) throw new ArgumentNullException("dataArea");
            if (positionAccessorBuilder == null) throw new ArgumentNullException("positionAccessorBuilder");
            if (groups == null) throw new ArgumentNullException("groups");
            if (axisBoundaryAndResolutionFactory == null)
                throw new ArgumentNullException("axisBoundaryAndResolutionFactory");

            _dataArea = dataArea;
            _positionAccessorBuilder = positionAccessorBuilder;
            _groups = groups;
            _currentGroupScanDataCursorBoundary = axisBoundaryAndResolutionFactory.CreateForScanAxis();

            MovingMode = CreateMovingModeProperty(defaultMovingMode);
            // Both flags start bound to the data area's playback state; DetachFromBusiness unbinds
            // them and AttachToBusiness binds them again.
            _isScanDataSeekable = CreateIsScanDataSeekableProperty(_dataArea.CanPlayback);
            _isIndexDataSeekable = CreateIsScanDataSeekableProperty(_dataArea.CanPlayback);
            // The pair factory receives the moving mode property, so it is created after
            // MovingMode.
            _positionPairFactory = new CursorPositionPairFactory(MovingMode);
        }

        /// <summary>
        /// Looks up or builds the requested/measured pair for the current group. The key holds no
        /// group ID, so two groups with the same axis, correction type and formation type share one
        /// cached pair, whose accessors are built with FromCurrentGroup rather than a fixed ID. A
        /// change of correction or formation type yields a new key, and the older pair stays
        /// cached.
        /// </summary>
        public IPositionPairWithDelta GetAccessorPairForCurrentGroup(AxisType axisType)
        {
            var currentGroup = _groups.GetCurrentGroup();
            var ultrasoundCorrectionType = GetUltrasoundCorrectionType(currentGroup);
            var formationType = GetFormationType(currentGroup);

            var key = new CurrentGroupPositionKey(axisType, ultrasoundCorrectionType, formationType);

            IPositionPairWithDelta result;
            if (!_currentGroupPositionPairCache.TryGetValue(key, out result))
            {
                var requestedCursor = CreateAccessorForCurrentGroup(axisType, CursorUsage.RequestedCursor);
                var measuredCursor = CreateAccessorForCurrentGroup(axisType, CursorUsage.MeasuredCursor);

                result = _positionPairFactory.Create(requestedCursor, measuredCursor, CursorPositionDeltaStrategy.Simple);
                _currentGroupPositionPairCache.Add(key, result);
            }

            return result;
        }

        /// <summary>
        /// Same caching as the pair method but for a single data cursor; because the key carries
        /// the formation type, a group switching to or from the total focusing method gets a
        /// separately built accessor with or without index boundaries.
        /// </summary>
        public IPositionAccessor GetDataAccessorForCurrentGroup(AxisType axisType)
        {
            var currentGroup = _groups.GetCurrentGroup();
            var ultrasoundCorrectionType = GetUltrasoundCorrectionType(currentGroup);
            var formationType = GetFormationType(currentGroup);

            var key = new CurrentGroupPositionKey(axisType, ultrasoundCorrectionType, formationType);

            IPositionAccessor result;
            if (!_currentGroupDataPositionAccessorCache.TryGetValue(key, out result))
            {
                result = CreateAccessorForCurrentGroup(axisType, CursorUsage.DataCursor);
                _currentGroupDataPositionAccessorCache.Add(key, result);
            }

            return result;
        }

        /// <summary>
        /// Builds a fresh pair for the given group on each call without caching, so this class
        /// keeps no reference and Dispose does not release it; throws InvalidOperationException
        /// when no group has that ID.
        /// </summary>
        public IPositionPairWithDelta CreateAccessorPair(AxisType axisType, uint groupId)
        {
            var requestedCursor = CreateAccessor(axisType, CursorUsage.RequestedCursor, groupId);
            var measuredCursor = CreateAccessor(axisType, CursorUsage.MeasuredCursor, groupId);

            return _positionPairFactory.Create(requestedCursor, measuredCursor, CursorPositionDeltaStrategy.Simple);
        }

        /// <summary>
        /// Uncached like CreateAccessorPair; the returned accessor is not tracked by Dispose.
        /// </summary>
        public IPositionAccessor CreateDataAccessor(AxisType axisType, uint groupId)
        {
            return CreateAccessor(axisType, CursorUsage.DataCursor, groupId);
        }

        /// <summary>
        /// Binds the seekability flags to the data area's playback state again after
        /// DetachFromBusiness set their source to null.
        /// </summary>
        public void AttachToBusiness()
        {
            _isScanDataSeekable.ObservableValue = _dataArea.CanPlayback;
            _isIndexDataSeekable.ObservableValue = _dataArea.CanPlayback;
        }

        public void DetachFromBusiness()
        {
            _isScanDataSeekable.ObservableValue = null;
            _isIndexDataSeekable.ObservableValue = null;
        }

        /// <summary>
        /// Only the moving mode travels in CursorsSetup; the converter maps between the setup enum
        /// and CursorMovingMode in both directions.
        /// </summary>
        public void ApplySetup(CursorsSetup cursorsSetup)
        {
            MovingMode.Value = SetupEnumsConverter.Convert(cursorsSetup.MovingMode);
        }

        public CursorsSetup ExtractSetup()
        {
            return new CursorsSetup
            {
                MovingMode = SetupEnumsConverter.Convert(MovingMode.Value),
            };
        }

        /// <summary>
        /// Compares with the setup's Equals against a freshly extracted setup; a null argument
        /// throws NullReferenceException.
        /// </summary>
        public bool CompareSetup(CursorsSetup cursorsSetup)
        {
            return cursorsSetup.Equals(ExtractSetup());
        }

        /// <summary>
        /// Disposes the owned properties first, then every cached accessor and pair, and empties
        /// both caches.
        /// </summary>
        public void Dispose()
        {
            _disposables.Dispose();

            foreach (var positionAccessor in _currentGroupDataPositionAccessorCache.Values)
            {
                positionAccessor.Dispose();
            }
            _currentGroupDataPositionAccessorCache.Clear();

            foreach (var positionPairWithDelta in _currentGroupPositionPairCache.Values)
            {
                positionPairWithDelta.Dispose();
            }
            _currentGroupPositionPairCache.Clear();
        }

        /// <summary>
        /// Builds an accessor that follows the current group. The builder is shared with
        /// CreateAccessor, so each build starts from Reset, and optional settings are added only as
        /// the axis and usage require.
        /// </summary>
        private IPositionAccessor CreateAccessorForCurrentGroup(AxisType axisType, CursorUsage cursorUsage)
        {
            var positionType = cursorUsage.GetPositionType();

            _positionAccessorBuilder
                .Reset()
                .FromAxisType(axisType)
                .FromPositionType(positionType)
                .FromCurrentGroup();

            // The ultrasound positions are shown as the group's A-scan corrects them (the cache keeps a pair per correction).
            var correctionType = GetUltrasoundCorrectionType(_groups.GetCurrentGroup());
            if (correctionType.HasValue)
            {
                _positionAccessorBuilder.WithUltrasoundCorrectionType(correctionType.Value);
            }

            if (axisType == AxisType.Depth)
            {
                // Depth positions get a converter delegate that rereads the current group at each
                // call; it yields null when that group has no ultrasound formation.
                _positionAccessorBuilder.WithUnitConverterAccessor(GetCurrentGroupUltrasoundUnitConverter);
            }

            // Only data cursors get boundaries; requested and measured cursors are left unbounded.
            if (cursorUsage == CursorUsage.DataCursor)
            {
                AddCurrentGroupBoundaries(axisType);
            }

            // Scan accessors of the data position type also follow the data area's observable scan
            // resolution; for a scan data cursor this is applied after the boundary and resolution
            // set by AddCurrentGroupBoundaries.
            if (axisType == AxisType.Scan && positionType == PositionType.Data)
            {
                var resolution = _dataArea.ScanResolution;
                _positionAccessorBuilder.WithObservableResolution(resolution);
            }

            return _positionAccessorBuilder.Build();
        }

        /// <summary>
        /// Builds an accessor fixed to one group ID. The group is looked up first, so an unknown ID
        /// fails before the shared builder is touched. The correction type is read once here, while
        /// the depth converter and index boundaries reread the group each time they are evaluated.
        /// </summary>
        private IPositionAccessor CreateAccessor(AxisType axisType, CursorUsage cursorUsage, uint groupId)
        {
            IInternalGroup group;
            if (!_groups.TryGetById(groupId, out group))
                throw new InvalidOperationException($"Unable to find group with ID {groupId}.");

            var positionType = cursorUsage.GetPositionType();

            _positionAccessorBuilder
                .Reset()
                .FromAxisType(axisType)
                .FromPositionType(positionType)
                .FromGroup(groupId);

            var correctionType = GetUltrasoundCorrectionType(group);
            if (correctionType.HasValue)
            {
                _positionAccessorBuilder.WithUltrasoundCorrectionType(correctionType.Value);
            }

            if (axisType == AxisType.Depth)
            {
                // The lambda captures groupId, so if that group is later gone the converter throws
                // InvalidOperationException when called.
                _positionAccessorBuilder.WithUnitConverterAccessor(() => GetUltrasoundUnitConverter(groupId));
            }

            // Unlike the current-group path, a scan data cursor for a given group gets no boundary
            // or resolution; only an index data cursor of a total focusing method group is
            // bounded.
            if (cursorUsage == CursorUsage.DataCursor && axisType == AxisType.Index)
            {
                var internalGroup = _groups.First(g => g.ID == groupId);

                if (internalGroup.FormationSettings.Type.Value == FormationType.TotalFocusingMethod)
                {
                    // Both limits are delegates that reread the computation zone on each
                    // evaluation and convert it to meters, e.g. an IndexMinimum of 5 mm becomes
                    // 0.005.
                    var boundary = new FullBoundaryDelegated<double>(
                        () => UnitUtils.Convert(
                            internalGroup.FormationSettings.TotalFocusingMethod.Value.ComputationZone.IndexMinimum.Value,
                            internalGroup.FormationSettings.TotalFocusingMethod.Value.ComputationZone.IndexMinimum.Unit,
                            UnitType.Meter),
                        () => UnitUtils.Convert(
                            internalGroup.FormationSettings.TotalFocusingMethod.Value.ComputationZone.IndexMaximum.Value,
                            internalGroup.FormationSettings.TotalFocusingMethod.Value.ComputationZone.IndexMaximum.Unit,
                            UnitType.Meter));

                    _positionAccessorBuilder.WithBoundaries(boundary);
                }
            }

            return _positionAccessorBuilder.Build();
        }

        /// <summary>
        /// Adds data-cursor limits for the current group: scan gets the shared scan boundary and
        /// resolution, index gets computation-zone limits only for a total focusing method group,
        /// and any other axis gets nothing.
        /// </summary>
        private void AddCurrentGroupBoundaries(AxisType axisType)
        {
            if (axisType == AxisType.Scan)
            {
                _positionAccessorBuilder
                    .WithBoundaries(_currentGroupScanDataCursorBoundary.Boundary)
                    .WithResolution(_currentGroupScanDataCursorBoundary.Resolution);
            }
            else if (axisType == AxisType.Index)
            {
                // The formation type is checked only at build time; because the cache key includes
                // the formation type, an accessor built without limits is not reused once the
                // group switches to the total focusing method.
                if (_groups.GetCurrentGroup().FormationSettings.Type.Value !=
                    FormationType.TotalFocusingMethod)
                    return;

                // Each limit rereads the current group whenever it is evaluated, so it tracks both
                // group switches and zone edits, converted to meters.
                var boundary = new FullBoundaryDelegated<double>(
                    () => UnitUtils.Convert(
                        _groups.GetCurrentGroup().FormationSettings.TotalFocusingMethod.Value.ComputationZone.IndexMinimum.Value,
                        _groups.GetCurrentGroup().FormationSettings.TotalFocusingMethod.Value.ComputationZone.IndexMinimum.Unit,
                        UnitType.Meter),
                    () => UnitUtils.Convert(
                        _groups.GetCurrentGroup().FormationSettings.TotalFocusingMethod.Value.ComputationZone.IndexMaximum.Value,
                        _groups.GetCurrentGroup().FormationSettings.TotalFocusingMethod.Value.ComputationZone.IndexMaximum.Unit,
                        UnitType.Meter));

                _positionAccessorBuilder.WithBoundaries(boundary);
            }
        }
        
        /// <summary>
        /// Builds the moving mode choice, limited to Jump and Step and starting at the given
        /// default; both the value and its property are registered for disposal.
        /// </summary>
        private ChoiceProperty<CursorMovingMode> CreateMovingModeProperty(CursorMovingMode defaultMovingMode)
        {
            var choiceValue = ValueBuilderPool.Instance
                .GetChoiceValueBuilderInstance<CursorMovingMode>(null, "CreateMovingModeProperty")
                .SetValue(defaultMovingMode)
                .SetAvailableItemsLocal(new List<CursorMovingMode>
                {
                    CursorMovingMode.Jump,
                    CursorMovingMode.Step
                })
                .BuildResult("MovingMode_Value");

            var choiceProperty = PropertyBuilderPool.Instance
                .GetChoicePropertyBuilderInstance<CursorMovingMode>(null, "CreateMovingModeProperty")
                .SetSourceValue(choiceValue)
                .BuildResult("MovingMode_Property");

            choiceProperty.UpdateDebugInformation(GetType().FullName, "CreateMovingModeProperty");

            _disposables.Add(choiceValue);
            _disposables.Add(choiceProperty);

            return choiceProperty;
        }

        /// <summary>
        /// Wraps an observable bool in a property whose source attach and detach can later replace;
        /// registered for disposal.
        /// </summary>
        private ValueProperty<bool> CreateIsScanDataSeekableProperty(IObservableValue<bool> sourceValue)
        {
            var property = PropertyBuilderPool.Instance
                .GetValuePropertyBuilderInstance<bool>(null, "CreateIsScanDataSeekableProperty")
                    .SetSourceValue(sourceValue)
                    .BuildResult("IsScanDataSeekable_Value");

            _disposables.Add(property);
            return property;
        }
        
        /// <summary>
        /// Throws for an unknown ID, and the null-conditional returns null when the group has no
        /// ultrasound formation.
        /// </summary>
        private IUnitConverter<double> GetUltrasoundUnitConverter(uint groupId)
        {
            IInternalGroup group;
            if (!_groups.TryGetById(groupId, out group))
                throw new InvalidOperationException($"Cannot find group with ID {groupId}.");

            return group.InternalFormationSettings.GetInternalUltrasoundFormation()?
                .InternalAScanWindow.UltrasoundUnitTypeSettings.DepthCursorUnitConverter;
        }

        /// <summary>
        /// Current-group counterpart used as the depth converter delegate; it also returns null
        /// without an ultrasound formation.
        /// </summary>
        private IUnitConverter<double> GetCurrentGroupUltrasoundUnitConverter()
        {
            var internalGroup = _groups.GetCurrentGroup();

            return internalGroup.InternalFormationSettings.GetInternalUltrasoundFormation()?
                .InternalAScanWindow.UltrasoundUnitTypeSettings.DepthCursorUnitConverter;
        }

        private static FormationType GetFormationType(IGroup group)
        {
            return group.FormationSettings.Type.Value;
        }

        /// <summary>
        /// Null when the group has no ultrasound formation; the builder then gets no correction
        /// type and the cache key carries null.
        /// </summary>
        private static UltrasoundCorrectionType? GetUltrasoundCorrectionType(IInternalGroup internalGroup)
        {
            var internalUltrasoundFormation = internalGroup.InternalFormationSettings.GetInternalUltrasoundFormation();
            if (internalUltrasoundFormation == null)
                return null;

            return internalUltrasoundFormation.InternalAScanWindow.UltrasoundCorrectionType.Value;
        }
        
        /// <summary>
        /// Cache key for current-group accessors; with no group ID in it, entries are shared across
        /// groups that match on all three fields.
        /// </summary>
        private readonly struct CurrentGroupPositionKey
        {
            private readonly AxisType _axisType;
            private readonly UltrasoundCorrectionType? _ultrasoundCorrectionType;
            private readonly FormationType? _formationType;

            public CurrentGroupPositionKey(AxisType axisType, UltrasoundCorrectionType? ultrasoundCorrectionType,
                FormationType? formationType)
            {
                _axisType = axisType;
                _ultrasoundCorrectionType = ultrasoundCorrectionType;
                _formationType = formationType;
            }

            /// <summary>
            /// Field-wise equality with a boxed key; any other type, including null, is unequal.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is CurrentGroupPositionKey))
                    return false;

                var other = (CurrentGroupPositionKey) obj;

                return _axisType == other._axisType &&
                       _ultrasoundCorrectionType == other._ultrasoundCorrectionType &&
                       _formationType == other._formationType;
            }

            /// <summary>
            /// The anonymous type hashes all three fields, consistent with Equals.
            /// </summary>
            public override int GetHashCode()
            {
                return new {_axisType, _ultrasoundCorrectionType, _formationType}.GetHashCode();
            }
        }
    }
}
