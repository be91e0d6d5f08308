// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;
using UltrasoundFoundation;
using ICompliance = Minoza.Model.UltrasoundTechnology.Sizing.ICompliance;
using CurveFamilyType = Minoza.Model.UltrasoundTechnology.Sizing.CurveFamilyType;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The compliance of the sizing curves of a group: the curve family, the curve read and the offsets of the curves
    /// of the family (dB).
    /// </summary>
    internal sealed class SizingCompliance : ICompliance
    {
        /// <summary>
        /// Creates the compliance: one reference curve without offset.
        /// </summary>
        internal SizingCompliance()
        {
            CurveFamily = new ChoiceProperty<CurveFamilyType>(ValueFactory.Choice(CurveFamilyType.DependencyMode, (CurveFamilyType[])Enum.GetValues(typeof(CurveFamilyType))));
            CurveType = new ChoiceProperty<CurveType>(ValueFactory.Choice(UltrasoundFoundation.CurveType.DistanceGainSizing, (CurveType[])Enum.GetValues(typeof(CurveType))));
            Offsets = new List<double> { 0.0 };
            CurrentCurve = new ValueProperty<int>(ValueFactory.Observable(0));
            CurrentCurveOffSet = new NumericProperty<double>(ValueFactory.Bounded(0.0, -40.0, 40.0, 0.1, UnitType.Decibel));
        }

        /// <inheritdoc />
        public IReadOnlyChoiceProperty<CurveFamilyType> CurveFamily { get; }

        /// <inheritdoc />
        public IReadOnlyChoiceProperty<CurveType> CurveType { get; }

        /// <inheritdoc />
        public IReadOnlyList<double> Offsets { get; }

        /// <inheritdoc />
        public IValueProperty<int> CurrentCurve { get; }

        /// <inheritdoc />
        public INumericProperty<double> CurrentCurveOffSet { get; }
    }
}
