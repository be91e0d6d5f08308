using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.Model.Data;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Position
{
    /// <summary>
    /// Builds position accessors: from an axis, a position type and a group, with units, boundaries and resolution.
    /// </summary>
    public interface IPositionAccessorBuilder
    {
        /// <summary>
        /// Sets the position type.
        /// </summary>
        IPositionAccessorBuilder FromPositionType(PositionType positionType);

        /// <summary>
        /// Sets the axis.
        /// </summary>
        IPositionAccessorBuilder FromAxisType(AxisType axisType);

        /// <summary>
        /// Follows the current group.
        /// </summary>
        IPositionAccessorBuilder FromCurrentGroup();

        /// <summary>
        /// Sets the group.
        /// </summary>
        IPositionAccessorBuilder FromGroup(uint groupId);

        /// <summary>
        /// Sets the unit of the position.
        /// </summary>
        IPositionAccessorBuilder WithUnit(UnitType unit);

        /// <summary>
        /// Sets what gives the unit converter of the position.
        /// </summary>
        IPositionAccessorBuilder WithUnitConverterAccessor(Func<IUnitConverter<double>> unitConverterAccessor);

        /// <summary>
        /// Sets the ultrasound correction of the position.
        /// </summary>
        IPositionAccessorBuilder WithUltrasoundCorrectionType(UltrasoundCorrectionType correctionType);

        /// <summary>
        /// Sets the boundaries of the position.
        /// </summary>
        IPositionAccessorBuilder WithBoundaries(Boundary<double> boundary);

        /// <summary>
        /// Sets the resolution of the position.
        /// </summary>
        IPositionAccessorBuilder WithResolution(Resolution<double> resolution);

        /// <summary>
        /// Sets a resolution that follows an observable value.
        /// </summary>
        IPositionAccessorBuilder WithObservableResolution(IBoundedValue<double> observableResolution);

        /// <summary>
        /// Forgets everything set so far.
        /// </summary>
        IPositionAccessorBuilder Reset();

        /// <summary>
        /// Builds the accessor.
        /// </summary>
        IPositionAccessor Build(string debugName = "");
    }
}
