/*
 * Builds position accessors through a fluent interface. Callers set the axis type, position type,
 * group choice, unit, unit converter, correction type, boundary and resolution, then call Build.
 * Build checks that both the axis and position types are set and resolves the target group. It
 * then decides whether positions come from all groups, one fixed group or whichever group is
 * current, and wraps that list in a linker, a bounded value and a numeric property. Settings stay
 * in the builder between builds until Reset, which the constructor also calls to set defaults. The
 * finished accessor is then linked to the unit system, the observable resolution and group changes
 * as each case requires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.Model.Data;
using Minoza.Model.Extensions;
using Minoza.Model.Specimen;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using UltrasoundFoundation;
using UltrasoundFoundation.Unit;

namespace Minoza.Model.Position
{
	internal class PositionAccessorBuilder : IPositionAccessorBuilder
	{
		#region Fields

		private readonly IInternalPositionCollection _positionCollection;
		private readonly IChoiceValue<IGroup> _currentGroupAccessor;
		private readonly ISpecimen _specimen;
		private PositionType? _positionType;
		private AxisType? _axisType;
		private uint? _groupId;
		private UnitType? _unit;
		private Func<IUnitConverter<double>> _unitConverterAccessor;
		private UltrasoundCorrectionType _correctionType;
		private Boundary<double> _boundary;
		private Resolution<double> _resolution;
		private IBoundedValue<double> _observableResolution;

		#endregion

		#region Constructor

		/// <summary>
		/// Throws ArgumentNullException for each null dependency, then calls Reset so the
		/// correction type, boundary and resolution have their defaults before any With call.
		/// </summary>
		public PositionAccessorBuilder(IInternalPositionCollection positionCollection, IChoiceValue<IGroup> currentGroupAccessor, ISpecimen specimen)
		{
			if (positionCollection == null) throw new ArgumentNullException(nameof(positionCollection));
			if (currentGroupAccessor == null) throw new ArgumentNullException(nameof(currentGroupAccessor));
			if (specimen == null) throw new ArgumentNullException(nameof(specimen));

			_positionCollection = positionCollection;
			_currentGroupAccessor = currentGroupAccessor;
			_specimen = specimen;

			Reset();
		}

		#endregion

		#region IPositionAccessorBuilder implementation

		public IPositionAccessorBuilder FromPositionType(PositionType positionType)
		{
			_positionType = positionType;
			return this;
		}

		public IPositionAccessorBuilder FromAxisType(AxisType axisType)
		{
			_axisType = axisType;
			return this;
		}

		/// <summary>
		/// A null group ID means the accessor follows whichever group _currentGroupAccessor
		/// currently selects; Reset leaves the builder in the same state.
		/// </summary>
		public IPositionAccessorBuilder FromCurrentGroup()
		{
			_groupId = null;
			return this;
		}

		/// <summary>
		/// Build later looks this ID up among the available groups with First, which throws if no
		/// group has it.
		/// </summary>
		public IPositionAccessorBuilder FromGroup(uint groupId)
		{
			_groupId = groupId;
			return this;
		}

		public IPositionAccessorBuilder WithUnit(UnitType unit)
		{
			_unit = unit;
			return this;
		}

		public IPositionAccessorBuilder WithUnitConverterAccessor(Func<IUnitConverter<double>> unitConverterAccessor)
		{
			unitConverterAccessor.ThrowIfNull(nameof(unitConverterAccessor));

			_unitConverterAccessor = unitConverterAccessor;
			return this;
		}

		public IPositionAccessorBuilder WithUltrasoundCorrectionType(UltrasoundCorrectionType correctionType)
		{
			_correctionType = correctionType;
			return this;
		}

		public IPositionAccessorBuilder WithBoundaries(Boundary<double> boundary)
		{
			boundary.ThrowIfNull(nameof(boundary));

			_boundary = boundary;
			return this;
		}

		public IPositionAccessorBuilder WithResolution(Resolution<double> resolution)
		{
			resolution.ThrowIfNull(nameof(resolution));

			_resolution = resolution;
			return this;
		}

		public IPositionAccessorBuilder WithObservableResolution(IBoundedValue<double> observableResolution)
		{
			observableResolution.ThrowIfNull(nameof(observableResolution));

			_observableResolution = observableResolution;
			return this;
		}

		/// <summary>
		/// Axis and position types are cleared, so they must be set again before the next Build.
		/// Setters called without a Reset in between keep their values across builds.
		/// </summary>
		public IPositionAccessorBuilder Reset()
		{
			_positionType = null;
			_axisType = null;
			_groupId = null;

			_unit = null;
			_unitConverterAccessor = null;
			_correctionType = UltrasoundCorrectionType.POSITION_INTERNALY_CORRECTED;
			_boundary = new UnlimitedBoundary<double>();
			_resolution = new UnlimitedResolution<double>();
			_observableResolution = null;
			return this;
		}

		public IPositionAccessor Build(string debugName = "")
		{
			AxisType axisType;
			PositionType positionType;
			ValidateBuildParameters(out axisType, out positionType);

			var group = GetGroup();
			// The group's technology feeds the all-groups decision and the technology filter
			// below.
			var groupTechnology = group.GroupTechnology.Value;

			var synchronizeWithAllGroups = MustSynchronizeWithAllGroups(axisType, positionType, groupTechnology);
			var followCurrentGroup = !_groupId.HasValue;
			var groupTechnologyFilter = GetGroupTechnologyFilter(groupTechnology, axisType, synchronizeWithAllGroups);
			var positionListAccessor = GetPositionListAccessor(axisType, positionType, synchronizeWithAllGroups, followCurrentGroup, groupTechnologyFilter);
			// The list accessor is invoked once here for the initial positions, and the same
			// delegate goes to the link calls below so later group changes can fetch the list
			// again.
			var positionList = positionListAccessor();
			// An empty list throws before any value or property is created.
			if (positionList.Count <= 0) throw new InvalidOperationException("Cannot build an accessor if there are no positions in the list.");

			var positionLinker = new PositionLinker(positionList);

			var formattedDebugName = FormatDebugName(debugName);
			var positionValue = CreatePositionBoundedValue(positionLinker, formattedDebugName);
			IUnitConverter<double> unitConverter;
			var positionProperty = CreatePositionNumericProperty(positionValue, formattedDebugName, out unitConverter);
			positionProperty.UpdateDebugInformation(GetType().FullName, "Build");

			var accessor = new PositionAccessor(positionLinker, positionValue, positionProperty, unitConverter, formattedDebugName);

			// Only distance axes that are not internally corrected are linked to the unit system,
			// because their converter targets the distance unit chosen at build time.
			var linkUnitSystem = (_axisType.HasValue) && (_axisType.Value == AxisType.DISTANCE) && (_correctionType != UltrasoundCorrectionType.POSITION_INTERNALY_CORRECTED);
			if (linkUnitSystem) accessor.LinkUnitSystemObserver(Units.Instance.DistanceUnitType.ChoiceValue);

			if (_observableResolution != null) accessor.LinkObservableResolution(_observableResolution);

			// Synchronizing with all groups takes precedence over following the current group.
			// With a fixed group ID and no synchronization, nothing is linked and the accessor
			// stays on that group's positions.
			if (synchronizeWithAllGroups) accessor.LinkWithAllGroups(_currentGroupAccessor, positionListAccessor, _unitConverterAccessor);
			else if (followCurrentGroup) accessor.LinkWithCurrentGroup(_currentGroupAccessor, positionListAccessor, _unitConverterAccessor);

			return accessor;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// The axis type is checked first, so when both are missing the axis message is the one
		/// thrown.
		/// </summary>
		private void ValidateBuildParameters(out AxisType axisType, out PositionType positionType)
		{
			if (!_axisType.HasValue) throw new InvalidOperationException("No axis type filter found. Did you forget to call FromAxisType()?");
			axisType = _axisType.Value;

			if (!_positionType.HasValue) throw new InvalidOperationException("No position type filter found. Did you forget to call FromPositionType()?");
			positionType = _positionType.Value;
		}

		private BoundedValue<double> CreatePositionBoundedValue(PositionLinker positionLinker, string debugName)
		{
			var valueBuilder = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>();

			// Build validates the axis type first, so this normally takes the position unit for
			// that axis.
			var unitType = _axisType.HasValue ? PositionUnitHelper.GetPositionUnit(_axisType.Value) : default(UnitType);
			valueBuilder.SetUnitType(unitType);

			var correctedBoundary = _boundary;
			// Only when both the resolution and the boundary are unlimited is the boundary
			// replaced by fixed limits of -99999999.99 to 99999999.99. A caller-supplied boundary
			// or resolution leaves the boundary unchanged.
			if ((_resolution is UnlimitedResolution<double>) && (_boundary is UnlimitedBoundary<double>))
			{
				correctedBoundary = new FullBoundary<double>(-99999999.99, 99999999.99);
			}

			valueBuilder
				.SetBoundaryStrategy(correctedBoundary)
				.SetValue(positionLinker)
				.SetResolutionStrategy(_resolution);
			return valueBuilder.BuildResult($"{debugName}_Value");
		}

		/// <summary>
		/// The out converter is what the accessor keeps. It stays null when no conversion applies
		/// or when the supplied converter maps a unit to itself.
		/// </summary>
		private NumericProperty<double> CreatePositionNumericProperty(IBoundedValue<double> positionValue, string debugName, out IUnitConverter<double> converter)
		{
			converter = null;

			var propertyBuilder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>();
			propertyBuilder.SetSourceValue(positionValue);

			// Index axes are unitless and get no converter.
			if (_axisType == AxisType.INDEX)
			{
				propertyBuilder
					.SetUnit(UnitType.NONE)
					.AddDefaultUnitParameters(UnitType.NONE);
			}
			else if (_axisType == AxisType.DISTANCE)
			{
				// A converter from the caller's accessor takes precedence over the correction
				// type.
				var unitConverter = _unitConverterAccessor?.Invoke();
				if (unitConverter != null)
				{
					propertyBuilder
						.SetUnitConverter(unitConverter)
						.SetUnit(unitConverter.TargetUnit)
						.AddDefaultUnitParameters(UnitType.MILLIMETER)
						.AddDefaultUnitParameters(UnitType.METER)
						.AddDefaultUnitParameters(UnitType.INCH);

					// For example, a millimetre-to-millimetre converter is still set on the
					// property but is not reported through the out parameter.
					if (unitConverter.SourceUnit != unitConverter.TargetUnit) converter = unitConverter;
				}
				else if (_correctionType == UltrasoundCorrectionType.POSITION_INTERNALY_CORRECTED)
				{
					// Internally corrected distances are shown in millimetres with no converter.
					propertyBuilder.SetUnit(UnitType.MILLIMETER);
				}
				else
				{
					SetPropertyBuilderUnit(propertyBuilder);
					propertyBuilder
						.AddDefaultUnitParameters(UnitType.METER)
						.AddDefaultUnitParameters(UnitType.INCH);

					// Depth correction uses the refracted angle of the group's current context and
					// the specimen depth. Any other correction type that is not internal uses the
					// one-way path converter.
					if (_correctionType == UltrasoundCorrectionType.DEPTH_CORRECTION)
					{
						var refractedAngleProperty = GetGroup().FormationSettings.Contexts.Value.ContextSelector.Contexts.Value.BeamPositioning.RefractedAngle;
						var depthProperty = _specimen.GetDepthProperty();
						// The destination is the distance unit selected at this moment. This is
						// why Build links the unit system observer for these cases.
						converter = CreateAngleCorrectedForDepthConverter(positionValue.Unit, Units.Instance.DistanceUnitType.ChoiceValue.Value, GetVelocity(), refractedAngleProperty, depthProperty);
						propertyBuilder.SetUnitConverter(converter);
					}
					else
					{
						converter = CreatePathCorrectedConverter(positionValue.Unit, Units.Instance.DistanceUnitType.ChoiceValue.Value, GetVelocity());
						propertyBuilder.SetUnitConverter(converter);
					}
				}
			}
			else if (_axisType == AxisType.FMC_SCANLINE || _axisType == AxisType.FMC_ARRAY)
			{
				SetPropertyBuilderUnit(propertyBuilder);
				propertyBuilder
					.AddDefaultUnitParameters(UnitType.METER)
					.AddDefaultUnitParameters(UnitType.INCH);
			}
			else if (_axisType == AxisType.ELEMENT_INDEX ||
					_axisType == AxisType.ACQUISITION_ORDER_INDEX ||
					_axisType == AxisType.ACQUISITION_COUNTER_ARRAY ||
					_axisType == AxisType.ACQUISITION_COUNTER_FMC ||
					_axisType == AxisType.RECEIVER_INDEX ||
					_axisType == AxisType.TRANSMITTER_INDEX)
			{
				SetPropertyBuilderUnit(propertyBuilder);
				propertyBuilder
					.AddDefaultUnitParameters(UnitType.METER)
					.AddDefaultUnitParameters(UnitType.INCH);
			}
			// Axis types matched by no branch get only the source value, without unit settings.
			return propertyBuilder.BuildResult($"{debugName}_Property");
		}

		/// <summary>
		/// An explicit unit from WithUnit wins; otherwise the property is bound to the global
		/// distance unit choice.
		/// </summary>
		private void SetPropertyBuilderUnit(NumericPropertyBuilder<double> doublePropertyBuilder)
		{
			if (_unit.HasValue) doublePropertyBuilder.SetUnit(_unit.Value);
			else doublePropertyBuilder.SetUnit(Units.Instance.DistanceUnitType.ChoiceValue);
		}

		/// <summary>
		/// Returns a delegate instead of a list so callers can re-query. The current-group delegate
		/// reads _currentGroupAccessor.Value on each call.
		/// </summary>
		private Func<IReadOnlyList<Position>> GetPositionListAccessor(AxisType axisType, PositionType positionType, bool synchronizeWithAllGroups, bool followCurrentGroup, Technology? groupTechnologyFilter)
		{
			if (synchronizeWithAllGroups) return () => GetPositionListForAllGroups(axisType, positionType, groupTechnologyFilter);
			if (followCurrentGroup) return () => GetPositionListForCurrentGroup(axisType, positionType);

			// A fixed group's ID is resolved once here and captured by the returned delegate.
			var groupId = GetGroup().ID;
			return () => GetPositionListForGroup(axisType, positionType, groupId);
		}

		private IReadOnlyList<Position> GetPositionListForAllGroups(AxisType axisType, PositionType positionType, Technology? groupTechnologyFilter)
		{
			// Without a technology filter, positions from every group are combined.
			if (!groupTechnologyFilter.HasValue) return _positionCollection.GetPositions(axisType, positionType);
			return _positionCollection.GetPositions(axisType, positionType, groupTechnologyFilter.Value);
		}

		private IReadOnlyList<Position> GetPositionListForCurrentGroup(AxisType axisType, PositionType positionType)
		{
			return GetPositionListForGroup(axisType, positionType, _currentGroupAccessor.Value.ID);
		}

		private IReadOnlyList<Position> GetPositionListForGroup(AxisType axisType, PositionType positionType, uint groupId)
		{
			// The uint ID is cast to int to match the collection's single-group lookup.
			return _positionCollection.GetPositions(axisType, positionType, (int) groupId);
		}

		/// <summary>
		/// For example, "Scan" with DISTANCE, POSITION, no group ID and no unit gives "Scan
		/// AxisType=DISTANCE PositionType=POSITION Group=Current".
		/// </summary>
		private string FormatDebugName(string debugName)
		{
			List<string> names = new List<string>();

			if (!string.IsNullOrWhiteSpace(debugName)) names.Add(debugName);
			if (_axisType.HasValue) names.Add($"AxisType={_axisType.Value}");
			if (_positionType.HasValue) names.Add($"PositionType={_positionType.Value}");

			names.Add(_groupId.HasValue ? $"GroupId={_groupId}" : "Group=Current");

			if (_unit.HasValue) names.Add($"Unit={_unit.Value}");

			return string.Join(" ", names);
		}

		private INumericProperty<double> GetVelocity()
		{
			// Takes the first wave type's total velocity; First throws if the group has no wave
			// type velocities.
			return GetGroup().Velocity.WaveTypeVelocities.Values.First().TotalVelocity;
		}

		private IGroup GetGroup()
		{
			if (_groupId.HasValue)
			{
				var groupId = _groupId.Value;
				return _currentGroupAccessor.AvailableValues.First(g => g.ID == groupId);
			}

			return _currentGroupAccessor.Value;
		}

		#endregion

		#region Private methods - UnitConverter

		/// <summary>
		/// Converts a one-way path value to an uncorrected path without angle correction. The
		/// velocity value is read once here, and the angle arguments are 0 and unitless.
		/// </summary>
		private static IUnitConverter<double> CreatePathCorrectedConverter(UnitType sourceUnit, UnitType destinationUnit, INumericProperty<double> velocity)
		{
			return new UltrasoundUnitConverter<double>(
					sourceUnit, PathCorrectionType.ONE_WAY, AngleCorrectionType.UNCORRECTED,
					destinationUnit, PathCorrectionType.UNCORRECTED, AngleCorrectionType.UNCORRECTED,
					velocity.Value, velocity.Unit, 0, UnitType.UNITLESS);
		}

		/// <summary>
		/// Like the path converter, but also applies one-way angle correction. The velocity, angle
		/// and depth values are each read once when the converter is created.
		/// </summary>
		private static IUnitConverter<double> CreateAngleCorrectedForDepthConverter(UnitType sourceUnit, UnitType destinationUnit, INumericProperty<double> velocity, INumericProperty<double> angle, INumericProperty<double> depth)
		{
			return new UltrasoundUnitConverterRebounded(
					sourceUnit, PathCorrectionType.ONE_WAY, AngleCorrectionType.UNCORRECTED,
					destinationUnit, PathCorrectionType.UNCORRECTED, AngleCorrectionType.ONE_WAY,
					velocity.Value, velocity.Unit, angle.Value, angle.Unit, depth.Value, depth.Unit);
		}

		#endregion

		#region Private methods - SynchronizeWithGroups

		/// <summary>
		/// Decides whether positions are gathered across all groups rather than taken from one
		/// group.
		/// </summary>
		private static bool MustSynchronizeWithAllGroups(AxisType axisType, PositionType positionType, Technology targetGroupTechnology)
		{
			switch (positionType)
			{
				case PositionType.BEAM_PATH:
				case PositionType.POSITION:
					switch (axisType)
					{
						case AxisType.FMC_ARRAY:
						case AxisType.FMC_SCANLINE:
						case AxisType.ELEMENT_INDEX:
						case AxisType.RECEIVER_INDEX:
						case AxisType.ACQUISITION_COUNTER_ARRAY:
						case AxisType.ACQUISITION_COUNTER_FMC:
						case AxisType.TRANSMITTER_INDEX:
						case AxisType.ACQUISITION_ORDER_INDEX:
							return true;
						case AxisType.DISTANCE:
							// Distance positions span all groups only when the target group uses
							// FMC.
							return targetGroupTechnology == Technology.FMC;
					}
					// Other axes, such as INDEX, stay with a single group.
					return false;

				case PositionType.ACQUISITION:
					switch (axisType)
					{
						case AxisType.MECHANICAL_CODER:
						case AxisType.ENCODER_TIMING:
						case AxisType.ACQUISITION_COUNTER_ARRAY:
						case AxisType.ACQUISITION_COUNTER_FMC:
							return false;
					}
					// Acquisition positions span all groups for every axis except the four listed
					// above.
					return true;
			}
			
			// Any position type other than BEAM_PATH, POSITION or ACQUISITION throws.
			throw new NotSupportedException($"Invalid or unsupported position type '{positionType}'.");
		}

		/// <summary>
		/// A filter is returned only for synchronized FMC distance axes, so only FMC groups are
		/// combined. For example, an FMC_ARRAY axis synchronizes across every group with no filter.
		/// </summary>
		private static Technology? GetGroupTechnologyFilter(Technology targetGroupTechnology, AxisType axisType, bool synchronizeWithAllGroups)
		{
			if (synchronizeWithAllGroups && axisType == AxisType.DISTANCE && targetGroupTechnology == Technology.FMC)
			{
				return Technology.FMC;
			}
			return null;
		}

		#endregion
	}
}
