/*
 * Exposes one total focusing method column as editable numeric properties: scan and index offsets,
 * a depth interval and a gain offset. The constructor reads each starting value from the business
 * context once, and the ID is copied at that point and never changes. The four distance values
 * share one builder, reset before each property, so they all use the current distance unit with
 * millimeter and inch increment lists. The gain offset gets its own builder and is expressed in
 * decibels. Dispose releases the properties the constructor built.
 */
using System;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Property;
using BusinessUnits = Minoza.Model.Tool.Units;
using static Minoza.Model.Diagnostic.DiagnosticSingleton;

namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    internal class Column : IColumn, IDisposable
    {
        #region Fields   
        private readonly NumericProperty<double> _scanOffset;
        private readonly NumericProperty<double> _indexOffset;
        private readonly ClosedIntervalProperty<double> _depthInterval;
        private readonly NumericProperty<double> _gainOffset;
        private readonly NumericProperty<double> _minimumDepth;
        private readonly NumericProperty<double> _maximumDepth;
        #endregion

        #region Constructors
        public Column(ITotalFocusingMethodContext businessContext)
        {
            ID              = businessContext.ID;
            // One builder serves all four distance properties, so every use must start with Reset;
            // otherwise a source value or name set for the previous property would carry over.
            // Millimeter values step by 0.01, 0.1 or 1.0, and inch values step by 0.001, 0.01, 0.1
            // or 1.0.
            var builder = PropertyBuilderPool.Instance
                .GetNumericPropertyBuilderInstance<double>(HandlePropertyLogging, ".ctor")
                .SetUnit(BusinessUnits.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(UnitType.Millimeter, new[] { 0.01, 0.1, 1.0 }, 1.0, 2)
                .AddUnitParameters(UnitType.Inch, new[] { 0.001, 0.01, 0.1, 1.0 }, 1.0, 3);
            _scanOffset     = builder.Reset()
                                     .SetSourceValue(businessContext.ScanOffset)
                                     .BuildResult(nameof(ScanOffset) + "_Property");
            _indexOffset    = builder.Reset()
                                     .SetSourceValue(businessContext.IndexOffset)
                                     .BuildResult(nameof(IndexOffset) + "_Property");
            _minimumDepth             = builder.Reset()
                                               .SetSourceValue(businessContext.DepthOffsetInterval.Minimum)
                                               .BuildResult(nameof(DepthInterval) + ".Minimum_Property");
            _maximumDepth             = builder.Reset()
                                               .SetSourceValue(businessContext.DepthOffsetInterval.Maximum)
                                               .BuildResult(nameof(DepthInterval) + ".Maximum_Property");
            // The interval wraps the two separately built bounds, so minimum and maximum remain
            // individual properties that Dispose releases one by one.
            _depthInterval  = new ClosedIntervalProperty<double>(_minimumDepth, _maximumDepth);
            // Gain is not a distance, so it takes a fresh builder. Its increment list is
            // registered for the unit carried by the business gain value, and its unit is then set
            // to decibel.
            _gainOffset     = PropertyBuilderPool.Instance
                                     .GetNumericPropertyBuilderInstance<double>(HandlePropertyLogging, ".ctor")
                                     .SetSourceValue(businessContext.GainOffset)
                                     .AddUnitParameters(businessContext.GainOffset.Unit, new[] { 0.1, 0.5, 1.0, 2.0, 6.0 }, 1.0, 1)
                                     .SetUnit(UnitType.Decibel)
                                     .BuildResult(nameof(GainOffset) + "_Property");
        }
        #endregion

        #region IColumn
        public uint ID { get; }
        public INumericProperty<double> ScanOffset => _scanOffset;
        public INumericProperty<double> IndexOffset => _indexOffset;
        public IClosedIntervalProperty<double> DepthInterval => _depthInterval;
        public INumericProperty<double> GainOffset => _gainOffset;
        #endregion

        #region IDisposable
        public void Dispose()
        {
            _scanOffset?.Dispose();
            _indexOffset?.Dispose();
            _gainOffset?.Dispose();
            _minimumDepth?.Dispose();
            _maximumDepth?.Dispose();
        }
        #endregion
    }
}
